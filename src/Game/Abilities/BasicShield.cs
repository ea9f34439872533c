/*
 * A shield that follows a transform at a set distance along its own forward axis. Two coroutines
 * started in Start run side by side: one turns it by a fixed yaw step at each interval, the other
 * destroys it after its active time. Because the coroutines read the settings when they first run,
 * SetShield must come before Start. The shield also destroys itself once the followed transform is
 * gone, and it takes itself off the level's enemy projectile list before doing so.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Abilities
{
    public class BasicShield : MonoBehaviour
    {
        [Serializable]
        public struct ShieldSettings
        {
            public float rotationDegree;
            public float rotationTimer;
            public float distance;
            public float activeTime;
        }

        private Transform _followTransform;
        private ShieldSettings _settings;
        private bool _isPlayer;

        private void Start()
        {
            StartCoroutine(RotateShield());
            StartCoroutine(DestroyShield());
        }

        private void Update()
        {
            if (_followTransform != null)
            {
                transform.position = _followTransform.position + transform.forward * _settings.distance;
                if (_isPlayer)
                {
                    // For a player shield, this per-frame yaw replaces any step RotateShield
                    // added, so the shield keeps facing the player's forward direction.
                    transform.rotation = Quaternion.Euler(DirectionToEuler(_followTransform.forward));
                }
                
            }
            else
            {
                // Unity's null check is also true for a destroyed object, so the shield disappears
                // with its owner.
                _Destroy();
            }
        }

        /// <summary>
        /// A timer of 0 or less skips the loop and the shield never spins. With 45 degrees every
        /// 0.5 s, it makes a full turn in 4 s. Right-multiplying rotates the shield about its own
        /// local y axis.
        /// </summary>
        private IEnumerator RotateShield()
        {
            while (_settings.rotationTimer > 0)
            {
                yield return new WaitForSeconds(_settings.rotationTimer);
                transform.rotation *= Quaternion.Euler(0f, _settings.rotationDegree, 0f);
            }
        }

        private IEnumerator DestroyShield()
        {
            // An active time of 0 or less leaves the shield alive until the followed transform is
            // gone.
            if (_settings.activeTime > 0)
            {
                yield return new WaitForSeconds(_settings.activeTime);
                _Destroy();
            }
        }

        private void _Destroy()
        {
            if (Levels.LevelManager.inst.enemyProjectiles.Contains(transform))
            {
                Levels.LevelManager.inst.enemyProjectiles.Remove(transform);
            }
            Destroy(gameObject);
        }

        public void SetShield(ShieldSettings settings, Transform followTransform, int layer, bool isPlayer = false)
        {
            _settings = settings;
            _isPlayer = isPlayer;
            _followTransform = followTransform;
            // Only the first child gets the layer, so the prefab needs at least one child, and the
            // root keeps its own layer.
            transform.GetChild(0).gameObject.layer = layer;
        }

        public static Vector3 DirectionToEuler(Vector3 direction)
        {
            // Unlike the bullet's version, this gives a yaw only: (1,0,0) gives (0,90,0), which
            // turns forward toward +x.
            return new Vector3(0f, Vector3.Angle(Vector3.forward, direction) * (direction.x > 0 ? 1 : -1), 0f);
        }
    }
}
