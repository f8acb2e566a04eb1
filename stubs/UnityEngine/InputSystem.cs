// Stand-in for the Input System package: an InputAction reads the stand-in device's value for its name, which the host sets; the gamepad logs its rumble.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    [Serializable]
    public class InputAction
    {
        private static readonly Dictionary<string, Vector2> _values = new Dictionary<string, Vector2>();
        private static readonly Dictionary<string, int> _pressFrames = new Dictionary<string, int>();
        private static readonly List<string> _changed = new List<string>();
        private static readonly List<InputAction> _enabled = new List<InputAction>();

        public InputAction() : this(null) { }

        public InputAction(string name = null, string binding = null)
        {
            this.name = name ?? "";
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> performed;

        public void Enable()
        {
            enabled = true;
            if (!_enabled.Contains(this))
            {
                _enabled.Add(this);
            }
        }

        public void Disable()
        {
            enabled = false;
            _enabled.Remove(this);
        }

        /// <summary>True in the frame after the button went past half strength.</summary>
        public bool triggered => enabled && _pressFrames.TryGetValue(name, out int frame) && frame == Time.frameCount;

        public T ReadValue<T>() where T : struct
        {
            var v = enabled && _values.TryGetValue(name, out var value) ? value : Vector2.zero;
            if (typeof(T) == typeof(float))
            {
                return (T)(object)v.x;
            }
            return (T)(object)v;
        }

        /// <summary>The device's value for an action name, whether or not an action reads it.</summary>
        internal static Vector2 DeviceValue(string name) => _values.TryGetValue(name, out var value) ? value : Vector2.zero;

        internal static void SetDeviceValue(string name, Vector2 value)
        {
            _values.TryGetValue(name, out var old);
            _values[name] = value;
            if (old.magnitude <= 0.5f && value.magnitude > 0.5f)
            {
                _pressFrames[name] = Time.frameCount + 1;
            }
            _changed.Add(name);
        }

        /// <summary>Input is processed at the start of a frame: performed fires for what changed to a value other than zero.</summary>
        internal static void BeginFrame()
        {
            var changed = _changed.ToArray();
            _changed.Clear();
            foreach (var n in changed)
            {
                foreach (var action in _enabled.ToArray())
                {
                    if (action.name == n && action.performed != null && _values[n] != Vector2.zero)
                    {
                        action.performed(new CallbackContext(action));
                    }
                }
            }
        }

        internal static void ResetDevice()
        {
            _values.Clear();
            _pressFrames.Clear();
            _changed.Clear();
        }

        public struct CallbackContext
        {
            private readonly InputAction _action;
            internal CallbackContext(InputAction action) { _action = action; }
            public InputAction action => _action;
            public T ReadValue<T>() where T : struct => _action.ReadValue<T>();
        }
    }

    /// <summary>The stand-in gamepad: nothing shakes, the rumble is logged.</summary>
    public class Gamepad
    {
        public static Gamepad current { get; } = new Gamepad();

        public void SetMotorSpeeds(float lowFrequency, float highFrequency) => Debug.Log($"Gamepad rumbles (low {lowFrequency}, high {highFrequency})");

        public void ResetHaptics() => Debug.Log("Gamepad rumble stops");
    }
}
