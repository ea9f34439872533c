/*
 * Serializable enemy movement values; direction is hidden from the Inspector, while speed stays
 * editable.
 */
using UnityEngine;
using System;

namespace Game.Enemies.Movement
{
    [Serializable]
    public struct MovementParameters
    {
        [HideInInspector] public int direction;

        public float speed;
    }
}
