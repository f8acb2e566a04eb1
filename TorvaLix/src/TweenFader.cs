/*
 * Pulses the object's alpha forever with LeanTween. It first snaps alpha to the maximum, then
 * ping-pongs it down to the minimum and back over _fadeDuration with the chosen easing.
 */
using UnityEngine;
public class TweenFader : MonoBehaviour
{
    [SerializeField]
    private float _minAlpha;
    [SerializeField]
    private float _maxAlpha = 1;
    [SerializeField]
    private float _fadeDuration = 1;
    [SerializeField]
    private LeanTweenType _tweenType = LeanTweenType.easeInOutSine;
    protected virtual void Start()
    {
        RectTransform rect = this.GetComponent<RectTransform>();
        // A RectTransform uses LeanTween's UI alpha overload; any other object uses the GameObject
        // overload.
        if (rect != null)
        {
            // The zero-duration tween sets the starting alpha, and the looping tween begins only
            // after it completes.
            LeanTween
                .alpha(rect, _maxAlpha, 0)
                .setOnComplete(() =>
                {
                    LeanTween.alpha(rect, _minAlpha, _fadeDuration).setEase(_tweenType).setLoopPingPong();
                });
        }
        else
        {
            LeanTween
                .alpha(this.gameObject, _maxAlpha, 0)
                .setOnComplete(() =>
                {
                    LeanTween.alpha(this.gameObject, _minAlpha, _fadeDuration).setEase(_tweenType).setLoopPingPong();
                });
        }
    }
}
