using UnityEngine;

/// <summary>
/// The editor's pointer for a gamepad: the cursor stick moves it over the canvas, in canvas pixels.
/// It is on while the gamepad is the control scheme in use.
/// </summary>
public class EditorVirtualCursorController : MonoBehaviour
{
    /// <summary>
    /// Canvas pixels a second at full tilt.
    /// </summary>
    private const float kSpeed = 1000;

    [SerializeField]
    private Canvas _canvas;

    public static bool Enabled => InputSchemeManager.ControlScheme == "Gamepad";

    public static Vector2 Position { get; private set; }

    protected virtual void Start()
    {
        Position = _canvas.pixelRect.size / 2;
    }

    protected virtual void Update()
    {
        Vector2 position = Position + InputSchemeManager.InputActions.UI.Cursor.ReadValue<Vector2>() * kSpeed * Time.unscaledDeltaTime;
        Position = new Vector2(Mathf.Clamp(position.x, 0, _canvas.pixelRect.xMax), Mathf.Clamp(position.y, 0, _canvas.pixelRect.yMax));
    }
}
