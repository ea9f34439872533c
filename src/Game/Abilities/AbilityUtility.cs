/*
 * Shared ability types: bullets and explosions cast HitLayer values straight to GameObject layer
 * indices, and InstantiateSettings pairs a prefab with a float distance to the shooter.
 */
using System;
using UnityEngine;

namespace Game.Abilities
{
    public static class AbilityUtility
    {
        public enum HitLayer
        {
            PlayerBlocked = 9, 
            PlayerUnblocked = 10,
            EnemyBlocked = 11, 
            EnemyUnblocked = 12, 
            AllBlocked = 13, 
            AllUnblocked = 14,
            Invincible = 15
        }

        [Serializable]
        public struct InstantiateSettings
        {
            public float distanceToShooter;
            public GameObject prefab;
        }
    }
}
