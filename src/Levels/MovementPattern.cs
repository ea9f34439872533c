using UnityEngine;
using Game;
using Game.Enemies;

namespace Levels
{
    /// <summary>
    /// Movement pattern kinds; the boss patterns use values 10 and 11, apart from Line.
    /// </summary>
    public enum MovementPattern
    {
        Line = 0,
        Boss_Shotgun = 10,
        Boss_Lasers = 11,
    }
}
