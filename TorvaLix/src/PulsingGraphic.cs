/*
 * Cycles a UI Graphic's colour between two colours along a cosine wave. The wave is timed from
 * when Awake ran, so each cycle starts on the first colour.
 */
using TorvaLix;



using UnityEngine;

using UnityEngine.UI;
public class PulsingGraphic : MonoBehaviour
{
    [SerializeField]
    private Color _color1 = Color.white;
    [SerializeField]
    private Color _color2 = new Color(1, 1, 1, .5f);
    [SerializeField]
    private float _period = 1;
    [SerializeField]
    private bool _useUnscaledTime = true;

    private Graphic _graphic;

    private float _startTime = 0;

    protected virtual void Awake()
    {
        _graphic = this.GetRequiredComponent<Graphic>();
        _startTime = _useUnscaledTime ? Time.unscaledTime : Time.time;
    }

    protected virtual void Update()
    {
        float time = _useUnscaledTime ? Time.unscaledTime : Time.time;
        // Negated cosine mapped to 0..1: t is 0 at the start, 1 at half a period and 0 again after
        // a full period. With period 2, one elapsed second gives t = 1.
        float t = -Mathf.Cos((time - _startTime) * 2 * Mathf.PI / _period) * .5f + .5f;
        _graphic.color = Color.Lerp(_color1, _color2, t);
    }
}
