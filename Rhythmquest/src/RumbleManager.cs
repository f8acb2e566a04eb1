using TorvaLix;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Gamepad rumble. A UI rumble is a light buzz of a tenth of a second; a new one restarts it.
/// </summary>
public class RumbleManager : MonoBehaviour
{
    private const float kUiStrength = 0.25f;
    private const float kUiDuration = 0.1f;

    private float _stopTime;

    private bool _rumbling;

    private static RumbleManager _instance => SingletonBehavior<RumbleManager>.Get();

    public static void UiRumble()
    {
        if (Gamepad.current == null)
        {
            return;
        }

        Gamepad.current.SetMotorSpeeds(kUiStrength, kUiStrength);
        _instance._stopTime = Time.unscaledTime + kUiDuration;
        _instance._rumbling = true;
    }

    protected virtual void Update()
    {
        if (_rumbling && Time.unscaledTime >= _stopTime)
        {
            _rumbling = false;
            Gamepad.current?.ResetHaptics();
        }
    }
}
