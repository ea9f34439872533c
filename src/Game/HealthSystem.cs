using Game.Enemies.Types;
using Levels;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Health that starts full and dies at no health left; a disabled HealthSystem takes no damage.
    /// </summary>
    public class HealthSystem : MonoBehaviour
    {
        public float maxHealth;
        public float currentHealth;
        public System.Action onDeathEvent;

        private void Awake()
        {
            currentHealth = maxHealth;
        }

        /// <summary>
        /// continuous marks damage dealt every frame, as lasers deal it; single hits pass false.
        /// </summary>
        public virtual void DealDamage(float damage, bool continuous = true)
        {
            if (!enabled) return;

            currentHealth -= damage;
            if (currentHealth <= 0)
            {
                Die();
            }
        }

        /// <summary>
        /// Runs onDeathEvent when set, otherwise removes the enemy from the level.
        /// </summary>
        public virtual void Die()
        {
            if (onDeathEvent != null)
            {
                onDeathEvent();
            }
            else
            {
                LevelManager.inst.EnemyDestroyed(GetComponent<EnemyEntity>());
                Destroy(gameObject);
            }
        }
    }
}
