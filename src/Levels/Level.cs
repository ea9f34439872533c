using System;
using System.Collections.Generic;
using UnityEngine;

namespace Levels
{
    /// <summary>
    /// A level's objects and its waves of enemy packs; a waveDelay of 0 uses the LevelManager's
    /// default.
    /// </summary>
    [Serializable]
    public class Level
    {
        public List<LevelObject> levelObjects = new List<LevelObject>();
        public List<Wave> waves = new List<Wave>();
        public float waveDelay;
    }

    [Serializable]
    public class LevelObject
    {
        public Transform levelObjectPrefab;
        public Vector3 position;
    }

    /// <summary>
    /// spawnIfNotClear lets the next wave come while enemies of this one are still alive.
    /// </summary>
    [Serializable]
    public class Wave
    {
        public List<Pack> packs = new List<Pack>();
        public bool spawnIfNotClear;
    }
}
