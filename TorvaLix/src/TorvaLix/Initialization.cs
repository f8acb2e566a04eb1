/*
 * Runs each subsystem's Init once, in a fixed order starting with LeanTween; the _initialized flag
 * makes later calls return at once.
 */
using UnityEngine;

namespace TorvaLix
{
    public static class Initialization
    {
        private static bool _initialized = false;

        public static void Init()
        {
            if (_initialized)
            {
                return;
            }

            LeanTween.init();
            AudioManager.Init();
            SceneTransitioner.Init();
            AudioDspTimeKeeper.Init();
            ScreenFlash.Init();
            _initialized = true;
        }
    }
}
