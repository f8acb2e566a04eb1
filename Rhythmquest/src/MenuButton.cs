using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A menu's button: a press runs its onClick listeners, then its action. A locked button runs its
/// lock action instead.
/// </summary>
public class MenuButton : Button
{
    [SerializeField]
    private string _action;

    public bool Locked { get; set; }

    public string LockAction { get; set; } = "";

    /// <summary>
    /// "switch_X" goes to the menu whose key is X, "overlay_X" opens the overlay whose key is X,
    /// "buy_X" buys the shop entry X and "back" closes the top overlay, or without one goes to the
    /// menu before; an empty action does nothing.
    /// </summary>
    public static void ClickHandler(string action)
    {
        if (action.StartsWith("switch_"))
        {
            MenuSceneController.SwitchMenu(action.Substring("switch_".Length));
        }
        else if (action.StartsWith("overlay_"))
        {
            OverlayController.PushOverlay(action.Substring("overlay_".Length));
        }
        else if (action.StartsWith("buy_"))
        {
            SaveData.Current.Buy(action.Substring("buy_".Length));
        }
        else if (action == "back" && OverlayController.HasOverlay)
        {
            OverlayController.PopOverlay();
        }
        else if (action == "back")
        {
            MenuSceneController.Back();
        }
    }

    public override void OnPointerClick(PointerEventData eventData) => Press(() => base.OnPointerClick(eventData));

    public override void OnSubmit(BaseEventData eventData) => Press(() => base.OnSubmit(eventData));

    private void Press(Action basePress)
    {
        if (!IsActive() || !IsInteractable())
        {
            return;
        }

        if (Locked)
        {
            ClickHandler(LockAction);
            return;
        }

        basePress();
        ClickHandler(_action);
    }
}
