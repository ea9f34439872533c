/*
 * Base for enemies. It caches the health system and runs OrderBehavior or ChaosBehavior for the
 * state at Start, then again on each StateChanged event. InitiateMovement attaches the movement
 * component. Subclasses supply the two behaviors, and unknown states are logged and otherwise
 * ignored.
 */
using Game.Enemies.Movement;
using Game.Player;
using Levels;
using UnityEngine;

namespace Game.Enemies.Types
{
    public abstract class EnemyEntity : GameEntity
    {
        /// <summary>
        /// Serialized speed and direction; InitiateMovement overwrites the direction before handing
        /// them on.
        /// </summary>
        [SerializeField] private MovementParameters parameters;

        protected HealthSystem hs;

        protected abstract void OrderBehavior();
        protected abstract void ChaosBehavior();

        protected virtual void Awake()
        {
            hs = GetComponent<HealthSystem>();
        }

        protected override void Start()
        {
            base.Start();
            switch (state)
            {
                case State.Order: OrderBehavior();
                    break;
                case State.Chaos: ChaosBehavior();
                    break;
                default: Debug.LogError("Unexpected state detected in enemy " + this);
                    break;
            }
        }
        
        /// <summary>
        /// Regular enemies get a fresh LineMovement; bosses reuse a movement component on the
        /// object or its children and add one only if none exists.
        /// </summary>
        public void InitiateMovement(MovementPattern pattern, int direction)
        {
            parameters.direction = direction;
            MovementPatternMb movementPattern;
            switch (pattern)
            {
                case MovementPattern.Line:
                    movementPattern = gameObject.AddComponent<LineMovement>();
                    break;
                case MovementPattern.Boss_Shotgun:
                    movementPattern = gameObject.GetComponentInChildren<Boss1Movement>();
                    if (!movementPattern)
                    {
                        movementPattern = gameObject.AddComponent<Boss1Movement>();    
                    }
                    break;
                case MovementPattern.Boss_Lasers:
                    movementPattern = gameObject.GetComponentInChildren<Boss2Movement>();
                    if (!movementPattern)
                    {
                        movementPattern = gameObject.AddComponent<Boss2Movement>();    
                    }
                    break;
                default:
                    Debug.LogError("Received unexpected movement pattern when initiating movement on enemy " + this);
                    // Returns before SetMovement, so no movement parameters are set for the enemy.
                    return;
            }   
            // MovementPatternMb.Start seeds the enemy's velocity from these values.
            movementPattern.SetMovement(parameters);
        }
        private void OnEnable()
        {
            // Listens to this entity's own state changes.
            StateChanged += OnStateChanged;
        }

        private void OnDisable()
        {
            StateChanged -= OnStateChanged;
        }

        public void OnStateChanged(object sender, System.EventArgs args)
        {
            State newState = ((StateEventArgs) args).state;
            switch (newState)
            {
                case State.Order: OrderBehavior();
                    break;
                case State.Chaos: ChaosBehavior();
                    break;
                default: Debug.LogError("Unexpected state detected in enemy " + this);
                    break;
            }
        }
    }
}
