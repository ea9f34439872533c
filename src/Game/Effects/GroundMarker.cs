/*
 * A ground telegraph built from an X bar and two Z bars held under a shared holder. After
 * Initialize supplies a callback and settings, Activate shows the bars. Update then optionally
 * swings the marker toward a target and grows the bars at scaleSpeed per second, by the chosen
 * scale mode, until they reach targetScale. At that point it clears active and invokes the
 * callback once. Deactivate hides the bars and restores their starting scales and positions, so
 * the marker can be used again.
 */
using UnityEngine;
using System;

namespace Game.Effects
{
    public class GroundMarker : MonoBehaviour
    {
        /// <summary>
        /// The callback is invoked once per activation, because active is cleared just before each
        /// invoke.
        /// </summary>
        private Action<GroundMarker> callback;

        [SerializeField] private GroundMarkerSettings _settings;
        [Serializable]
        public struct GroundMarkerSettings
        {
            public bool rotateTowardsTarget;
            public Transform target;
            public float rotationSpeed;

            public ScaleMode scaleMode;
            public Vector3 targetScale;
            public Vector3 scaleSpeed;
        }

        public enum ScaleMode
        {
            /// <summary>
            /// With both, the two axes grow together; xz grows x fully before z, and zx grows z
            /// before x. Each mode finishes when the axis that grows last reaches its target.
            /// </summary>
            both, x, z, xz, zx
        }

        public Transform markerX;
        public Transform markerZ1;
        public Transform markerZ2;
        public Transform markerZHolder;

        /// <summary>
        /// The grown size is tracked here apart from the transforms, and its x and z are checked
        /// against targetScale.
        /// </summary>
        [SerializeField] private Vector3 currentScale = Vector3.one;

        /// <summary>
        /// Rest positions that ResetMarker restores; markerZ1 uses the mirrored x of markerZbase.
        /// </summary>
        public Vector3 markerXbase = new Vector3(0f, 0f, 0.875f);
        public Vector3 markerZbase = new Vector3(0.375f, 0f, 0.5f);

        public bool active;
        public void Initialize(Action<GroundMarker> callback, GroundMarkerSettings settings)
        {
            this.callback = callback;
            _settings = settings;
        }

        public void Activate()
        {
            markerX.gameObject.SetActive(true);
            markerZHolder.gameObject.SetActive(true);
            active = true;
        }

        public void Deactivate()
        {
            active = false;
            ResetMarker();
            markerX.gameObject.SetActive(false);
            markerZHolder.gameObject.SetActive(false);
        }

        public void ResetMarker()
        {
            currentScale = Vector3.one;
            markerZHolder.localScale = Vector3.one;
            // Only the X bar's x scale is reset; its y and z scale stay as they were.
            markerX.localScale = new Vector3(currentScale.x, markerX.localScale.y, markerX.localScale.z);

            markerZ1.localPosition = new Vector3(-markerZbase.x, markerZbase.y, markerZbase.z);
            markerZ2.localPosition = markerZbase;
            markerX.localPosition = markerXbase;
        }

        private void Update()
        {
            if (active)
            {
                if (_settings.rotateTowardsTarget)
                {
                    Vector3 direction = _settings.target.position - transform.position;
                    direction.y = 0f;
                    // The forward direction eases toward the flattened direction by deltaTime ×
                    // rotationSpeed: at 5 per second and 60 frames per second, it covers about 8%
                    // of the gap each frame.
                    transform.forward = Vector3.Lerp(transform.forward, direction.normalized, Time.deltaTime * _settings.rotationSpeed);
                }

                switch (_settings.scaleMode)
                {
                    case ScaleMode.both:
                        ScaleX();
                        ScaleZ();
                        if (currentScale.x >= _settings.targetScale.x && currentScale.z >= _settings.targetScale.z)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;

                    case ScaleMode.x:
                        ScaleX();
                        if (currentScale.x >= _settings.targetScale.x)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;

                    case ScaleMode.z:
                        ScaleZ();
                        if (currentScale.z >= _settings.targetScale.z)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;

                    case ScaleMode.xz:
                        ScaleX();
                        if (currentScale.x >= _settings.targetScale.x)
                        {
                            // In xz, z starts growing only after x has reached its target, so the
                            // finish check below waits for both.
                            ScaleZ();
                        }
                        if (currentScale.z >= _settings.targetScale.z)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;

                    case ScaleMode.zx:
                        ScaleZ();
                        if (currentScale.z >= _settings.targetScale.z)
                        {
                            ScaleX();
                        }
                        if (currentScale.x >= _settings.targetScale.x)
                        {
                            active = false;
                            callback.Invoke(this);
                        }
                        break;
                }
            }
        }

        private void ScaleX()
        {
            // Growth can pass the target by up to one frame's step before this guard stops it.
            if (currentScale.x < _settings.targetScale.x)
            {
                currentScale.x += Time.deltaTime * _settings.scaleSpeed.x;
                Vector3 scale = markerX.localScale;
                scale.x = currentScale.x;
                markerX.localScale = scale;

                Vector3 pos = markerZbase;
                // The Z bars move out by half the growth to stay at the X bar's ends: at x scale
                // 3, the offset is (3 − 1) / 2 = 1, so markerZ2 sits at 1.375 and markerZ1 at
                // −1.375.
                pos.x = pos.x + (currentScale.x - 1f) / 2f;
                markerZ2.localPosition = pos;

                pos.x *= -1f;
                markerZ1.localPosition = pos;

            }
        }

        private void ScaleZ()
        {
            if (currentScale.z < _settings.targetScale.z)
            {
                currentScale.z += Time.deltaTime * _settings.scaleSpeed.z;
                Vector3 scale = markerZHolder.localScale;
                scale.z = currentScale.z;
                markerZHolder.localScale = scale;

                Vector3 pos = markerX.localPosition;
                // The X bar is moved to the far end of the stretched holder, offset by half its
                // own y scale: at z 4 with a y scale of 0.5, it sits at 3.75.
                pos.z = currentScale.z - (markerX.localScale.y / 2f);
                markerX.localPosition = pos;
            }
        }
    }

}
