using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as generated from its input actions asset: the UI map.
/// </summary>
public class GameInputActions
{
    public readonly UIActions UI = new UIActions();

    public class UIActions
    {
        public readonly InputAction Navigate = new InputAction("Navigate");
        public readonly InputAction Cancel = new InputAction("Cancel");
        public readonly InputAction Point = new InputAction("Point");
        public readonly InputAction ScrollWheel = new InputAction("ScrollWheel");

        public void Enable()
        {
            Navigate.Enable();
            Cancel.Enable();
            Point.Enable();
            ScrollWheel.Enable();
        }
    }
}
