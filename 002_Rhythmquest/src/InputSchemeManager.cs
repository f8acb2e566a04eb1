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
            }
            return _inputActions;
        }
    }

    public static event Action<Vector2> NavigatePerformed;

    public static Vector2 NavigateVector => InputActions.UI.Navigate.ReadValue<Vector2>();

    /// <summary>
    /// Input is ignored while a scene is loading.
    /// </summary>
    public static bool InputDisabled => SceneTransitioner.IsTransitioning;
}
