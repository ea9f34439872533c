/*
 * Keeps a single pick-up slot for the player and spends it on demand. Touching a trigger whose
 * object carries a PickUpItem overwrites the slot and removes that object. Use, which
 * PlayerController calls on Action3, applies the held effect through the PlayerEntity singleton
 * and then empties the slot. Every change goes through SetPickUp, so PickUpChanged fires when an
 * item is taken, when one is used and when PlayerEntity.ResetAll clears the slot.
 */
using System;
using Game.Abilities;
using Game.Abilities.Lasers;
using UnityEngine;

namespace Game.Player
{
    /// <summary>
    /// Holds the one pick-up the player took last and uses it on Action3.
    /// </summary>
    public class PickUpController : MonoBehaviour
    {
        [Header("Laser")]
        [SerializeField] private DirectionalLaser laserPrefab;
        [SerializeField] private Laser.LaserSettings laserSettings;

        [Header("Shockwave")]
        [SerializeField] private Shockwave shockwavePrefab;
        [SerializeField] private float shockwaveScale;
        [SerializeField] private float shockwaveDuration;
        [SerializeField] private int shockwaveDamage;

        [Header("Shield")]
        [SerializeField] private GameObject fullShieldPrefab;
        [SerializeField] private FullShield.ShieldSettings fullShieldSettings;

        [Header("Stats")]
        [SerializeField] private float healthUpAmount;
        [SerializeField] private int attackUpAmount;

        public event EventHandler PickUpChanged;

        /// <summary>
        /// Starts empty. A new pick-up replaces the old one rather than stacking, so taking a Laser
        /// while holding a Shockwave loses the Shockwave.
        /// </summary>
        private PickUp _pickUp = PickUp.None;

        private void OnTriggerEnter(Collider other)
        {
            var item = other.GetComponent<PickUpItem>();
            // Contacts whose object has no PickUpItem are ignored, and that object is left in
            // place.
            if (item == null) return;

            SetPickUp(item.pickUp);
            Destroy(other.gameObject);
        }

        public void SetPickUp(PickUp pickUp)
        {
            _pickUp = pickUp;
            // Fires even when the value does not change, for example when ResetAll sets None while
            // None is held, so listeners should treat each event as the current state.
            PickUpChanged?.Invoke(this, new PickUpEventArgs(_pickUp));
        }

        /// <summary>
        /// Uses the held pick-up, which leaves None held; holding None does nothing.
        /// </summary>
        public void Use()
        {
            // Each branch only creates or applies its effect; the slot is cleared once after the
            // switch, so one press spends any type except None.
            switch (_pickUp)
            {
                case PickUp.None:
                    return;
                case PickUp.Laser:
                    // The laser follows the player and, with a negative downtime, destroys itself
                    // after decay.
                    var laser = Instantiate(laserPrefab, transform.position, transform.rotation);
                    // The laser gets the player's position and rotation, while the shockwave and
                    // shield below get identity rotation and so ignore the player's facing.
                    laser.Initialize(laserSettings, PlayerEntity.inst.healthSystem);
                    laser.Activate();
                    break;
                case PickUp.Shockwave:
                    var shockwave = Instantiate(shockwavePrefab, transform.position, Quaternion.identity);
                    shockwave.Trigger(shockwaveScale, shockwaveDuration, shockwaveDamage);
                    break;
                case PickUp.AttackUp:
                    // Adds to the bullet damage until ResetDamage restores the starting value, so
                    // AttackUps stack: a base of 10 with two AttackUps of 5 gives 20.
                    PlayerEntity.inst.playerController.IncreaseDamage(attackUpAmount);
                    break;
                case PickUp.ShieldUp:
                    var shield = Instantiate(fullShieldPrefab, transform.position, Quaternion.identity);
                    // Passes the player's current layer, which is Invincible while
                    // PlayerEntity.DisableCollisions is in effect.
                    shield.GetComponent<FullShield>().SetShield(fullShieldSettings, transform, gameObject.layer);
                    break;
                case PickUp.HealthUp:
                    PlayerEntity.inst.healthSystem.Heal(healthUpAmount);
                    break;
            }

            SetPickUp(PickUp.None);
        }
    }

    /// <summary>
    /// Carries the value just set, None included, so a listener can redraw from the event alone.
    /// </summary>
    public class PickUpEventArgs : EventArgs
    {
        public PickUp PickUp { get; }

        public PickUpEventArgs(PickUp pickUp)
        {
            PickUp = pickUp;
        }
    }
}
