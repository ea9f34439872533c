using System;

namespace Game
{
    /// <summary>
    /// Carries the state a GameEntity has just swapped to.
    /// </summary>
    public class StateEventArgs : EventArgs
    {
        public readonly GameEntity.State state;

        public StateEventArgs(GameEntity.State state)
        {
            this.state = state;
        }
    }
}
