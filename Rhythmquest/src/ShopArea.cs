/*
 * Shows the player's spendable coin count on the shop entry, tweening changes and highlighting the
 * entry once 250 or more coins are available. The count comes from save data unless
 * SetCountOverride supplies a fixed number. Purchases trigger OnCoinCountChange, which tweens the
 * shown number toward the new total. _currentCount holds the target value and _displayCount the
 * number currently on screen.
 */
using System.Text;
using TorvaLix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopArea : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _coinText;

    [SerializeField]
    private Image _newHighlight;

    [SerializeField]
    private CoinIcon _coinIcon;

    [SerializeField]
    private AccessibleButton _shopButton;

    private int? _countOverride;

    private int _currentCount;

    private int _displayCount;

    public void SetCountOverride(int? count)
    {
        _countOverride = count;
        // Clearing the override tweens back to the save-data count instead of jumping to it.
        if (!count.HasValue)
        {
            OnCoinCountChange();
            return;
        }

        _currentCount = count.Value;
        _displayCount = _currentCount;
        UpdateText(count.Value);
    }

    protected virtual void Start()
    {
        SaveData.OnPurchase += OnCoinCountChange;
        if (!_countOverride.HasValue)
        {
            _currentCount = SaveData.Current.RemainingCoinCount();
            UpdateText(_currentCount);
        }
    }

    protected virtual void OnDestroy()
    {
        SaveData.OnPurchase -= OnCoinCountChange;
    }

    protected virtual void Update()
    {
        // t runs from 0 to 1 and back twice per second: at 0 s the cosine is 1, so t is 0, and at
        // 0.25 s t is 1.
        float t = -Mathf.Cos(Time.unscaledTime * 2f * Mathf.PI / 0.5f) * 0.5f + 0.5f;
        Color pulseColor = Color.Lerp(new Color(0.8f, 0.8f, 0f), new Color(1f, 1f, 0f), t);
        Color color = Color.white;
        if (_currentCount >= 250)
        {
            color = pulseColor;
            _newHighlight.enabled = true;
        }
        else
        {
            _newHighlight.enabled = false;
        }

        _coinText.text = TorvaLix.Utils.ApplyRichTextColor(_displayCount.ToString(), color);
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(GlobalAutoLoad.Translate("menu_shop"));
        stringBuilder.Append(", ");
        stringBuilder.Append(GlobalAutoLoad.Translate("uap_coins", _currentCount));
        _shopButton.SetCustomText(stringBuilder.ToString());
    }

    private void OnCoinCountChange()
    {
        // Example: with 100 shown and 80 left after a purchase, the difference is -20, so the
        // number tweens from 100 to 80 over one second. The sound plays only on gains above 5.
        int difference = (_countOverride.HasValue ? _countOverride.Value : SaveData.Current.RemainingCoinCount()) - _currentCount;
        if (difference != 0)
        {
            LeanTween.value(gameObject, UpdateCoinCount, _currentCount, _currentCount + difference, 1f).setEaseOutSine();
            if (difference > 5)
            {
                AudioManager.PlayUi("Sfx/coincount_bronze", 1f);
            }

            _currentCount += difference;
        }
    }

    private void UpdateCoinCount(float count)
    {
        UpdateText(Mathf.RoundToInt(count));
    }

    private void UpdateText(int count)
    {
        if (_displayCount != count)
        {
            _coinIcon.Animate(0.1f);
            _displayCount = count;
        }
    }
}
