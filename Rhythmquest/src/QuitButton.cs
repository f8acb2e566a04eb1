/*
 * Makes a quit button clickable only while the menu with key "main" is current, and fades it in
 * and out with that menu.
 */
using TorvaLix;
using UnityEngine;
using UnityEngine.UI;

public class QuitButton : MonoBehaviour
{
    private CanvasGroup _canvas;

    protected virtual void Awake()
    {
        _canvas = this.GetRequiredComponent<CanvasGroup>();
    }

    protected virtual void Start()
    {
        this.GetRequiredComponent<Button>().onClick.AddListener(OnClick);
        // Starting outside the main menu hides the button at once, so it fades in later instead of
        // appearing fully drawn.
        if (MenuController.CurrentKey != "main")
        {
            _canvas.alpha = 0f;
        }
    }

    protected virtual void OnDestroy()
    {
        this.GetRequiredComponent<Button>().onClick.RemoveListener(OnClick);
    }

    protected virtual void Update()
    {
        _canvas.interactable = MenuController.CurrentKey == "main";
        if (MenuController.CurrentKey == "main")
        {
            if (MenuSceneController.TransitionTimeLeft <= 0.25f)
            {
                // At 4 alpha per second a full fade takes 0.25 s, and the fade-in waits until at
                // most 0.25 s of menu transition remains.
                _canvas.alpha = Mathf.Clamp01(_canvas.alpha + 4f * Time.unscaledDeltaTime);
            }
        }
        else
        {
            _canvas.alpha = Mathf.Clamp01(_canvas.alpha - 4f * Time.unscaledDeltaTime);
        }
    }

    private void OnClick()
    {
        MenuSceneController.Quit();
    }
}
