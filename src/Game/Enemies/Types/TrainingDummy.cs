/*
 * An enemy that does nothing in either state, keeping only EnemyEntity's shared handling.
 */
using UnityEngine;

namespace Game.Enemies.Types
{
    public class TrainingDummy : EnemyEntity
    {
        protected override void OrderBehavior()
        {
            
        }

        protected override void ChaosBehavior()
        {
            
        }
    }
}
