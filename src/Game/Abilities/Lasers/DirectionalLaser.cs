/*
 * A laser that starts its phase loop right away when activated, and by default stays at the
 * shooter's position and faces the shooter's forward direction each frame. The staticPosition and
 * useCustomDirection settings turn that following off, and UpdateDirection then sets the aim.
 */
using Game.Player;
using UnityEngine;

namespace Game.Abilities.Lasers
{
    public class DirectionalLaser : Laser
    {
        protected override void _CustomActivate()
        {
            // The handle is kept so that deactivating can stop only this loop.
            _loop = StartCoroutine(_LaserLoop());
        }

        protected override void _CustomDeactivate()
        {
            Debug.Log("[Directional laser " + Time.time + "]: Deactivating");
            StopCoroutine(_loop);
            CustomReset();
        }

        public void UpdateDirection(Vector3 dir)
        {
            transform.forward = dir;
        }

        public void UpdateDistance(float dist)
        {
            // The loop reads the length every frame, so a change shows from the next frame.
            _settings.length = dist;
        }

        private void Update()
        {
            if (!initialized) return;

            if (!_settings.staticPosition)
            {
                transform.position = _shooter.transform.position;
            }
            if (!_settings.useCustomDirection)
            {
                transform.forward = _shooter.transform.forward;
            }
        }

    }

}
