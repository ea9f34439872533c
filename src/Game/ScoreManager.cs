using UnityEngine;

namespace Game
{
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
