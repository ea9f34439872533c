/*
 * Moves a regular enemy: in Order it travels straight along its spawn direction, and in Chaos it
 * keeps picking one of eight random headings.
 */
using System.Collections;
using UnityEngine;

namespace Game.Enemies.Movement
{
    public class LineMovement : MovementPatternMb
    {
        private Vector3 _spawnPosition;

        protected override void OrderMovement() 
        { 
            // Stops a running chaos loop before going back to a fixed line.
            StopAllCoroutines();
            rb.velocity = directionVector * parameters.speed;
        }
        protected override void ChaosMovement() 
        {
            StopAllCoroutines();
            StartCoroutine(ChaosDiceRoll());
        }

        private IEnumerator ChaosDiceRoll()
        {
            while (true)
            {
                Vector3 randomDir = DirectionVector(Random.Range(0, 8));
                rb.velocity = randomDir * parameters.speed;
                // The int overload gives 1 to 6 whole seconds per heading.
                int headingDuration = Random.Range(1, 7);
                yield return new WaitForSeconds(headingDuration);
            }
        }
    }
}
