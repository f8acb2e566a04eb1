using UnityEngine;

/// <summary>
/// The player's jump and attack effects, each shown for a moment when the action lands.
/// </summary>
public class ActionEffectController : MonoBehaviour
{
    private const float kEffectTime = 0.15f;

    private static ActionEffectController _instance;

    [SerializeField]
    private SpriteRenderer _jumpEffect;

    [SerializeField]
    private SpriteRenderer _attackEffect;

    private float _jumpTimeLeft;

    private float _attackTimeLeft;

    /// <summary>
    /// The input time is when the action was pressed, in seconds of music.
    /// </summary>
    public static void TriggerJumpEffect(double inputTime)
    {
        _instance._jumpTimeLeft = kEffectTime;
    }

    public static void TriggerAttackEffect(double inputTime)
    {
        _instance._attackTimeLeft = kEffectTime;
    }

    protected virtual void Awake()
    {
        _instance = this;
    }

    protected virtual void Update()
    {
        _jumpTimeLeft -= Time.deltaTime;
        _attackTimeLeft -= Time.deltaTime;
        _jumpEffect.enabled = _jumpTimeLeft > 0;
        _attackEffect.enabled = _attackTimeLeft > 0;
    }
}
