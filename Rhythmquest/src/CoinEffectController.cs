using TorvaLix;
using UnityEngine;

/// <summary>
/// A coin paid out at a place and a time of the music: an awarded one is collected, with its sound.
/// </summary>
public static class CoinEffectController
{
    public static void TriggerCoin(Vector3 position, float time, bool award)
    {
        if (award)
        {
            AudioManager.PlaySound("Sfx/coin");
            CoinUi.Collect();
        }
    }
}
