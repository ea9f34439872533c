/*
 * Abstract beam that a subclass starts through Activate. The subclass hook then runs _LaserLoop,
 * which goes through buildup, main, decay and downtime phases. Each frame, HandleHits raycasts
 * along the beam, matches the results by transform against the stored hits list, and keeps one
 * visual effect per hit. It then deals damage per second scaled by the frame time, and the line
 * effect is stretched to the distance the phase has reached or cut at the nearest blocker. Hits
 * that drop out have their effects stopped and are destroyed only after their particles have died.
 * Initialize must come before Activate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VolumetricLines;
using UnityEngine.VFX;
using Game.Player;

namespace Game.Abilities.Lasers
{
    public abstract class Laser : MonoBehaviour
    {
        [Serializable]
        public struct LaserSettings
        {
            public float rotationSpeed;

            public LayerMask targetLayers;
            public bool blockable;
            public float dps;
            public float width;
            public float length;

            public float buildupDuration;
            public float mainDuration;
            public float decayDuration;
            public float downtimeDuration;

            [Header("Advanced Settings")]
            public bool staticPosition;
            public bool useCustomDirection;

            /// <summary>
            /// All durations are in seconds; for example, 1 + 2 + 0.5 + 1.5 gives 5.
            /// </summary>
            public float GetTotalDuration()
            {
                return buildupDuration + mainDuration + decayDuration + downtimeDuration;
            }
        }

        [Serializable]
        public class HitPair
        {
            /// <summary>
            /// The effect stays null until UpdateHitEffects creates one for this hit.
            /// </summary>
            public RaycastHit hit;
            public VisualEffect effect;
        }

        /// <summary>
        /// Activate sets charging, the main phase sets active, downtime sets ending, and the loop's
        /// end or Deactivate returns the laser to inactive.
        /// </summary>
        public enum LaserState
        {
            inactive, charging, active, ending
        }

        /// <summary>
        /// Activate refuses to fire until Initialize has set this.
        /// </summary>
        [SerializeField] protected bool initialized = false;
        protected LaserSettings _settings;
        protected HealthSystem _shooter;
        // The running phase loop, stopped alone on deactivation so pending hit effect removals go on.
        protected Coroutine _loop;

        public LaserState state = LaserState.inactive;
        public VolumetricLineBehavior laserLineEffect;
        public VisualEffect laserHitEffectPrefab;
        /// <summary>
        /// The loop reads the last entry as the point where a blockable beam visibly stops.
        /// </summary>
        public List<HitPair> hits = new List<HitPair>();

        protected abstract void _CustomActivate();
        protected abstract void _CustomDeactivate();

        public LaserSettings GetSettings() { return _settings; }
        public HealthSystem GetShooter() { return _shooter; }

        #region Effects
        // If either of those arguments are NaN, uses default -> settings.length and 0, respectively
        public void UpdateLineEffect(float dist = float.NaN, float startDist = float.NaN)
        {
            // NaN fails this comparison, so it reaches the else branch. Only a real 0 or a
            // negative value hides the line. Positions are measured along the local forward axis.
            if (dist <= 0)
            {
                laserLineEffect.EndPos = Vector3.zero;
                laserLineEffect.gameObject.SetActive(false);
            }
            else
            {
                laserLineEffect.gameObject.SetActive(true);

                if (float.IsNaN(dist))
                {
                    laserLineEffect.EndPos = Vector3.forward * _settings.length;
                }
                else
                {
                    laserLineEffect.EndPos = Vector3.forward * dist;
                }

            }

            if (!float.IsNaN(startDist))
            {
                laserLineEffect.StartPos = Vector3.forward * startDist;
            }
            else
            {
                laserLineEffect.StartPos = Vector3.zero;
            }
        }

        public void UpdateHitEffects()
        {
            foreach (HitPair pair in hits)
            {
                // Effects are created lazily, one per pair, and then moved to the latest hit point
                // on every call.
                if (pair.effect == null)
                {
                    pair.effect = Instantiate(laserHitEffectPrefab);
                    pair.effect.Play();
                }
                pair.effect.transform.position = pair.hit.point;
            }
        }

        public void RemoveOldHitEffects(List<HitPair> oldHits)
        {
            foreach (HitPair pair in oldHits)
            {
                // Stopping an effect lets its live particles finish instead of cutting them off.
                pair.effect.Stop();
            }

            // The coroutine removes entries from the list it is given, so callers pass a list they
            // no longer use themselves.
            StartCoroutine(_RemoveOldHitEffectsHelper(oldHits));
        }

        private IEnumerator _RemoveOldHitEffectsHelper(List<HitPair> oldHits)
        {
            while (oldHits.Count > 0)
            {
                yield return new WaitForSeconds(1);

                // Effects are destroyed once they have no live particles, checked once a second.
                // The i-- makes up for RemoveAt shifting the next item down.
                for (int i = 0; i < oldHits.Count; i++)
                {
                    HitPair pair = oldHits[i];
                    if (pair.effect.aliveParticleCount == 0)
                    {
                        Destroy(pair.effect.gameObject);
                        oldHits.RemoveAt(i);
                        i--;
                    }
                }
            }
        }
        #endregion Effects

        public virtual void Initialize(LaserSettings settings, HealthSystem shooter)
        {
            initialized = true;
            _settings = settings;
            _shooter = shooter;

            // The width is applied once here; a later change to the settings does not resize the
            // line.
            laserLineEffect.LineWidth = _settings.width;

        }

        
        public void Activate()
        {
            // A call while the laser is already running is ignored without a warning; only a
            // missing Initialize logs one.
            if (state != LaserState.inactive || !initialized)
            {
                if(!initialized) Debug.LogWarning("Warning! Laser on " + transform.name + " is supposed to fire but was not initialized properly!");
                return;
            }
            state = LaserState.charging;
            _CustomActivate();
        }

        public void Deactivate()
        {
            if (state == LaserState.inactive || !initialized) return;

            // The state is reset before the hook, so the subclass sees the laser as inactive.
            state = LaserState.inactive;
            _CustomDeactivate();
        }

        public virtual void CustomReset()
        {
            state = LaserState.inactive;
            // A copy is passed because the removal coroutine empties its list while hits is
            // cleared right away.
            RemoveOldHitEffects(new List<HitPair>(hits));
            hits.Clear();
            UpdateHitEffects();
            UpdateLineEffect(0, 0);
        }

        protected IEnumerator _LaserLoop()
        {
            float timer;
            float totalDist = 0;

            // Buildup phase
            timer = _settings.buildupDuration;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                // The reach grows linearly: with length 10 and buildup 2, at timer 1.5 the beam
                // reaches 10 × 0.5 / 2 = 2.5.
                totalDist = _settings.length * (_settings.buildupDuration - timer) / _settings.buildupDuration;
                HandleHits(totalDist);

                // A blockable beam is drawn only up to the last stored hit, which GetHits leaves
                // at the first Shield or Environment collider.
                if (_settings.blockable && hits.Count > 0)
                {
                    UpdateLineEffect(hits[hits.Count - 1].hit.distance);
                }
                else
                {
                    UpdateLineEffect(totalDist);
                }

                yield return null;
            }

            // Main phase
            timer = _settings.mainDuration;
            state = LaserState.active;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                // With no arguments, the cast covers the full settings length from the laser's
                // origin.
                HandleHits();

                if (_settings.blockable && hits.Count > 0)
                {
                    UpdateLineEffect(hits[hits.Count - 1].hit.distance);
                }
                else
                {
                    UpdateLineEffect();
                }

                yield return null;
            }

            // Decay phase
            timer = _settings.decayDuration;
            float startDist = 0;
            totalDist = _settings.length;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                // The tail moves up the beam: with length 10 and decay 1, at timer 0.75 the start
                // is 2.5 and the cast covers the remaining 7.5.
                startDist = _settings.length * (_settings.decayDuration - timer) / _settings.decayDuration;
                if (startDist > totalDist) startDist = totalDist;
                // Casts only what is left of the beam, from the moved start to its end.
                HandleHits(totalDist - startDist, startDist);

                if (_settings.blockable && hits.Count > 0)
                {
                    // The hit distance is measured from the moved origin, so the start offset is
                    // added back to place the line's end.
                    UpdateLineEffect(startDist + hits[hits.Count - 1].hit.distance, startDist);
                }
                else
                {
                    UpdateLineEffect(totalDist, startDist);
                }

                yield return null;
            }

            // A negative downtime destroys the laser object once decay ends.
            if(_settings.downtimeDuration < 0)
            {
                Destroy(gameObject);
            }

            // Downtime
            state = LaserState.ending;
            UpdateLineEffect(0,0);
            timer = _settings.downtimeDuration;
            while (timer >= 0)
            {
                timer -= Time.deltaTime;
                yield return null;
            }
            state = LaserState.inactive;

        }

        public void HandleHits(float dist = float.NaN, float startDist = float.NaN)
        {
            List<RaycastHit> newHits = GetHits(dist, startDist);
            List<HitPair> oldHits = new List<HitPair>();

            // Loop through existing hits
            for (int i = 0; i < hits.Count; i++)
            {
                // Find returns a default RaycastHit, whose transform is null, when this target is
                // no longer on the beam.
                RaycastHit currentHit = newHits.Find(newHit => newHit.transform == hits[i].hit.transform);
                if (currentHit.transform == null)
                {
                    oldHits.Add(hits[i]);
                    // The post-decrement keeps the index on the item that moved into the removed
                    // slot.
                    hits.RemoveAt(i--);
                }
                else
                {
                    hits[i].hit = currentHit;
                    // Matched results are taken out, so whatever is left in newHits is a new
                    // target.
                    newHits.Remove(currentHit);
                }
            }

            // Add remaining new hits
            foreach (RaycastHit hit in newHits)
            {
                hits.Add(new HitPair() { hit = hit });
            }

            RemoveOldHitEffects(oldHits);
            UpdateHitEffects();
            // Damage is dealt on every call, so the damage per second depends on HandleHits
            // running once per frame.
            ApplyDamage();
        }

        public void ApplyDamage()
        {
            foreach (HitPair pair in hits)
            {
                HealthSystem hs = pair.hit.transform.GetComponent<HealthSystem>();
                if (hs != null)
                {
                    // Damage scales with the frame time: 20 dps at 50 frames per second deals 0.4
                    // per frame.
                    hs.DealDamage(_settings.dps * Time.deltaTime);
                }
            }
        }

        public virtual List<RaycastHit> GetHits(float dist = float.NaN, float startDist = float.NaN)
        {
            Vector3 origin = transform.position;
            // The origin height is fixed at y 0.5, whatever the laser's own height.
            origin.y = 0.5f;
            if (!float.IsNaN(startDist))
            {
                origin += transform.forward * startDist;
            }

            if (_settings.blockable)
            {
                List<RaycastHit> result = new List<RaycastHit>(
                        Physics.RaycastAll(origin, transform.forward, float.IsNaN(dist) ? _settings.length : dist, _settings.targetLayers)
                    );
                // Hits are sorted nearest first so that the cut below keeps only what lies in
                // front of the first blocker.
                result.Sort((RaycastHit a, RaycastHit b) => { return a.distance.CompareTo(b.distance); });

                for (int i = 0; i < result.Count; i++)
                {
                    // The blocking Shield or Environment hit stays in the result; everything
                    // behind it is dropped.
                    if (result[i].transform.tag == "Shield" || result[i].transform.tag == "Environment")
                    {
                        result.RemoveRange(i + 1, result.Count - (i + 1));
                        break;
                    }
                }

                return result;
            }
            else
            {
                // An unblockable beam goes through everything within its length and keeps only
                // hits that have a HealthSystem.
                return new List<RaycastHit>(
                    Physics.RaycastAll(origin, transform.forward, float.IsNaN(dist) ? _settings.length : dist, _settings.targetLayers)
                ).FindAll((RaycastHit hit) => { return hit.transform.GetComponent<HealthSystem>() != null; });
            }
        }

        public Tuple<Ray, float> GetBounce(Vector3 origin, RaycastHit hit, float originDist)
        {
            Vector3 targetDir = hit.point - origin;
            
            // This mirrors the incoming direction about the surface normal, d − 2(d·n)n, and the
            // new ray starts at the hit point.
            Vector3 reflectedDir = targetDir - 2 * Vector3.Dot(targetDir, hit.normal) * hit.normal;
            Ray reflectedRay = new Ray(hit.point, reflectedDir.normalized);

            // The remaining range is what is left after the hit: 10 − 4 leaves 6 for the bounced
            // ray.
            float dist = originDist - hit.distance;
            return new Tuple<Ray, float>(reflectedRay, dist);
        }
    }
}
