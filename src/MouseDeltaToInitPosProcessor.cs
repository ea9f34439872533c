using UnityEngine;
using UnityEngine.InputSystem;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Processor that turns a mouse position into an offset from the player's position on screen.
/// </summary>
public class MouseDeltaToInitPosProcessor : InputProcessor<Vector2>
{
    #region Inspector Fields

    [Tooltip("Parameter for changing mouse sensitivity.")]
    public float sensitivity = 1f;

    #endregion

    #region Private Fields

    // The owner camera.
    private Camera _camera => Camera.main;
    // The owner transform.
    private Transform _transform => Game.Player.PlayerEntity.inst.transform;

    #endregion

    /// <summary>
    /// The default logic.
    /// </summary>
    public override Vector2 Process(Vector2 value, InputControl control)
    {
        // player position on screen
        Vector3 playerPos = _transform.position;
        Vector3 screenPos = _camera.WorldToScreenPoint(playerPos);
        Vector2 pos = new Vector2(screenPos.x, screenPos.y);
        return (value - pos) * sensitivity;
    }

#if UNITY_EDITOR
    [InitializeOnLoadMethod]
#else
    [RuntimeInitializeOnLoadMethod]
#endif
    private static void Initialize()
    {
        InputSystem.RegisterProcessor<MouseDeltaToInitPosProcessor>();
    }
}
