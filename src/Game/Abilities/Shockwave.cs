/*
 * A ring that expands once triggered: over its duration, its capsule trigger radius grows from 0
 * to half the scale. It damages colliders tagged Enemy as they enter and then destroys itself, or
 * re-arms when destroyOnFinish is off. The overload that takes values also sets the particle
 * system's size, lifetime and duration to match.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.VFX;

namespace Game.Abilities
{
    public class Shockwave : MonoBehaviour
    {
        public float scale;
        public float duration;
        public int damage;

        public ParticleSystem ps;
        public VisualEffect vfx;

        private bool triggered = false;

        public bool destroyOnFinish = true;

        public void Trigger(float scale, float duration, int damage)
        {
            // A running wave keeps its settings, as Trigger ignores the call.
            if (triggered) return;
            this.scale = scale;
            this.duration = duration;
            this.damage = damage;

            if (ps != null)
            {
                ParticleSystem.MainModule main = ps.main;
                main.startSize = scale;
                main.startLifetime = duration;
                main.duration = duration;
            }

            Trigger();
        }

        public void Trigger()
        {
            // The flag blocks overlapping waves until Step ends.
            if (triggered) return;
            triggered = true;

            if (ps != null) ps.Play();
            if (vfx != null) vfx.Play();

            StartCoroutine(Step());
        }
        private IEnumerator Step()
        {
            float timer = 0f;
            while(timer <= duration)
            {
                timer += Time.deltaTime;
                // The radius grows linearly: with scale 6 and duration 2, after 1 s it is 6 × 0.5
                // / 2 = 1.5.
                GetComponent<CapsuleCollider>().radius = scale * (timer / duration) / 2f;
                yield return null;
            }
            if (destroyOnFinish)
            {
                Destroy(gameObject);
            }
            else
            {
                // Clearing the flag lets the same object be triggered again.
                triggered = false;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            // Only colliders tagged Enemy take damage, and each of them needs a HealthSystem.
            if (other.CompareTag("Enemy"))
            {
                other.GetComponent<HealthSystem>().DealDamage(damage, false);
            }
        }
    }
}
