using UnityEngine;

/// <summary>
/// Marks a canvas drawn at the pixel-perfect camera's scale, where the pixel font can be shown.
/// </summary>
public class PixelPerfectCanvasScaler : MonoBehaviour
{
}
