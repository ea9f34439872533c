using UnityEngine;

namespace Game
{
    /// <summary>
    /// Holds the menu's choices for the level scene; the first instance is kept across scene loads.
    /// </summary>
    public class SettingsManager : MonoBehaviour
    {
        public static SettingsManager instance;

        public int levelIndex;
        public string bindingGroup = "wasd_mouse";
        public bool isDiegetic;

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
