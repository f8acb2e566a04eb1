/*
 * Refreshes one shop follower button every frame from its Kvp entry, using the same state order as
 * the character buttons: selected, purchased, demo-locked, unaffordable, affordable. An entry with
 * an empty Key hides its sprite instead of playing an animation.
 */
using System.Collections.Generic;
using TorvaLix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopFollowerButton : MonoBehaviour
{
	private const string kPriceFormat = "<voffset=4m><sprite name=\"coin_0\"></voffset> {0}";

	public KeyValuePair<string, ShopData.Follower> Kvp;

	[SerializeField]
    private TextMeshProUGUI _text;

    [SerializeField]
    private Image _newHighlight;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Image _lockedIcon;

    private MenuButton _button;

    private RectTransform _spriteTransform;

    private Image _image;

    protected virtual void Awake()
    {
        _button = this.GetRequiredComponent<MenuButton>();
        _spriteTransform = _animator.transform.GetRequiredComponent<RectTransform>();
        _image = _animator.transform.GetRequiredComponent<Image>();
    }

    protected virtual void Update()
    {
        // With an empty Key the image is hidden and no state is played, but the sizing below still
        // reads _image.sprite.
        if (string.IsNullOrEmpty(Kvp.Value.Key))
        {
            _image.enabled = false;
        }
        else
        {
            _image.enabled = true;
            _animator.Play(Kvp.Value.Key);
        }

        _spriteTransform.sizeDelta = _image.sprite.rect.size;
        _spriteTransform.anchoredPosition = Kvp.Value.Offset;
        // The ghost bobs with the menu beat: the offset is 0 on whole beats, -4 at beat 0.5 and +4
        // at beat 1.5, so one full cycle takes two beats.
        if (Kvp.Value.Key == "ghost")
        {
            _spriteTransform.anchoredPosition += Vector2.up * Mathf.Sin(MenuSceneController.CurrentBeat() * Mathf.PI) * -4f;
        }

        // An empty Key matches an empty SelectedFollower, so the blank entry shows as selected
        // when SelectedFollower is also empty.
        if (SaveData.Current.SelectedFollower == Kvp.Value.Key)
        {
            _text.text = GlobalAutoLoad.Translate("menu_selected");
            float t = -Mathf.Cos(Time.unscaledTime * 2f * Mathf.PI / 0.5f) * 0.5f + 0.5f;
            _text.color = Color.Lerp(Color.white, new Color(1f, 1f, 0f), t);
            _text.enabled = true;
            _button.Locked = false;
            _button.LockAction = "";
            _newHighlight.enabled = true;
            _lockedIcon.enabled = false;
        }
        else if (SaveData.Current.ShopPurchases[Kvp.Key])
        {
            _text.text = "";
            _text.color = Color.white;
            _text.enabled = true;
            _button.Locked = false;
            _button.LockAction = "";
            _newHighlight.enabled = false;
            _lockedIcon.enabled = false;
        }
        else if (GlobalAutoLoad.IsDemo && !Kvp.Value.DemoAllowed)
        {
            _text.enabled = false;
            _button.Locked = true;
            _button.LockAction = "overlay_demopromo";
            _newHighlight.enabled = false;
            _lockedIcon.enabled = true;
        }
        else if (Kvp.Value.Price > SaveData.Current.RemainingCoinCount())
        {
            _text.text = string.Format(kPriceFormat, Kvp.Value.Price);
            _text.color = Color.white;
            _text.enabled = true;
            _button.Locked = true;
            _button.LockAction = "";
            _newHighlight.enabled = false;
            _lockedIcon.enabled = false;
        }
        else
        {
            _text.text = string.Format(kPriceFormat, Kvp.Value.Price);
            _text.color = Color.white;
            _text.enabled = true;
            _button.Locked = false;
            _button.LockAction = "";
            _newHighlight.enabled = false;
            _lockedIcon.enabled = false;
        }
    }
}
