using TorvaLix;
using UnityEngine;

/// <summary>
/// The game's autoloaded global: Unity runs its start-up method before the first scene loads.
/// </summary>
public static class GlobalAutoLoad
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void Load()
    {
        Initialization.Init();
    }
}
