/*
 * Rewrites a text label every frame with the translated refresh rate of the current screen
 * resolution.
 */
using TMPro;
using UnityEngine;

public class RefreshRateLabel : MonoBehaviour
{
    private TMP_Text _text;

    protected virtual void Awake()
    {
        _text = GetComponent<TMP_Text>();
    }

    protected virtual void Update()
    {
        _text.text = GlobalAutoLoad.Translate("screen_refresh_rate", Screen.currentResolution.refreshRateRatio);
    }
}
