/*
 * Moves the second boss by setting its transform directly from one endless coroutine. It first
 * travels to the point (0, 0, anchorZ). On arrival it activates every Boss2Enemy in the scene,
 * then ping-pongs left and right at that depth. Order and Chaos changes leave this movement
 * untouched.
 */
using System.Collections;
using System.Collections.Generic;
using Game.Enemies.Types.Bosses.Boss2;
using UnityEngine;

namespace Game.Enemies.Movement
{
    [RequireComponent(typeof(Boss2Enemy))]
    public class Boss2Movement : MovementPatternMb
    {
        public float movementSpeed = 1f;
        public float movementAccuracy = 0.1f;
        public float horizontalMovement = 5f;
        public float anchorZ = 8f;

        private bool reachedAnchor;
        private int hDir;
        /// <summary>
        /// Steps a fixed distance of speed × deltaTime from a toward b without clamping, e.g. speed
        /// 1 at 0.02 s per frame moves 0.02 units, so callers snap onto the target once within
        /// movementAccuracy.
        /// </summary>
        private Vector3 Interpolate(Vector3 a, Vector3 b, float speed)
        {
            return a + (b - a).normalized * (speed * Time.deltaTime);
        }
        private void Start()
        {
            StartCoroutine(MoveToTarget());
        }

        private IEnumerator MoveToTarget()
        {
            while (true)
            {
                if (!reachedAnchor)
                {
                    transform.position = Interpolate(transform.position,
                        new Vector3(0, 0, anchorZ), movementSpeed);

                    if (Vector3.Distance(transform.position, new Vector3(0, 0, anchorZ)) < movementAccuracy)
                    {
                        transform.position = new Vector3(0, 0, anchorZ);
                        reachedAnchor = true;
                        
                        // Activation waits for arrival, so the bosses' attack loops start only
                        // once this boss is in place.
                        var bosses = FindObjectsOfType<Boss2Enemy>();
                        foreach (var boss2Enemy in bosses)
                        {
                            boss2Enemy.Activate();
                        }
                    }
                }
                else
                {
                    // Range(0, 2) returns 0 or 1, so hDir becomes -1 or +1; once set it never
                    // returns to zero.
                    if (hDir == 0) hDir = UnityEngine.Random.Range(0, 2) * 2 - 1;

                    Vector3 hTarget = new Vector3(horizontalMovement * hDir, 0, anchorZ);

                    if (Vector3.Distance(transform.position, hTarget) < movementAccuracy)
                    {
                        // On reaching one side the direction flips, so the boss sweeps between x =
                        // -horizontalMovement and x = +horizontalMovement.
                        hDir *= -1;
                        transform.position = hTarget;
                    }
                    else transform.position = Interpolate(transform.position, hTarget, movementSpeed);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Left empty: this boss's movement ignores Order and Chaos.
        /// </summary>
        protected override void OrderMovement()
        {
            
        }

        protected override void ChaosMovement()
        {
            
        }
    }
}
