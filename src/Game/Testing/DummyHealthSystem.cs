using UnityEngine;
using UnityEngine.VFX;

namespace Game.Testing
{
    // this is a dummy, so someone can implement their own health system :)
    public class DummyHealthSystem : HealthSystem
    {
        public VisualEffect deathFX;

        /// <summary>
        /// Instead of dying, the dummy plays its effect and refills its health.
        /// </summary>
        public override void Die()
        {
            Debug.Log("Dummy killed! Respawning...");
            deathFX.Play();
            currentHealth = maxHealth;
        }
    }
}
