/*
 * An enemy that shows its Order model in Order and, in Chaos, opens into its chaos model and fires
 * a marked laser again and again. Awake initializes the laser. Chaos fires it and re-fires each
 * time it goes inactive, while Order stops that loop, retracts the parts and deactivates the
 * laser.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Abilities.Lasers;
using Game.Effects;
using UnityEngine;

namespace Game.Enemies.Types
{
    public class LaserEnemy : EnemyEntity
    {
        [SerializeField] private Laser.LaserSettings laserSettings;
        [SerializeField] private float bulletTimer = 3f;
        
        public Transform chaosHolder;
        public List<LocalMover> chaosParts = new List<LocalMover>();
        public Transform orderModel;
        public Light chaosCore;

        public GroundMarker laserMarker;
        public MarkedLaser laser;
        
        protected override void Awake()
        {
            // hs is set by base.Awake, so that call has to come before the laser is initialized
            // with it.
            base.Awake();
            laser.Initialize(laserSettings, hs, laserMarker);
        }

        protected override void OrderBehavior()
        {
            // Stops the re-fire loop started in Chaos.
            StopAllCoroutines();
            
            chaosCore.enabled = false;
            foreach (LocalMover lm in chaosParts)
            {
                lm.Retract();
            }
            orderModel.gameObject.SetActive(true);
            chaosHolder.gameObject.SetActive(false);
            
            DeactivateLaser();
        }
        
        private void ActivateLaser()
        {
            Debug.Log("FIRING LASER");
            laser.Activate();
            StartCoroutine(LaserRepeatFiring());
        }
        private IEnumerator LaserRepeatFiring()
        {
            while (true)
            {
                // Waits for the current shot, including the one fired just before the loop
                // started, to finish before firing again.
                yield return new WaitUntil(() => { return laser.state == Laser.LaserState.inactive; });
                laser.Activate();
            }
        }
        private void DeactivateLaser()
        {
            laser.Deactivate();
        }

        protected override void ChaosBehavior()
        {
            orderModel.gameObject.SetActive(false);
            chaosHolder.gameObject.SetActive(true);
            foreach (LocalMover lm in chaosParts)
            {
                lm.Expand(0.35f, 0f, 0f, 0f);
            }
            chaosCore.enabled = true;
            
            ActivateLaser();
        }
    }
}
