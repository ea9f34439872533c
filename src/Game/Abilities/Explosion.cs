/*
 * A damage area that hurts each collider entering its trigger once per entry and destroys itself
 * after a set duration. SetExplosion sets the layer and the settings, and it has to come before
 * the first frame ends for the duration to apply.
 */
using System.Collections;
using UnityEngine;

namespace Game.Abilities
{
    public class Explosion : MonoBehaviour
    {
        [System.Serializable]
        public struct ExplosionSettings
        {
            public float duration;
            public float radius;
            public int damage;
            public AbilityUtility.HitLayer hitLayer;
        }

        private ExplosionSettings _settings;
        private HealthSystem _shooter;


        private void Start()
        {
            StartCoroutine(SetDuration());
        }

        private IEnumerator SetDuration()
        {
            float lifetime = 0f;
            // The do-while always waits at least one frame. A duration of 0 destroys the object on
            // the first frame whose accumulated time is above 0.
            do
            {
                yield return null;
                lifetime += Time.deltaTime;
            } while (!(lifetime > _settings.duration));

            Destroy(gameObject);
        }

        public void SetExplosion(ExplosionSettings settings, HealthSystem shooter)
        {
            _shooter = shooter;
            _settings = settings;
            gameObject.layer = (int)settings.hitLayer;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Every collider that enters must carry a HealthSystem; damage is dealt once per
            // entry, not every frame.
            other.GetComponent<HealthSystem>().DealDamage(_settings.damage, false);
        }
    }
}
