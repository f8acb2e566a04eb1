/*
 * Shakes a transform by giving it a random local offset within a circle of radius amount each
 * frame until a deadline, then zeroes its position and removes itself. Shake adds and configures
 * the component.
 */
using System;





using UnityEngine;

public class TransformShaker : MonoBehaviour
{
    private float _amount = 0;

    private float _endTime;

    public static TransformShaker Shake(float amount, float duration, Transform transform)
    {
        var shaker = transform.gameObject.AddComponent<TransformShaker>();
        shaker.ConstructTransformShaker(amount, duration);
        return shaker;
    }

    protected void ConstructTransformShaker(float amount, float duration)
    {
        _amount = amount;
        _endTime = Time.time + duration;
    }

    protected virtual void Update()
    {
        if (Time.time > _endTime)
        {
            // Restores the local position to zero, not to any position held before shaking.
            this.transform.localPosition = Vector3.zero;
            GameObject.Destroy(this);
            return;
        }
        // While paused (timeScale 0), the last offset stays in place, and Time.time stops too, so
        // the deadline is also held.
        if (Time.timeScale == 0)
        {
            return;
        }
        Vector2 offset = UnityEngine.Random.insideUnitCircle * _amount;
        this.transform.localPosition = new Vector3(offset.x, offset.y, 0);
    }
}
