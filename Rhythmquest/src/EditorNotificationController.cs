/*
 * Shows one notice text at a time and clears it when its time runs out: ShowNotification writes
 * through the instance Awake stored, and Update counts down.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// The editor's notice line: a text shown for some seconds.
/// </summary>
public class EditorNotificationController : MonoBehaviour
{
    private static EditorNotificationController _instance;

    [SerializeField]
    private TMP_Text _text;

    private float _timeLeft;

    public static void ShowNotification(string text, float seconds)
    {
        _instance._text.text = text;
        _instance._timeLeft = seconds;
    }

    protected virtual void Awake()
    {
        _instance = this;
    }

    protected virtual void Update()
    {
        // A call with 0 or fewer seconds leaves the text up until the next call.
        if (_timeLeft > 0)
        {
            // Unscaled time keeps counting while the game's time scale is 0.
            _timeLeft -= Time.unscaledDeltaTime;
            if (_timeLeft <= 0)
            {
                _text.text = "";
            }
        }
    }
}
