using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Spawns pick-ups into the world and remembers them so a level reset can clear them.
    /// </summary>
    public class PickUpManager : MonoBehaviour
    {
        public static PickUpManager inst;

        [SerializeField] private Transform pickUpPrefab;

        private readonly List<Transform> _pickUps = new List<Transform>();

        private void Awake()
        {
            inst = this;
        }

        /// <summary>
        /// Spawns with the given chance, of the forced type or, for PickUp.None, of a random one;
        /// returns null when nothing spawned.
        /// </summary>
        public Transform SpawnPickUp(Vector3 position, float chance, PickUp forced)
        {
            if (Random.value > chance) return null;

            var pickUp = Instantiate(pickUpPrefab, position, Quaternion.identity);
            pickUp.GetComponent<PickUpItem>().pickUp = forced != PickUp.None
                ? forced
                : (PickUp)Random.Range((int)PickUp.Laser, (int)PickUp.HealthUp + 1);
            _pickUps.Add(pickUp);

            return pickUp;
        }

        public void Clear()
        {
            foreach (var pickUp in _pickUps)
            {
                // Pick-ups already taken are destroyed and compare equal to null.
                if (pickUp != null) Destroy(pickUp.gameObject);
            }
            _pickUps.Clear();
        }
    }
}
