/*
 * A shield that sits on a followed transform's position every frame. It is destroyed after its
 * active time, or as soon as the followed object is gone. Unlike BasicShield, it sets the given
 * layer on its own root object.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Game.Abilities
{
    public class FullShield : MonoBehaviour
    {
        [Serializable]
        public struct ShieldSettings
        {
            public float radius;
            public float activeTime;
        }

        private Transform _followTransform;
        private ShieldSettings _settings;

        private void Start()
        {
            StartCoroutine(DestroyShield());
        }

        private void Update()
        {
            if (_followTransform != null)
            {
                transform.position = _followTransform.position;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private IEnumerator DestroyShield()
        {
            // With an active time of 0 or less, the shield lasts until the followed transform is
            // destroyed.
            if (_settings.activeTime > 0)
            {
                yield return new WaitForSeconds(_settings.activeTime);
                Destroy(gameObject);
            }
        }

        public void SetShield(ShieldSettings settings, Transform followTransform, int layer)
        {
            _settings = settings;
            _followTransform = followTransform;
            gameObject.layer = layer;
        }
    }
}
