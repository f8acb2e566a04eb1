// Stand-in for Unity's core statics and attributes: Time, Debug, Application, Screen, Resources, ScreenCapture, LayerMask, coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public static class Time
    {
        private static float _deltaTime;
        internal static float _fixedAccumulator;

        public static float deltaTime => Host.InFixedUpdate ? fixedDeltaTime : _deltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static double realtimeSinceStartupAsDouble { get; private set; }
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            _deltaTime = dt * timeScale;
            time += _deltaTime;
            unscaledTime += dt;
            timeSinceLevelLoad += _deltaTime;
            realtimeSinceStartupAsDouble += dt;
        }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        private static void Write(LogType type, string message)
        {
            string line = type == LogType.Log ? message : $"{type}: {message}";
            lock (Host.Log)
            {
                Host.Log.Add(line);
            }
            Host.LogWriter?.WriteLine("[log] " + line);
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.ToString());

        /// <summary>Nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Application
    {
        internal static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Always true here; in Unity it is false in the Editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        /// <summary>
        /// Always this string here, where Unity gives the version set in the project's Player
        /// settings.
        /// </summary>
        public static string version => "1.0";

        /// <summary>The page's URL: empty in a standalone player; only a test sets it.</summary>
        public static string absoluteURL { get; internal set; } = "";

        /// <summary>From the UNITY_PERSISTENT_DATA_PATH setting, else a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "StandIn");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static bool IsPlaying(Object obj) => obj != null;

        /// <summary>Nothing is opened: the URL is logged.</summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>Logged; the start ends after this frame (Host.HasQuit).</summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.HasQuit = true;
        }
    }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;

        public double value => (double)numerator / denominator;

        public override string ToString() => value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public RefreshRate refreshRateRatio;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, starting at 1920 by 1080; in Unity these two are read-only and report the
        /// window's current size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        /// <summary>The stand-in display runs at 60 Hz; a test may set another rate.</summary>
        internal static RefreshRate refreshRate = new RefreshRate { numerator = 60, denominator = 1 };
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRateRatio = refreshRate };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] data) { bytes = data; text = System.Text.Encoding.UTF8.GetString(data); }
        public string text { get; }
        public byte[] bytes { get; }
    }

    public static class Resources
    {
        /// <summary>The folder that Load reads files from: Resources beside the program.</summary>
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>A registered asset, else a file under Root as a TextAsset, else null.</summary>
        public static Object Load(string path)
        {
            var asset = Host.FindResource(path);
            if (asset != null)
            {
                return asset;
            }
            // Any file whose name is the path's last part plus some extension is read whole as a
            // TextAsset, whatever it holds, and the first one the folder listing gives is used;
            // Unity would return the asset as the type it was imported as.
            if (Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path))))
            {
                foreach (var file in Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*"))
                {
                    return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        /// <summary>Missing art and sound come back as blank placeholders named after the path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (Load(path) is T found)
            {
                return found;
            }
            // Unity's Resources.Load<T> returns null when nothing is found; here only these two
            // types get a placeholder, and any other missing type still gives null.
            if (typeof(T) == typeof(AudioClip))
            {
                return AudioClip.Create(path, 1, 1, 44100, false) as T;
            }
            if (typeof(T) == typeof(Sprite))
            {
                return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)) is T s ? Named(s, path) : null;
            }
            return null;
        }

        private static T Named<T>(T obj, string path) where T : Object
        {
            obj.name = Path.GetFileName(path);
            return obj;
        }
    }

    public static class ScreenCapture
    {
        /// <summary>Nothing is rendered: writes a blank PNG of the screen's size (times superSize).</summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            var tex = new Texture2D(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize));
            File.WriteAllBytes(filename, tex.EncodeToPNG());
        }
    }

    public struct LayerMask
    {
        private static readonly List<string> _layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>Named layers get numbers from 8 up as they are first asked for.</summary>
        public static int NameToLayer(string layerName)
        {
            int index = _layers.IndexOf(layerName);
            // Unity returns -1 for a layer name that is not defined in the project and has only 32
            // layers; here no name is refused and there is no such cap.
            if (index < 0)
            {
                while (_layers.Count < 8)
                {
                    _layers.Add("");
                }
                _layers.Add(layerName);
                index = _layers.Count - 1;
            }
            return index;
        }

    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (_until < 0)
                {
                    _until = Time.realtimeSinceStartup + waitTime;
                }
                if (Time.realtimeSinceStartup < _until - 1e-5f)
                {
                    return true;
                }
                _until = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete()
        {
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Root = routine;
            Stack.Push(routine);
        }

        /// <summary>Whether what it waits on is over, at this point of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            switch (Wait)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case Coroutine c:
                    return !endOfFrame && c.Done;
                case AsyncOperation op:
                    return !endOfFrame && op.isDone;
                default:
                    return !endOfFrame;
            }
        }
    }
}
