using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// One menu of the menu scene, found by its key. One menu is current at a time: its canvas group,
/// when it has one, is shown and interactable, and the other menus' are hidden.
/// </summary>
public class MenuController : MonoBehaviour
{
    private static readonly Dictionary<string, MenuController> _menus = new Dictionary<string, MenuController>();

    [SerializeField]
    private string _key;

    /// <summary>
    /// What the menu selects when it is activated.
    /// </summary>
    [SerializeField]
    private Selectable _firstSelected;

    /// <summary>
    /// The menu's back button, which the cancel action presses; without one, cancel goes back.
    /// </summary>
    [SerializeField]
    private Selectable _cancelSelectable;

    private CanvasGroup _canvas;

    public static string CurrentKey { get; private set; } = "";

    public static MenuController Current { get; private set; }

    public static MenuController ByKey(string key) => _menus.TryGetValue(key, out MenuController menu) ? menu : null;

    public virtual void Activate(float transitionDuration = 0)
    {
        if (Current != null && Current != this)
        {
            Current.Show(false);
        }

        Current = this;
        CurrentKey = _key;
        Show(true);
        MenuSceneController.StartTransition(transitionDuration);
        ActivateSelect();
    }

    public void ActivateSelect()
    {
        if (_firstSelected != null)
        {
            _firstSelected.Select();
        }
    }

    public virtual void OnUiCancel(InputAction.CallbackContext context, Selectable cancelSelectable)
    {
        if (cancelSelectable is Button button)
        {
            button.OnSubmit(null);
        }
        else
        {
            MenuButton.ClickHandler("back");
        }
    }

    private void Show(bool shown)
    {
        if (_canvas != null)
        {
            _canvas.alpha = shown ? 1 : 0;
            _canvas.interactable = shown;
            _canvas.blocksRaycasts = shown;
        }
    }

    private void OnCancel(InputAction.CallbackContext context)
    {
        if (Current == this && !MenuSceneController.Transitioning && !InputSchemeManager.InputDisabled)
        {
            OnUiCancel(context, _cancelSelectable);
        }
    }

    protected virtual void Awake()
    {
        _menus[_key] = this;
        _canvas = GetComponent<CanvasGroup>();
        Show(false);
    }

    protected virtual IEnumerator Start()
    {
        InputSchemeManager.InputActions.UI.Cancel.performed += OnCancel;
        yield break;
    }

    protected virtual void OnDestroy()
    {
        InputSchemeManager.InputActions.UI.Cancel.performed -= OnCancel;
        if (ByKey(_key) == this)
        {
            _menus.Remove(_key);
        }
    }

    protected virtual void Update()
    {
    }
}
