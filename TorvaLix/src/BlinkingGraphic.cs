/*
 * Makes a UI Graphic blink by enabling it for the first half of each interval and disabling it for
 * the second. Awake fetches the Graphic once, and Update recomputes visibility every frame from
 * scaled or unscaled time.
 */
using TorvaLix;



using UnityEngine;

using UnityEngine.UI;
public class BlinkingGraphic : MonoBehaviour
{
    [SerializeField]
    private float _blinkInterval = 1.0f;
    [SerializeField]
    private bool _useUnscaledTime = true;

    private Graphic _graphic;

    protected void ConstructBlinkingGraphic()
    {
        _graphic = this.GetRequiredComponent<Graphic>();
    }

    protected virtual void Awake()
    {
        ConstructBlinkingGraphic();
    }

    protected virtual void Update()
    {
        float time = _useUnscaledTime ? Time.unscaledTime : Time.time;
        // With an interval of 1, time 3.2 leaves 0.2, which is below 0.5, so the Graphic shows;
        // time 3.7 leaves 0.7, so it hides.
        bool shouldBeEnabled = time % _blinkInterval < (_blinkInterval / 2f);
        _graphic.enabled = shouldBeEnabled;
    }
}
