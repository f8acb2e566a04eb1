using System;
using TorvaLix;
using UnityEngine;

/// <summary>
/// The game's input actions, enabled for the whole session, and what the menus read from them.
/// </summary>
public static class InputSchemeManager
{
    private static GameInputActions _inputActions;

    public static GameInputActions InputActions
    {
        get
        {
            if (_inputActions == null)
            {
                _inputActions = new GameInputActions();
                _inputActions.UI.Enable();
                _inputActions.UI.Navigate.performed += context => NavigatePerformed?.Invoke(context.ReadValue<Vector2>());
                _inputActions.UI.ScrollWheel.performed += context => OnNormalizedScroll?.Invoke(Math.Sign(context.ReadValue<Vector2>().y));
                _inputActions.UI.Point.performed += _ => ControlScheme = "Mouse";
                _inputActions.UI.RightStick.performed += _ => ControlScheme = "Gamepad";
                _inputActions.UI.Cursor.performed += _ => ControlScheme = "Gamepad";
            }
            return _inputActions;
        }
    }

    public static event Action<Vector2> NavigatePerformed;

    /// <summary>
    /// A wheel turn as one step up (1) or down (-1).
    /// </summary>
    public static event Action<int> OnNormalizedScroll;

    public static Vector2 NavigateVector => InputActions.UI.Navigate.ReadValue<Vector2>();

    /// <summary>
    /// The right stick, which moves the editor's camera.
    /// </summary>
    public static Vector2 EditorScrollVector => InputActions.UI.RightStick.ReadValue<Vector2>();

    /// <summary>
    /// What the player used last: "Mouse" after the pointer moved, "Gamepad" after a stick.
    /// </summary>
    public static string ControlScheme { get; private set; } = "Mouse";

    /// <summary>
    /// Input is ignored while a scene is loading.
    /// </summary>
    public static bool InputDisabled => SceneTransitioner.IsTransitioning;
}
