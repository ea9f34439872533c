using System.Collections.Generic;
using UnityEngine;

namespace Levels
{
    /// <summary>
    /// Holds every level's data; the first instance is kept across scene loads.
    /// </summary>
    public class LevelInfoHolder : MonoBehaviour
    {
        public static LevelInfoHolder instance;

        public List<Level> levels = new List<Level>();

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
