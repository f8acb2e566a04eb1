/*
 * Stateless helpers: non-negative remainders, Resources prefab loading, rich-text padding and
 * coloring, minute–second formatting, opening a folder in the platform file browser, building a
 * Uri from a path, converting a Steamworks image to a texture, and an unclamped inverse lerp.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TorvaLix
{
    public static class Utils
    {
        public static float ModPositive(float value, float mod)
        {
            if (mod < 0)
            {
                mod = -mod;
            }

            // C# % keeps the dividend's sign, so -1 % 3 is -1, and adding mod gives 2; results lie
            // in [0, |mod|). A mod of 0 yields NaN here and in the double overload, and throws
            // DivideByZeroException in the int one.
            float r = value % mod;
            if (r < 0)
            {
                return r + mod;
            }
            else
            {
                return r;
            }
        }

        public static double ModPositive(double value, double mod)
        {
            if (mod < 0)
            {
                mod = -mod;
            }

            double r = value % mod;
            if (r < 0)
            {
                return r + mod;
            }
            else
            {
                return r;
            }
        }

        public static int ModPositiveInt(int value, int mod)
        {
            if (mod < 0)
            {
                mod = -mod;
            }

            int r = value % mod;
            if (r < 0)
            {
                return r + mod;
            }
            else
            {
                return r;
            }
        }

        public static GameObject InstantiatePrefab(string prefabPath)
        {
            // Loads by path relative to a Resources folder; the cast gives null when the asset is
            // not a GameObject.
            return GameObject.Instantiate(Resources.Load(prefabPath) as GameObject);
        }

        public static T InstantiatePrefab<T>(string prefabPath) where T : Component
        {
            var prefab = InstantiatePrefab(prefabPath);
            return prefab.GetRequiredComponent<T>();
        }

        public static string PadRichTextNumber(string number, int width, bool padOnRight = false)
        {
            var pad = width - number.Length;
            if (pad < 0)
            {
                return number;
            }

            if (padOnRight)
            {
                // Pad digits get a fully transparent color, alpha 00, so they take up room without
                // showing: "42" at width 5 becomes <color=#FFFFFF00>000</color>42.
                return string.Format("{0}<color=#FFFFFF00>{1}</color>", number, new string('0', pad));
            }
            else
            {
                return string.Format("<color=#FFFFFF00>{0}</color>{1}", new string('0', pad), number);
            }
        }

        public static string ApplyRichTextColor(this string text, Color color)
        {
            // ToHtmlStringRGBA yields eight hex digits, so the color's alpha carries into the tag.
            return string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(color), text);
        }

        public static string FormatTimeAsMS(float seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            // Minutes come from the floored total, so hours fold into them: 3725 seconds gives
            // 62:05.
            int minutes = (int) Math.Floor(t.TotalMinutes);
            return string.Format("{0}:{1:00}", minutes, t.Seconds);
        }

        public static string FormatTimeAsMSMs(float seconds)
        {
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            int minutes = (int) Math.Floor(t.TotalMinutes);
            // Example: 65.25 seconds gives 1:05.250.
            return string.Format("{0}:{1:00}.{2:000}", minutes, t.Seconds, t.Milliseconds);
        }

        public static void OpenExplorerFolder(string dirPath)
        {
            // Relative paths resolve against the working directory; targets other than Windows,
            // Osx and Linux open nothing.
            dirPath = Path.GetFullPath(dirPath);
            if (PlatformUtils.CheckBuildTarget(BuildTarget.WindowsStandalone))
            {
                System.Diagnostics.Process.Start("explorer.exe", dirPath);
            }
            else if (PlatformUtils.CheckBuildTarget(BuildTarget.Osx | BuildTarget.Linux))
            {
                System.Diagnostics.Process.Start(PlatformUtils.CheckBuildTarget(BuildTarget.Osx) ? "open" : "xdg-open", dirPath);
            }
        }

        public static Uri GetUri(string path)
        {
            if (path.StartsWith("\\\\"))
            {
                return new Uri("file:///" + path);
            }
            if (path.StartsWith("//"))
            {
                return new Uri("file://" + path);
            }

            return new Uri(path);
        }

        public static Texture2D ToTexture2D(this Steamworks.Data.Image image)
        {
            var tex = new Texture2D((int) image.Width, (int) image.Height, TextureFormat.ARGB32, false);
            tex.filterMode = FilterMode.Bilinear;
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    var pixel = image.GetPixel(x, y);
                    // Rows are flipped because Texture2D row 0 is the bottom; byte channels 0–255
                    // are scaled to 0–1.
                    tex.SetPixel(x, (int) image.Height - 1 - y, new Color(pixel.r / 255.0f, pixel.g / 255.0f, pixel.b / 255.0f, pixel.a / 255.0f));
                }
            }

            tex.Apply();

            return tex;
        }

        public static float InverseLerpUnclamped(float a, float b, float value)
        {
            // Example: a = 10, b = 20, value = 25 gives 1.5; equal bounds return 0 instead of
            // dividing by zero.
            if (a != b)
            {
                return (value - a) / (b - a);
            }
            return 0f;
        }
    }
}
