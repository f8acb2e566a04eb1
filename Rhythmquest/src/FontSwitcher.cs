using TMPro;
using TorvaLix;
using UnityEngine;

/// <summary>
/// Shows its text in the pixel font on a pixel-perfect canvas and in the smooth font elsewhere.
/// </summary>
public class FontSwitcher : MonoBehaviour
{
    [SerializeField]
    private TMP_FontAsset _pixelFont;

    [SerializeField]
    private TMP_FontAsset _smoothFont;

    private TMP_Text _text;

    private PixelPerfectCanvasScaler _scaler;

    private PixelPerfectCamera _camera;

    /// <summary>
    /// The pixel font needs a pixel-perfect canvas and a whole number of screen pixels per art
    /// pixel; preferSmooth is the player's own choice of the smooth font.
    /// </summary>
    public static bool ForceSmoothFont(PixelPerfectCanvasScaler scaler, PixelPerfectCamera camera, bool preferSmooth)
    {
        return preferSmooth || scaler == null || camera == null || camera.ratioUsed != Mathf.Round(camera.ratioUsed);
    }

    protected virtual void Awake()
    {
        _text = this.GetRequiredComponent<TMP_Text>();
        _scaler = GetComponentInParent<PixelPerfectCanvasScaler>();
        _camera = Camera.main.GetComponent<PixelPerfectCamera>();
    }

    public void LateUpdate()
    {
        _text.font = ForceSmoothFont(_scaler, _camera, false) ? _smoothFont : _pixelFont;
    }
}
