/*
 * Runs the second boss. It spins three core rings every frame, owns a centre laser, two side
 * lasers and a list of pillars, and sequences their attacks. Boss2Movement calls Activate once the
 * boss reaches its anchor. Activate fractures every pillar and starts BossAI, which alternates the
 * global state between Chaos and Order and fires lasers and pillar patterns on each switch.
 * Pillars come from the inspector list plus any BossPillar found among the current level's spawned
 * objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Abilities;
using Game.Abilities.Lasers;
using Levels;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Game.Enemies.Types.Bosses.Boss2
{
    public class Boss2Enemy : EnemyEntity
    {
        [Header("Core")]
        public Transform coreOuterRing;
        public Transform coreMediumRing;
        public Transform coreInnerRing;
        /// <summary>
        /// Euler rates in degrees per second, applied every frame by RotateCore in each ring's
        /// local space.
        /// </summary>
        public Vector3 coreOuterRingSpeed;
        public Vector3 coreMediumRingSpeed;
        public Vector3 coreInnerRingSpeed;

        [Header("Attacks")] 
        public List<BossPillar> pillars = new List<BossPillar>();
        /// <summary>
        /// One settings object serves both side lasers, so they always share timing.
        /// </summary>
        public Laser.LaserSettings laserSettingsSide;
        public DirectionalLaser laserLeft;
        public DirectionalLaser laserRight;
        
        public Laser.LaserSettings laserSettingsCenter;
        public DirectionalLaser laserCenter;

        [Header("Shutters")] 
        public Transform shutterL;
        public Transform shutterR;
        public Transform shutterC;
        protected override void ChaosBehavior()
        {
            StartCoroutine(OrderAttackPattern());   
        }
        private IEnumerator ChaosAttackPattern()
        {
            while (state == State.Chaos)
            {
                yield return null;
            }
        }

        protected override void OrderBehavior()
        {
            StartCoroutine(OrderAttackPattern());
        }
        /// <summary>
        /// Only yields while the state is Order; the attack timing itself is driven by BossAI.
        /// </summary>
        private IEnumerator OrderAttackPattern()
        {
            while (state == State.Order)
            {
                yield return null;
            }
        }

        private void Update()
        {
            RotateCore();
        }
        
        private void Start()
        {
            // EnemyEntity.Start runs the behavior for the current state.
            base.Start();
            
            // Each laser gets its settings and this boss's health system; the side lasers share
            // one settings object.
            laserCenter.Initialize(laserSettingsCenter, hs);
            laserLeft.Initialize(laserSettingsSide, hs);
            laserRight.Initialize(laserSettingsSide, hs);
            
            // The centre laser fires along -z, and the side lasers fire at 45° with the left one
            // aimed toward +x and the right toward -x, so their beams cross.
            laserCenter.UpdateDirection(Vector3.back);
            laserLeft.UpdateDirection(new Vector3(1, 0, -1));
            laserRight.UpdateDirection(new Vector3(-1, 0, -1));
            
            // Scans for pillars only when a level manager exists and a level is loaded.
            if (LevelManager.inst != null && LevelManager.inst.levels.Count > 0 && LevelManager.inst.currentLevel >= 0)
            {
                Transform[] pillarTransforms = LevelManager.inst.levelObjectInstances.FindAll(
                    x => x.GetComponent<BossPillar>() != null).ToArray();

                if (pillarTransforms != null && pillarTransforms.Length > 0)
                {
                    foreach (Transform pillarTransform in pillarTransforms)
                    {
                        BossPillar _bp = pillarTransform.GetComponent<BossPillar>();
                        // Skips pillars already assigned in the inspector, so none is listed or
                        // fired twice.
                        if (!pillars.Contains(_bp)) pillars.Add(_bp);
                    }
                }
            }
        }
        public void Activate()
        {
            foreach (BossPillar pillar in pillars)
            {
                pillar.Fracture();
            }
            // The state manager stays paused until BossAI's first transition a frame later, which
            // unpauses it.
            StateManager.inst.Pause();
            StartCoroutine(BossAI());
        }
        private IEnumerator BossAI()
        {
            yield return null; // for boss units to finish their fracture event
            while (true)  // allows boss to do 'infinite' attack patterns
            {
                Debug.Log("Transition to chaos");
                StateManager.inst.TriggerTransitionTo(State.Chaos);
                StateManager.inst.Unpause();
                
                // Values below 0.333 pick the centre laser, values below 0.666 the side lasers,
                // and the rest fire neither, leaving only the pillars.
                float draw = Random.value; // boss logic to determine what to attack at this state
                float delayTime = 0f;
                
                if (draw < 0.333f) // center laser
                {
                    delayTime = laserSettingsCenter.GetTotalDuration();
                    AttackCentralLaser();
                }
                else if (draw < 0.666f) // side lasers
                {
                    delayTime = laserSettingsSide.GetTotalDuration();
                    AttackSideLaser();
                }

                // The wait covers the longest attack started, and pillars[0] stands for all
                // pillars, so the list must not be empty; e.g. side lasers at 4 s and pillars at 3
                // s give a 4 s wait.
                delayTime = Mathf.Max(delayTime, pillars[0].laserSettings.GetTotalDuration());
                // The chaos phase uses pattern 0 or 1, single or split straight volleys.
                AttackPillarLasers(Random.Range(0, 2));
                
                yield return new WaitForSeconds(delayTime);
                
                Debug.Log("Transition to order");
                StateManager.inst.TriggerTransitionTo(State.Order);
                StateManager.inst.Unpause();
                
                // The order phase uses pattern 5 or 6 and reuses the chaos phase's delay, so one
                // full cycle lasts twice delayTime.
                AttackPillarLasers(Random.Range(5, 7));
                
                yield return new WaitForSeconds(delayTime);
            }
        }
        private IEnumerator DebugAttackPattern()
        {
            int patternIndex = 0;
            // The four implemented pillar patterns; one is picked at random every six seconds.
            int[] patterns = new int[]{0, 1, 5, 6};

            while (true)
            {
                yield return new WaitForSeconds(1f);
                
                patternIndex = Random.Range(0, 4);
                Debug.Log("[Boss 2 Debug]: Debug Attacking in Pattern " + patterns[patternIndex]);
                AttackPillarLasers(patterns[patternIndex]);

                if (Random.value < 0)
                {
                    Debug.Log("[Boss 2 Debug]: Firing central laser");
                    AttackCentralLaser();
                }
                else
                {
                    Debug.Log("[Boss 2 Debug]: Firing side lasers");
                    AttackSideLaser();
                }

                yield return new WaitForSeconds(5f);
                
                Debug.Log("[Boss 2 Debug]: Debug Attack Pattern over. Restarting loop!");
            }
        }
        
        public void TriggerPillar(int id, int dir)
        {
            BossPillar cur = pillars[id];
            // A negative dir triggers the pillar's shockwave instead of a laser; a laser fired
            // here keeps its current length.
            if (dir < 0) { cur.TriggerShockwave(); return; }
            cur.Fire(dir);
        }
        public void AttackCentralLaser()
        {
            laserCenter.Activate();
        }
        public void AttackSideLaser(int side = 0)
        {
            // Side 0 fires both lasers, a negative side only the left one and a positive side only
            // the right one.
            if (side <= 0) laserLeft.Activate();
            if (side >= 0) laserRight.Activate();
        }
        public void AttackPillarLasers(int pattern)
        {
            const float straightLength = 10f;
            // About 10 × √2, the diagonal of a square whose side is the straight length, so
            // diagonal beams reach as far along x and z as straight ones.
            const float diagonalLength = 14.14f;
            switch (pattern)
            {
                case 0: // all pillars shoot the same, single direction random
                    // Range(0, 4) × 2 gives 0, 2, 4 or 6, the four straight headings of
                    // BossPillar.Fire.
                    int _dir = Random.Range(0, 4) * 2;
                    foreach (BossPillar bp in pillars) bp.Fire(_dir, straightLength);
                    break;
                case 1: // pillars shoot in 2 different directions, chosen randomly
                    int _dir1 = Random.Range(0, 4) * 2;
                    // Rerolls until the second heading differs from the first.
                    int _dir2 = 0; do _dir2 = Random.Range(0, 4) * 2; while(_dir2 == _dir1);
                    // Pairs the pillars either as 0-1 and 2-3 or as 0-3 and 1-2; patterns 1, 5 and
                    // 6 index pillars 0 to 3, so they need at least four pillars.
                    if (Random.value <= 0.5f)
                    {
                        pillars[0].Fire(_dir1, straightLength);
                        pillars[1].Fire(_dir1, straightLength);
                        pillars[2].Fire(_dir2, straightLength);
                        pillars[3].Fire(_dir2, straightLength);
                    }
                    else
                    {
                        pillars[0].Fire(_dir1, straightLength);
                        pillars[3].Fire(_dir1, straightLength);
                        pillars[1].Fire(_dir2, straightLength);
                        pillars[2].Fire(_dir2, straightLength);
                    }
                    break;
                case 5:
                    // Odd indices are diagonals and use the longer diagonal length.
                    pillars[0].Fire(1, diagonalLength);
                    pillars[1].Fire(4, straightLength);
                    pillars[2].Fire(6, straightLength);
                    pillars[3].Fire(0, straightLength);
                    break;
                case 6:
                    // Every pillar fires a different diagonal: 1, 7, 5 and 3.
                    pillars[0].Fire(1, diagonalLength);
                    pillars[1].Fire(7, diagonalLength);
                    pillars[2].Fire(5, diagonalLength);
                    pillars[3].Fire(3, diagonalLength);
                    break;
                default:
                    // Any other id, such as 2 to 4, fires nothing.
                    Debug.LogError("Pillar laser pattern not implemented!");
                    break;
            }
        }
        public void RotateCore()
        {
            coreOuterRing.Rotate(coreOuterRingSpeed * Time.deltaTime, Space.Self);
            coreMediumRing.Rotate(coreMediumRingSpeed * Time.deltaTime, Space.Self);
            coreInnerRing.Rotate(coreInnerRingSpeed * Time.deltaTime, Space.Self);
        }
        public void ToggleShutters()
        {
            // Each shutter is flipped on its own, so shutters that are out of step stay out of
            // step.
            shutterL.gameObject.SetActive(!shutterL.gameObject.activeSelf);
            shutterC.gameObject.SetActive(!shutterC.gameObject.activeSelf);
            shutterR.gameObject.SetActive(!shutterR.gameObject.activeSelf);
        }
    }
}
