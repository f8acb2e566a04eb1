/*
 * Refreshes one shop character button every frame from its Kvp entry, which must be assigned
 * before the first Update. It plays the character's animation, sizes the sprite to its current
 * frame and applies the configured offset. It then picks one display state in priority order:
 * selected, already purchased, blocked in the demo, too expensive, or affordable.
 */
using System.Collections.Generic;
using TorvaLix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopCharacterButton : MonoBehaviour
{
	private const string kPriceFormat = "<voffset=4m><sprite name=\"coin_0\"></voffset> {0}";

	public KeyValuePair<string, ShopData.Character> Kvp;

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
        // Kvp.Value.Key serves both as the animator state name and as the value compared with the
        // saved character selection.
        _animator.Play(Kvp.Value.Key);
        _spriteTransform.sizeDelta = _image.sprite.rect.size;
        _spriteTransform.anchoredPosition = Kvp.Value.Offset;
        if (SaveData.Current.SelectedCharacter == Kvp.Value.Key)
        {
            _text.text = GlobalAutoLoad.Translate("menu_selected");
            // The label pulses between white and yellow twice per second, with t going from 0 to 1
            // and back.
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
