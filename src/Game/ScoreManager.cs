using UnityEngine;

namespace Game
{
    /// <summary>
    /// The player's score, raised when a level is won.
    /// </summary>
    public class ScoreManager : MonoBehaviour
    {
        public static ScoreManager inst;

        public int score;

        private void Awake()
        {
            inst = this;
        }

        public void IncreaseScore(int amount)
        {
            score += amount;
            Debug.Log("Score increased by " + amount + "! Score: " + score);
        }
    }
}
