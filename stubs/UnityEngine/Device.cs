// Stand-in for UnityEngine.Device: the device-simulator Application; only named by an alias, so it has no members.
namespace UnityEngine.Device
{
    public static class Application
    {
    }
}
