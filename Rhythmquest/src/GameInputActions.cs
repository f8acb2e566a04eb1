using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, as generated from its input actions asset: the UI map, with the
/// editor's right stick (camera) and virtual cursor stick.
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
        public readonly InputAction Click = new InputAction("Click");
        public readonly InputAction RightClick = new InputAction("RightClick");
        public readonly InputAction RightStick = new InputAction("RightStick");
        public readonly InputAction Cursor = new InputAction("Cursor");

        public void Enable()
        {
            foreach (InputAction action in new[] { Navigate, Cancel, Point, ScrollWheel, Click, RightClick, RightStick, Cursor })
            {
                action.Enable();
            }
        }
    }
}
