/*
 * Button for one context menu entry that holds its Data. It greys out disabled entries and
 * swallows their clicks and submits, so their callbacks never run. It also ignores input during
 * scene or menu transitions. Each frame it draws its own highlight from hover, selection or screen
 * reader focus.
 */
using System;
using TorvaLix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EditorContextMenuItem : Button
{
    public struct Data
    {
        public string Text;
        public Action Callback;
        public bool Disabled;
    }

    public TMPro.TMP_Text Text;

    /// <summary>
    /// Not serialized by Unity; it is set only through Init.
    /// </summary>
    [NonSerialized] public Data CurrentData;

    private RawImage _highlight;

    public void Init(Data data)
    {
        CurrentData = data;
        // Disabled entries are drawn gray, and the click overrides also block them.
        Text.color = data.Disabled ? Color.gray : Color.white;
        Text.text = data.Text;
    }
    
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so accessibility focus only counts while the accessibility
    /// manager is active.
    /// </summary>
    public bool Highlighted =>
        IsHighlighted() ||
        EventSystem.current.currentSelectedGameObject == gameObject ||
        UAP_AccessibilityManager.IsActive() && UAP_AccessibilityManager.GetCurrentFocusObject() == gameObject;

    #region Input Callbacks

    public override void OnPointerClick(PointerEventData eventData)
    {
        // The base handler is skipped, so onClick is not raised.
        if (!IsInteractable() || SceneTransitioner.IsTransitioning || MenuSceneController.Transitioning)
        {
            return;
        }

        if (CurrentData.Disabled)
        {
            return;
        }
        
        base.OnPointerClick(eventData);
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        if (!IsInteractable() || SceneTransitioner.IsTransitioning || MenuSceneController.Transitioning)
        {
            return;
        }

        if (CurrentData.Disabled)
        {
            return;
        }
        
        base.OnSubmit(eventData);
    }
    
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // Hover only affects the item under the Mouse control scheme.
        if (InputSchemeManager.ControlScheme != "Mouse")
        {
            return;
        }
        
        base.OnPointerEnter(eventData);

        if (!IsInteractable())
        {
            return;
        }

        // Clears the EventSystem selection so that only the hovered item shows as highlighted, not
        // also a previously selected one.
        EventSystem.current.SetSelectedGameObject(null);
    }
    

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (!IsInteractable())
        {
            return;
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (!IsInteractable() || SceneTransitioner.IsTransitioning || MenuSceneController.Transitioning)
        {
            return;
        }
    }

    public override void OnMove(AxisEventData eventData)
    {
        if (SceneTransitioner.IsTransitioning || MenuSceneController.Transitioning)
        {
            return;
        }
        
        base.OnMove(eventData);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        
        // In screen reader mode, the accessibility focus follows the selected item.
        if (GameSettings.GetInt(GameSettings.Id.ScreenreaderMode) == 1)
        {
            UAP_AccessibilityManager.SelectElement(gameObject, true);
        }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();
        // The RawImage on this object acts as the highlight overlay.
        _highlight = GetComponent<RawImage>();
    }

    protected virtual void LateUpdate()
    {
        // Skips the update when the game is not playing, such as in edit mode.
        if (!Application.IsPlaying(gameObject))
        {
            return;
        }
        
        // Shows a 20% white overlay when highlighted and a fully transparent one otherwise.
        _highlight.color = Highlighted ? new Color(1, 1, 1, 0.2f) : new Color(1, 1, 1, 0f);
    }
}
