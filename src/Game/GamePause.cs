using UnityEngine;

namespace Game
{
    /// <summary>
    /// Pauses and resumes the game through the time scale.
    /// </summary>
    public class GamePause : MonoBehaviour
    {
        public static GamePause instance;

        private void Awake()
        {
            instance = this;
        }

        public void PauseGame()
        {
            Time.timeScale = 0;
        }

        public void UnpauseGame()
        {
            Time.timeScale = 1;
        }
    }
}
