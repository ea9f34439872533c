using System;
using Levels;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Base of every entity that swaps between Order and Chaos; StateManager decides the swap on
    /// each physics step.
    /// </summary>
    public abstract class GameEntity : MonoBehaviour
    {
        public enum State
        {
            Order,
            Chaos
        }

        public State state;
        public bool invertedState;
        public event EventHandler StateChanged;

        protected virtual void Start()
        {

        }

        protected virtual void FixedUpdate()
        {
            StateManager.inst.UpdateState(this);
        }

        public void SwapState()
        {
            state = state == State.Order ? State.Chaos : State.Order;
            StateChanged?.Invoke(this, new StateEventArgs(state));
        }
    }
}
