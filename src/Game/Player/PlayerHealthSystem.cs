/*
 * Player health built on HealthSystem: each damage, heal or reset raises PlayerLifeChanged with
 * the new health, and death ends the level as lost without running onDeathEvent or destroying the
 * object.
 */
using System;
using Levels;
using UnityEngine;

namespace Game.Player
{
    /// <summary>
    /// Player health that reports every change through PlayerLifeChanged and loses the level on
    /// death.
    /// </summary>
    public class PlayerHealthSystem : HealthSystem
    {
        public event EventHandler PlayerLifeChanged;

        public override void DealDamage(float damage, bool continuous = true)
        {
            base.DealDamage(damage, continuous);
            // Raised even when the disabled base ignored the damage, and after any Die call within
            // it, so listeners may see the level already ended.
            OnPlayerLifeChanged();
        }

        /// <summary>
        /// Heals by amount, never past maxHealth.
        /// </summary>
        public void Heal(float amount)
        {
            // With maxHealth 100 and 90 left, healing 25 gives 100.
            currentHealth = Mathf.Min(currentHealth + amount, maxHealth);
            OnPlayerLifeChanged();
        }

        public void ResetHealth()
        {
            currentHealth = maxHealth;
            OnPlayerLifeChanged();
        }

        public override void Die()
        {
            LevelManager.inst.EndLevel(false);
        }

        private void OnPlayerLifeChanged()
        {
            PlayerLifeChanged?.Invoke(this, new HealthEventArgs(currentHealth));
        }
    }

    public class HealthEventArgs : EventArgs
    {
        public float Health { get; }

        public HealthEventArgs(float health)
        {
            Health = health;
        }
    }
}
