/*
 * A single-instance spawner that fills empty spawn points through PickUpManager every spawnDelay
 * seconds. The instances list runs index for index alongside spawnPositions. A slot whose pick-up
 * has been destroyed reads as null, so it is filled again on the next pass. Passing None as
 * forcedPickUp is handed to SpawnPickUp unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Testing
{
    public class PickUpSpawner : MonoBehaviour
    {
        public static PickUpSpawner inst;

        public float spawnDelay = 2f;
        public List<Vector3> spawnPositions = new List<Vector3>();
        public List<Transform> instances = new List<Transform>();
        public PickUp forcedPickUp = PickUp.None;

        /// <summary>
        /// The timer starts at 0, so the first Update spawns at once.
        /// </summary>
        private float timer;

        private void Awake()
        {
            if (!inst)
            {
                inst = this;
            }
            else if(inst != this)
            {
                // A second spawner removes only this component; its GameObject stays.
                Destroy(this);
            }
        }

        private void Update()
        {
            timer -= Time.deltaTime;
            if(timer <= 0f)
            {
                // The list is padded with empty slots so that each position has a matching index.
                while (instances.Count < spawnPositions.Count)
                {
                    instances.Add(null);
                }
                for (int i = 0; i < spawnPositions.Count; i++)
                {
                    if (instances[i] == null)
                    {
                        instances[i] = PickUpManager.inst.SpawnPickUp(spawnPositions[i], 1, forcedPickUp);
                    }
                }
                timer = spawnDelay;
            }
        }

        private void OnDrawGizmosSelected()
        {
            // Draws red, green and blue unit rays along x, y and z at each spawn point while the
            // object is selected.
            foreach(Vector3 pos in spawnPositions)
            {
                Debug.DrawRay(pos, Vector3.right, Color.red);
                Debug.DrawRay(pos, Vector3.up, Color.green);
                Debug.DrawRay(pos, Vector3.forward, Color.blue);
            }
        }
    }
}
