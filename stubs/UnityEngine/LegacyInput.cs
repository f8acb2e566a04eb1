// Stand-in for Unity's legacy input manager: the mouse position is the stand-in device's pointer (the Point action's value).
namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition => InputSystem.InputAction.DeviceValue("Point");
    }
}
