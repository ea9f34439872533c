using UnityEngine;

namespace Game
{
    /// <summary>
    /// Marks a pick-up lying in the world with the PickUp it gives.
    /// </summary>
    public class PickUpItem : MonoBehaviour
    {
        public PickUp pickUp;
    }
}
