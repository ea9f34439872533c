/*
 * Base for enemy movement. Velocity is seeded from the direction and speed passed to SetMovement.
 * State-specific movement starts only when the enemy first enters the "Bounds" trigger, and after
 * that each StateChanged event from the entity switches between the subclass's OrderMovement and
 * ChaosMovement. Leaving the bounds wraps the enemy to the opposite side, and leaving a death zone
 * kills it.
 */
using System;
using Game.Enemies.Types;
using Game.Player;
using UnityEngine;

namespace Game.Enemies.Movement
{
    public abstract class MovementPatternMb : MonoBehaviour
    {
        protected MovementParameters parameters;
        protected EnemyEntity entity;
        protected Vector3 directionVector;
        protected Rigidbody rb;
        private bool _enteredBoundsOnce;

        protected abstract void OrderMovement();
        protected abstract void ChaosMovement();

        protected virtual void Awake()
        {
            rb = GetComponent<Rigidbody>();
            entity = GetComponent<EnemyEntity>();
        }

        /// <summary>
        /// Uses the direction and speed stored by SetMovement, which EnemyEntity.InitiateMovement
        /// supplies.
        /// </summary>
        protected void Start()
        {
            if (rb)
            {
                rb.velocity = directionVector * parameters.speed;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only the first bounds entry starts movement; re-entries after wrapping are ignored.
            if (!_enteredBoundsOnce && other.CompareTag("Bounds"))
            {
                _enteredBoundsOnce = true;
                switch (entity.state)
                {
                    case GameEntity.State.Order: OrderMovement();
                        break;
                    case GameEntity.State.Chaos: ChaosMovement();
                        break;
                    default: Debug.LogError("Unexpected state detected in enemy " + this);
                        break;
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Bounds"))
            {
                var position = transform.position;
                float pastX = position.x, pastZ = position.z;
                // Mirrors each axis that has left the box through zero; e.g. leaving at x = 10.2
                // puts the enemy at x = -10.2, while z stays unless it is also out of bounds.
                if (position.x > other.bounds.max.x || position.x < other.bounds.min.x) pastX *= -1;
                if (position.z > other.bounds.max.z || position.z < other.bounds.min.z) pastZ *= -1;
                transform.position = new Vector3(pastX, position.y, pastZ);
            }else if (other.CompareTag("DeathZone"))
            {
                GetComponent<HealthSystem>().Die();
            }
        }

        public void SetMovement(MovementParameters parameters)
        {
            this.parameters = parameters;
            directionVector = DirectionVector(parameters.direction);
        }
        
        /// <summary>
        /// Relies on entity, which Awake sets before OnEnable runs.
        /// </summary>
        private void OnEnable()
        {
            entity.StateChanged += OnStateChanged;
        }

        private void OnDisable()
        {
            entity.StateChanged -= OnStateChanged;
        }
        
        public void OnStateChanged(object sender, System.EventArgs args)
        {
            // Before the first bounds entry, state changes are ignored and the enemy keeps its
            // spawn velocity.
            if (_enteredBoundsOnce)
            {
                GameEntity.State newState = ((StateEventArgs) args).state;
                switch (newState)
                {
                    case GameEntity.State.Order: OrderMovement();
                        break;
                    case GameEntity.State.Chaos: ChaosMovement();
                        break;
                    default: Debug.LogError("Unexpected state detected in enemy " + this);
                        break;
                }    
            }
        }

        protected Vector3 DirectionVector(int direction)
        {
            // Each index turns 45° about y, starting from straight back: 0 gives (0,0,-1), 2 gives
            // (-1,0,0), 6 gives (1,0,0), and odd values give diagonals.
            return Quaternion.Euler(0, 180f + (45f * direction), 0) * Vector3.forward;
        }
    }
}
