using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's banner in the browser's side panel, hidden when the level has none.
/// </summary>
public class CustomBannerDisplay : MonoBehaviour
{
    [SerializeField]
    private RawImage _image;

    public void ShowFor(Texture2D banner)
    {
        _image.texture = banner;
        _image.enabled = banner != null;
    }
}
