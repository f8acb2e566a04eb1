using UnityEngine;

/// <summary>
/// The coin beside a count: it pops up in size and shrinks back over the duration of an animation.
/// </summary>
public class CoinIcon : MonoBehaviour
{
    private const float kPopScale = 1.25f;

    private float _duration;

    public void Animate(float duration)
    {
        _duration = duration;
        transform.localScale = Vector3.one * kPopScale;
    }

    protected virtual void Update()
    {
        if (_duration <= 0f)
        {
            return;
        }

        float scale = Mathf.MoveTowards(transform.localScale.x, 1f, (kPopScale - 1f) * Time.unscaledDeltaTime / _duration);
        transform.localScale = Vector3.one * scale;
    }
}
