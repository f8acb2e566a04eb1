/*
 * Keeps a stack of modal menu overlays over a UI canvas, reached through static calls on the last
 * instance to run Awake. Start indexes every MenuOverlay under the canvas group by Key, inactive
 * ones included, so pushing works only after Start has run. Pushing deactivates the previous top,
 * blocks the base canvas and shows the new overlay. Popping hides the top and reactivates the next
 * one, or, once the stack is empty, unblocks the canvas and reselects in the current menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OverlayController : MonoBehaviour
{
    private static OverlayController _instance;

    private Stack<MenuOverlay> _overlays = new Stack<MenuOverlay>(5);

    [SerializeField]
    private CanvasGroup _uiCanvasGroup;

    private Dictionary<string, MenuOverlay> _allOverlays;

    public static bool HasOverlay => _instance != null && _instance._overlays.Count > 0;

    public static MenuOverlay CurrentOverlay => HasOverlay ? _instance._overlays.Peek() : null;

    protected virtual void Awake()
    {
        _instance = this;
    }

    protected virtual void Start()
    {
        MenuOverlay[] overlays = _uiCanvasGroup.GetComponentsInChildren<MenuOverlay>(includeInactive: true);
        _allOverlays = new Dictionary<string, MenuOverlay>(overlays.Length);
        foreach (MenuOverlay menuOverlay in overlays)
        {
            // Two overlays with the same Key make Add throw, which stops the rest of Start.
            _allOverlays.Add(menuOverlay.Key, menuOverlay);
        }
    }

    public static void PushOverlay(string key)
    {
        _instance._allOverlays.TryGetValue(key, out var value);
        // An unknown key leaves value null, so the error is logged and the stack is left
        // untouched.
        if (value == null)
        {
            Debug.LogErrorFormat("Overlay with key {0} does not exist!", key);
            return;
        }

        if (_instance._overlays.Count > 0)
        {
            _instance._overlays.Peek().Unactivate();
        }

        _instance._overlays.Push(value);
        _instance._uiCanvasGroup.interactable = false;
        value.Show();
    }

    public static void PopOverlay()
    {
        if (_instance._overlays.Count <= 0)
        {
            Debug.LogError("No overlay to pop");
            return;
        }

        _instance._overlays.Pop().Hide();
        if (_instance._overlays.Count <= 0)
        {
            _instance._uiCanvasGroup.interactable = true;
            MenuController.Current.ActivateSelect();
            return;
        }

        if (_instance._overlays.Count > 0)
        {
            _instance._overlays.Peek().Activate();
        }
    }
}
