using TorvaLix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pop-up over the menus, opened by OverlayController under its key. While it is open the
/// canvas below is not interactable, so the overlay's own canvas group is set to ignore its parent
/// groups.
/// </summary>
public class MenuOverlay : MonoBehaviour
{
    [SerializeField]
    private string _key;

    /// <summary>
    /// What the overlay selects when it opens or is on top again.
    /// </summary>
    [SerializeField]
    private Selectable _firstSelected;

    private CanvasGroup _canvas;

    public string Key => _key;

    public void Show()
    {
        gameObject.SetActive(true);
        Activate();
    }

    public void Hide()
    {
        Unactivate();
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        _canvas.interactable = true;
        if (_firstSelected != null)
        {
            _firstSelected.Select();
        }
    }

    public void Unactivate()
    {
        _canvas.interactable = false;
    }

    protected virtual void Awake()
    {
        _canvas = this.GetRequiredComponent<CanvasGroup>();
    }
}
