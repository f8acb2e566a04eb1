/*
 * Menu button whose left and right navigation act as presses of the linked previous and next
 * buttons, while up and down navigation moves the selection as usual.
 */
using System;
using TorvaLix;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectorButton : MenuButton
{
    [SerializeField]
    private MenuButton _prevButton;

    [SerializeField]
    private MenuButton _nextButton;

    public Action OnPrevPressed;

    public Action OnNextPressed;

    public override void OnMove(AxisEventData eventData)
    {
        // During a scene or menu transition all navigation is ignored, vertical navigation
        // included.
        if (SceneTransitioner.IsTransitioning || MenuSceneController.Transitioning)
        {
            return;
        }

        if (eventData.moveDir == MoveDirection.Left)
        {
            OnPrevPressed?.Invoke();
            _prevButton.OnSubmit(null);
        }
        else if (eventData.moveDir == MoveDirection.Right)
        {
            OnNextPressed?.Invoke();
            _nextButton.OnSubmit(null);
        }
        else
        {
            base.OnMove(eventData);
        }
    }
}
