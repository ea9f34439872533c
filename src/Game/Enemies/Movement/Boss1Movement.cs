/*
 * Moves the first boss. On spawn it is lifted to a fixed height and glides to an anchor point, and
 * the Order state sends it back to that anchor. The Chaos state lets it wander in random compass
 * headings while a constant per-axis pull bends it back toward the anchor. Both states also start
 * a timed turn of the body about the x axis, toward 270° in Chaos and 90° in Order. The _anchored
 * flag links the coroutines: chaos wandering waits until MoveToAnchor has reached the anchor once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Enemies.Movement
{ 
    public class Boss1Movement : MovementPatternMb
    {
        [Header("Movement")]
        [SerializeField] private float _speed = 3f;
        [Tooltip("Rotational velocity in °/s")]
        [SerializeField] private float _rotationSpeed = 90f;
        
        [Header("Anchor")]
        [SerializeField] private Vector3 _anchorPosition;
        /// <summary>
        /// Per-axis divisor for the anchor pull. Awake turns it into reciprocals, so a larger value
        /// gives a weaker pull and zero switches that axis off.
        /// </summary>
        [SerializeField] private Vector3 _anchorDistancePenaltyDivider;
        private bool _anchored = false;
        private Rigidbody _rb;
        private GameEntity _gameEntity;
        private Vector3 _anchorDistancePenalty;
        
        protected override void Awake()
        {
            base.Awake();
            _gameEntity = gameObject.GetComponent<GameEntity>();
            _rb = gameObject.GetComponent<Rigidbody>();
            // Example: a divider of (2, 0, 4) gives a penalty of (0.5, 0, 0.25); the zero checks
            // avoid dividing by zero.
            _anchorDistancePenalty = new Vector3(_anchorDistancePenaltyDivider.x == 0f ? 0f : 1f / _anchorDistancePenaltyDivider.x,
                                                 _anchorDistancePenaltyDivider.y == 0f ? 0f : 1f / _anchorDistancePenaltyDivider.y,
                                                 _anchorDistancePenaltyDivider.z == 0f ? 0f : 1f / _anchorDistancePenaltyDivider.z       );
        }
        protected override void ChaosMovement()
        {
            StartCoroutine(Rotate(_gameEntity.state));
            StartCoroutine(ChaosMovementRoutine());
        }

        protected override void OrderMovement()
        {
            StartCoroutine(Rotate(_gameEntity.state));
            StartCoroutine(MoveToAnchor());
        }

        private IEnumerator ChaosMovementRoutine()
        {
            float randomTime = 0;
            // Only the first anchoring matters here: MoveToAnchor sets _anchored once and it is
            // never cleared, so later chaos phases start wandering at once.
            while (!_anchored)
            {
                yield return null;
            }
            while (_gameEntity.state == GameEntity.State.Chaos)
            {
                Vector3 targetDir = (_anchorPosition - transform.position);
                Vector3 anchorDirection = targetDir.normalized;

                if (randomTime <= 0f)
                {
                    // Picks one of the eight headings from DirectionVector and halves its z part
                    // before normalizing, so diagonal headings lean toward the x axis.
                    Vector3 randomDirection = Vector3.Scale(DirectionVector(UnityEngine.Random.Range(0, 8)), new Vector3(1f, 1f, 0.5f)).normalized;

                    rb.velocity = randomDirection * _speed;

                    // The int overload returns 1 or 2, so each random heading lasts one or two
                    // seconds.
                    randomTime = UnityEngine.Random.Range(1, 3);
                }

                // Adds the scaled unit direction to the anchor every frame and renormalizes to
                // _speed, so the pull does not grow with distance; e.g. velocity (3,0,0), anchor
                // direction (0,0,1) and penalty (0.5,0.5,0.5) give about (2.96,0,0.49).
                rb.velocity = (rb.velocity + Vector3.Scale(anchorDirection, _anchorDistancePenalty)).normalized * _speed;

                yield return null;
                randomTime -= Time.deltaTime;
            }
        }

        private IEnumerator Rotate(GameEntity.State state)
        {
            float pastTime = 0;
            // Runs for the time the longest possible turn of 180° takes at _rotationSpeed, e.g. 2
            // s at 90°/s; the state is captured when the coroutine starts.
            while (pastTime < (180f / _rotationSpeed))
            {
                rb.rotation = Quaternion.RotateTowards(rb.rotation, 
                    Quaternion.Euler(state == GameEntity.State.Chaos ? 270 : 90, 0, 0), _rotationSpeed * Time.deltaTime);
                yield return null;
                pastTime += Time.deltaTime;
            }
        }

        private IEnumerator MoveToAnchor()
        {
            // Steers straight at the anchor every frame until within 0.1 units, then snaps onto it
            // and stops.
            while (Vector3.Distance(_anchorPosition, this.transform.position) > 0.1)
            {
                rb.velocity = (_anchorPosition - this.transform.position).normalized * _speed;
                yield return null;
            }
            rb.velocity = Vector3.zero;
            this.transform.position = _anchorPosition;
            _anchored = true;
        }
        
        private void Start()
        {
            // The height is copied into the anchor so that the approach and the 0.1 arrival check
            // only depend on x and z.
            this.transform.position = new Vector3(this.transform.position.x, 3.12f, this.transform.position.z);
            _anchorPosition.y = this.transform.position.y;
            StartCoroutine(MoveToAnchor());
        }
    }
}
