using System;
using UnityEngine;

namespace Levels
{
    /// <summary>
    /// A group of enemies spawned together in a pattern, from one of eight 45-degree directions.
    /// </summary>
    [Serializable]
    public class Pack
    {
        public enum SpawningPattern
        {
            box,
            rectangle,
            sphere,
            circle,
            cross,
            twolines
        }

        public Transform prefab;
        public int packSize;
        public Vector3 enemySize;
        public Vector3 packOffset;
        public int direction;
        public MovementPattern movementPattern;
        public SpawningPattern spawningPattern;
    }
}
