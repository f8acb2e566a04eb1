/*
 * Supplies the description text key for the pixel-font setting, choosing one of two keys by
 * whether FontSwitcher.ForceSmoothFont returns true for the parent canvas scaler and the main
 * camera.
 */
using TorvaLix;
using UnityEngine;

public class PixelFontDescription : BaseSelectableDescription
{
    private PixelPerfectCanvasScaler _scaler;

    private PixelPerfectCamera _camera;

    public override string DescriptionKey
    {
        get
        {
            if (!FontSwitcher.ForceSmoothFont(_scaler, _camera, false)) return "settings_pixelfont_description_enabled";
            return "settings_pixelfont_description_enabled_unavailable";
        }
    }

    public override string[] DescriptionValues => null;

    protected virtual void Awake()
    {
        _scaler = GetComponentInParent<PixelPerfectCanvasScaler>();
        _camera = Camera.main.GetComponent<PixelPerfectCamera>();
    }
}
