/*
 * An enemy with no behavior of its own in either state.
 */
namespace Game.Enemies.Types
{
    public class NoAttackEnemy : EnemyEntity
    {
        protected override void OrderBehavior() {}
        protected override void ChaosBehavior() {}
    }
}
