/*
 * Gives other code one static access point to the player's components and returns the player to
 * its starting state. Awake records the spawn pose and layer. ResetAll restores health, pose,
 * pick-up, cooldowns, damage and velocity from those values. The collision pair swaps the layer to
 * Invincible and back.
 */
using Game.Abilities;
using UnityEngine;

namespace Game.Player
{
    /// <summary>
    /// The player's singleton, holding its health, controller and pick-up components.
    /// </summary>
    public class PlayerEntity : MonoBehaviour
    {
        public static PlayerEntity inst;

        public PlayerHealthSystem healthSystem;
        public PlayerController playerController;
        public PickUpController pickUpController;

        private Vector3 _startPosition;
        private Quaternion _startRotation;
        private int _layer;

        private void Awake()
        {
            // The most recent Awake wins, and code that reads inst before this Awake runs sees
            // null.
            inst = this;

            healthSystem = GetComponent<PlayerHealthSystem>();
            playerController = GetComponent<PlayerController>();
            pickUpController = GetComponent<PickUpController>();

            _startPosition = transform.position;
            _startRotation = transform.rotation;
            // Saved once here, so EnableCollisions restores the original layer even after several
            // DisableCollisions calls.
            _layer = gameObject.layer;
        }

        public void ResetAll()
        {
            healthSystem.ResetHealth();
            transform.position = _startPosition;
            transform.rotation = _startRotation;
            pickUpController.SetPickUp(PickUp.None);
            playerController.ResetCooldowns();
            playerController.ResetDamage();
            GetComponent<Rigidbody>().velocity = Vector3.zero;
        }

        public void DisableCollisions()
        {
            gameObject.layer = (int)AbilityUtility.HitLayer.Invincible;
        }

        public void EnableCollisions()
        {
            gameObject.layer = _layer;
        }
    }
}
