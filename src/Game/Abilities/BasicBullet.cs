/*
 * A projectile that moves along its own up axis at a fixed speed and plays a sound when it starts.
 * It damages whatever it enters, or damages its own shooter when it strikes a Shield. It destroys
 * itself on any hit and when it leaves the Bounds trigger, taking itself off the level's enemy
 * projectile list first. SetBullet must run before Start, because Start reads the speed from the
 * settings.
 */
using UnityEngine;

namespace Game.Abilities
{
    public class BasicBullet : MonoBehaviour
    {
        [System.Serializable]
        public struct BulletSettings
        {
            public float speed;
            public int damage;
            public AbilityUtility.HitLayer hitLayer;
        }

        private BulletSettings _settings;
        private Rigidbody _rb;
        private HealthSystem _shooter;
        public HealthSystem Shooter { get { return _shooter; } }

        [SerializeField] private AudioClip clip;



        private void Start()
        {
            _rb = GetComponent<Rigidbody>();
            // If SetBullet has not been called by now, the speed is the default 0 and the bullet
            // stays still.
            _rb.velocity = transform.up * _settings.speed;

            AudioManager.instance.PlaySfx(clip);
        }

        /// <summary>
        /// Leaving the Bounds volume means the bullet has left the play area.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Bounds"))
            {
                _Destroy();
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Shield"))
            {
                // A shield hit turns the damage back onto the HealthSystem that fired the bullet;
                // the shield's owner takes nothing.
                if (_shooter != null)
                {
                    _shooter.DealDamage(_settings.damage, false);
                }

                _Destroy();
            }
            else if (other.CompareTag("ClearProjectiles"))
            {
                _Destroy();
            }
            else if (!(other.CompareTag("DeathZone") || other.CompareTag("Bounds")))
            {
                other.GetComponent<HealthSystem>().DealDamage(_settings.damage, false);
                _Destroy();
            }

        }

        public void _Destroy()
        {
            // The projectile is unlisted before it is destroyed, so the level's list holds no
            // destroyed transforms.
            if (Levels.LevelManager.inst.enemyProjectiles.Contains(transform))
            {
                Levels.LevelManager.inst.enemyProjectiles.Remove(transform);
            }
            Destroy(gameObject);
        }

        public void SetBullet(BulletSettings settings, HealthSystem shooter)
        {
            _settings = settings;
            _shooter = shooter;
            // The enum value is used directly as the layer index, so the layer decides what the
            // bullet can collide with.
            gameObject.layer = (int)settings.hitLayer;
        }

        /// <summary>
        /// Vector3.Angle gives an unsigned 0 to 180 degrees, so the sign of x picks the side:
        /// direction (1,0,0) gives (90,0,-90) and (-1,0,0) gives (90,0,90).
        /// </summary>
        public static Vector3 DirectionToEuler(Vector3 direction)
        {
            return new Vector3(90f, 0f, Vector3.Angle(Vector3.forward, direction) * (direction.x > 0 ? -1 : +1));
        }
    }
}
