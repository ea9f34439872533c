using UnityEngine;

namespace Levels
{
    /// <summary>
    /// Marks the floor tile prefab that LevelManager lays out.
    /// </summary>
    public class FloorTile : MonoBehaviour
    {

    }
}
