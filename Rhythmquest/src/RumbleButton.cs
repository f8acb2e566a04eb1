/*
 * Calls RumbleManager.UiRumble whenever the MenuButton on the same object is clicked, subscribing
 * in Start and unsubscribing in OnDestroy.
 */
using TorvaLix;
using UnityEngine;

public class RumbleButton : MonoBehaviour
{
    private MenuButton _button;

    protected virtual void Awake()
    {
        _button = this.GetRequiredComponent<MenuButton>();
    }

    protected virtual void Start()
    {
        _button.onClick.AddListener(Rumble);
    }

    protected virtual void OnDestroy()
    {
        _button.onClick.RemoveListener(Rumble);
    }

    private void Rumble()
    {
        RumbleManager.UiRumble();
    }
}
