/*
 * A laser that first shows a ground marker, which grows and turns toward a target, usually the
 * player. When the marker reaches its full size, its callback hides it, aims the beam along the
 * marker's final forward direction and starts the phase loop. Deactivating stops the loop if it
 * has started and resets both the beam and the marker.
 */
using UnityEngine;

namespace Game.Abilities.Lasers
{
    using Game.Effects;
    using Game.Player;

    public class MarkedLaser : Laser
    {
        GroundMarker _marker;

        /// <summary>
        /// This private overload with the base signature catches calls from inside this class and
        /// logs a warning before running the base setup.
        /// </summary>
        private void Initialize(LaserSettings settings, HealthSystem shooter)
        {
            Debug.LogWarning("Hidden Method Initialize(LaserSettings, HealthSystem) of MarkedLaser has been called. This should not happen!");
            base.Initialize(settings, shooter);
        }

        public void Initialize(LaserSettings settings, HealthSystem shooter, GroundMarker marker, Transform targetOverride = null)
        {
            base.Initialize(settings, shooter);
            _marker = marker;

            // The marker grows at length over buildup time in x and z, for example 10 / 2 = 5
            // units per second. Its scale mode stays at the default, both.
            GroundMarker.GroundMarkerSettings markerSettings = new GroundMarker.GroundMarkerSettings()
            {
                rotateTowardsTarget = true,
                target = targetOverride ? targetOverride : PlayerEntity.inst.transform,
                rotationSpeed = _settings.rotationSpeed,

                targetScale = new Vector3(_settings.width, 1, _settings.length),
                scaleSpeed = new Vector3(1, 0, 1) * _settings.length / _settings.buildupDuration
            };
            _marker.Initialize(_ActivateMarkerCallback, markerSettings);
            // The marker stays hidden until Activate shows it.
            _marker.gameObject.SetActive(false);
        }

        protected override void _CustomActivate()
        {
            _marker.gameObject.SetActive(true);
            _marker.Activate();
        }

        private void _ActivateMarkerCallback(GroundMarker groundMarker)
        {
            groundMarker.Deactivate();
            groundMarker.gameObject.SetActive(false);
            if(!gameObject.activeSelf) gameObject.SetActive(true);
            // The state turns active while the loop is still in its buildup phase, because the
            // marker has already served as the charge.
            state = LaserState.active;
            // The beam keeps this direction afterward, because nothing in this class turns it
            // again.
            transform.forward = groundMarker.transform.forward;
            _loop = StartCoroutine(_LaserLoop());
        }

        protected override void _CustomDeactivate()
        {
            // The loop has not started while the marker still grows.
            if (_loop != null) StopCoroutine(_loop);
            CustomReset();
            _marker.Deactivate();
            _marker.gameObject.SetActive(false);
        }
    }
}
