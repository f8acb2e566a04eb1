using UnityEngine;

public static class VectorExtensions
{
    public static Vector2 xy(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    /// <summary>
    /// Degrees counter-clockwise from +X, in [0, 360): (0, 1) gives 90 and (0, -1) gives 270.
    /// </summary>
    public static float Angle(this Vector2 vector)
    {
        float angle = Mathf.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
        return angle < 0 ? angle + 360f : angle;
    }
}
