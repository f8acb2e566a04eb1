using UnityEngine;
using UnityEngine.UI;

namespace TorvaLix
{
    /// <summary>
    /// A full-screen colour that fades out after a flash.
    /// </summary>
    public class ScreenFlash : MonoBehaviour
    {
        private Image _image;
        private Color _color;
        private float _startTime;
        private float _duration;

        private static ScreenFlash _instance => SingletonBehavior<ScreenFlash>.Get();

        public Color CurrentColor => _image.color;

        public static void Init() => SingletonBehavior<ScreenFlash>.Get();

        /// <summary>
        /// Shows the colour at once, then fades its alpha to zero over the duration, in unscaled
        /// time so a pause does not hold it.
        /// </summary>
        public static void Flash(Color color, float duration)
        {
            _instance._color = color;
            _instance._startTime = Time.unscaledTime;
            _instance._duration = duration;
            _instance._image.color = color;
        }

        protected virtual void Awake()
        {
            gameObject.AddComponent<RectTransform>();
            _image = gameObject.AddComponent<Image>();
            _image.color = Color.clear;
        }

        protected virtual void Update()
        {
            float t = _duration > 0 ? Mathf.Clamp01((Time.unscaledTime - _startTime) / _duration) : 1;
            var color = _color;
            color.a = _color.a * (1 - t);
            _image.color = color;
        }
    }
}
