/*
 * Pick-up kinds with explicit integer values; None is 0, the default for fields.
 */
namespace Game
{
    public enum PickUp
    {
        None = 0,
        Laser = 1,
        Shockwave = 2,
        AttackUp = 3,
        ShieldUp = 4,
        HealthUp = 5
    }
}
