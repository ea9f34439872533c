/*
 * A pillar used by the second boss. When fractured it sends a shockwave, takes part of its health
 * as damage after a short delay, and swaps to a look of floating blocks that bob up and down. When
 * it dies it shatters into remnants. Boss2Enemy drives it through Fire and TriggerShockwave, and a
 * shattered pillar answers Fire with a shockwave instead of a laser. It has no behavior of its own
 * in Order or Chaos.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Abilities.Lasers;
using Game.Effects;
using UnityEngine;

namespace Game.Enemies.Types.Bosses.Boss2
{
    public class BossPillar : EnemyEntity
    {
        public List<Transform> fractureCells = new List<Transform>();
        public List<FractureBlock> fractureBlocks = new List<FractureBlock>();
        public Transform unfracturedBlock;
        public Transform rotAnchor;
        public Transform shatteredRemnants;
        public Transform core;
        
        public bool fractured;
        public bool shattered;

        public ParticleSystem shatterEffect;
        
        public float rotationSpeed = 30f;
        
        public AttackState attackState = AttackState.None;

        public DirectionalLaser laser;
        public Laser.LaserSettings laserSettings;
        public GroundMarker laserMarker;
        public Transform target;

        public Shockwave shockwave;
        
        private void Start()
        {
            base.Start();
            foreach (Transform block in fractureCells)
            {
                // Wraps every cell in a bobbing helper that remembers the cell's starting local
                // position.
                fractureBlocks.Add(new FractureBlock(block, rotAnchor));
            }
            // Assignment replaces any earlier handler, so death leads to Shatter.
            hs.onDeathEvent = () => { Shatter(); };
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        private void Update()
        {
            // Blocks bob only after Fracture.
            if (!fractured) return;
            foreach (FractureBlock fractureBlock in fractureBlocks)
            {
                fractureBlock.UpdateVPos();
            }
        }
        
        public void Fracture()
        {
            fractured = true;
            TriggerShockwave();
            StartCoroutine(_Fracturing());

            // The laser is set up with this pillar's settings and health system only when the
            // pillar fractures.
            laser.Initialize(laserSettings, hs);
        }
        private IEnumerator _Fracturing()
        {
            yield return new WaitForSeconds(1.15f);
            // A pillar killed during the delay keeps its shattered look.
            if (shattered) yield break;

            // Damage is the smaller of half the maximum and four fifths of current health: at 100
            // of 100 it deals min(50, 80) = 50, and at 40 it deals min(50, 32) = 32, leaving 8.
            hs.DealDamage(
                Mathf.Min(Mathf.RoundToInt(hs.maxHealth / 2f),
                          Mathf.RoundToInt(hs.currentHealth * 4f / 5f)),
                false);
            // Shows the floating blocks and the core in place of the intact pillar.
            unfracturedBlock.gameObject.SetActive(false);
            rotAnchor.gameObject.SetActive(true);
            shatteredRemnants.gameObject.SetActive(false);
            core.gameObject.SetActive(true);
        }

        public void Shatter()
        {
            shattered = true;
            TriggerShockwave();
            
            // Disables the health system and the collider, then swaps the model for the remnants
            // while keeping the core visible.
            hs.enabled = false;
            GetComponent<Collider>().enabled = false;
            shatterEffect.Play();
            unfracturedBlock.gameObject.SetActive(false);
            rotAnchor.gameObject.SetActive(false);
            shatteredRemnants.gameObject.SetActive(true);
            core.gameObject.SetActive(true);
        }

        public void TriggerShockwave()
        {
            shockwave.Trigger();
        }

        public void Fire(int dir, float dist = float.NaN)
        {
            if (shattered)
            {
                TriggerShockwave();
                return;
            }
            // Headings step 45° about y from +z: 0 gives +z, 2 gives +x, 4 gives -z and 6 gives
            // -x.
            laser.UpdateDirection(Quaternion.Euler( 0, dir * 45, 0) * Vector3.forward);
            // NaN, the default, keeps the laser's current distance.
            if (!float.IsNaN(dist)) laser.UpdateDistance(dist);
            laser.Activate();
        }

        public enum AttackState
        {
            None,
            Rotating,
            Firing,
        }
        
        [Serializable]
        public class FractureBlock
        {
            private Transform t;
            private Vector3 originalPos;

            /// <summary>
            /// The block swings between -0.1 and +0.1 around its original position at 0.2 units per
            /// second, starting upward, so a full swing takes one second.
            /// </summary>
            private float verticalMovementMaxDist = 0.1f;
            private float verticalMovementSpeed = 0.2f;
            private int verticalMovementDir = 1;
            public FractureBlock(Transform t, Transform anchor)
            {
                this.t = t;
                this.originalPos = t.localPosition;
            }

            public void UpdateVPos()
            {
                t.localPosition += Vector3.up * verticalMovementDir * verticalMovementSpeed * Time.deltaTime;
                // Turns around once within one frame's step of the current end point, snapping
                // onto it; at 0.02 s per frame that step is 0.004 units.
                if (Vector3.Distance(t.localPosition, originalPos + Vector3.up * verticalMovementMaxDist * verticalMovementDir) <
                    verticalMovementSpeed * Time.deltaTime)
                {
                    t.localPosition = originalPos + Vector3.up * verticalMovementMaxDist * verticalMovementDir;
                    verticalMovementDir *= -1;
                }
            }
        }

        /// <summary>
        /// Empty: pillars act only when Boss2Enemy calls them.
        /// </summary>
        protected override void OrderBehavior()
        {
            
        }

        protected override void ChaosBehavior()
        {
            
        }
    }
}
