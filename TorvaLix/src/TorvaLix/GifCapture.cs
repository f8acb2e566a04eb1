/*
 * Saves screen captures as numbered PNG files in a GifCapture folder under the working directory,
 * singly or once per frame while recording. The static methods reach one lazily created instance
 * whose _index and _superSize persist, so numbering continues and the last supersize applies to
 * later frames.
 */
using UnityEngine;

namespace TorvaLix
{
    public class GifCapture : MonoBehaviour
    {
        private bool _recording;
        private int _superSize;
        private int _index;

        private static GifCapture _instance => SingletonBehavior<GifCapture>.Get();

        public static void Init() => SingletonBehavior<GifCapture>.Get();

        public static void StartRecording(int superSize = 1)
        {
            var instance = SingletonBehavior<GifCapture>.Get();
            instance._recording = true;
            instance._superSize = superSize;
        }

        public static void StopRecording()
        {
            var instance = SingletonBehavior<GifCapture>.Get();
            instance._recording = false;
        }

        public static void TakeScreenshot(int superSize = 1)
        {
            var instance = SingletonBehavior<GifCapture>.Get();
            instance._superSize = superSize;
            instance.Screenshot();
        }

        protected virtual void Update()
        {
            if (_recording)
            {
                Screenshot();
            }
        }

        private void Screenshot()
        {
            if (!System.IO.Directory.Exists("GifCapture"))
            {
                System.IO.Directory.CreateDirectory("GifCapture");
            }

            string fileName;
            // Scans upward from _index for the first unused name, so files from an earlier run are
            // skipped rather than overwritten; names run from screenshot_0000 to screenshot_9999.
            while (true)
            {
                fileName = $"GifCapture/screenshot_{_index.ToString("0000")}.png";
                if (_index > 9999)
                {
                    Debug.LogError("Maximum screenshot limit reached for GifCapture.");
                    return;
                }

                if (!System.IO.File.Exists(fileName))
                {
                    break;
                }

                _index++;
            }

            ScreenCapture.CaptureScreenshot(fileName, _superSize);
            // Moves past the name just used so the next capture does not choose it before the file
            // exists on disk.
            _index++;
        }
    }
}
