using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The strip that shows the inputs the level asks for, one marker per beat: shown while its object
/// is spawned, marked once hit.
/// </summary>
public class InputHelperDisplay : MonoBehaviour
{
    public enum InputType
    {
        Jump,
        Attack,
    }

    private static InputHelperDisplay _instance;

    [SerializeField]
    private Transform _background;

    /// <summary>
    /// The shown markers by beat: null while waiting, else the input that hit it.
    /// </summary>
    private readonly Dictionary<float, InputType?> _markers = new Dictionary<float, InputType?>();

    public static Transform Background => _instance._background;

    public static IReadOnlyDictionary<float, InputType?> Markers => _instance._markers;

    public static void Respawn(float beat)
    {
        _instance._markers[beat] = null;
    }

    public static void Despawn(float beat)
    {
        _instance._markers.Remove(beat);
    }

    public static void HandleHitInput(float beat, InputType inputType)
    {
        _instance._markers[beat] = inputType;
    }

    protected virtual void Awake()
    {
        _instance = this;
    }
}
