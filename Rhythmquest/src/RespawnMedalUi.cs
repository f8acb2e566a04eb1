/*
 * Shows a level result as one text line plus an optional medal icon, centered together as a single
 * group. Set picks the medal from the coin counts and writes either a perfect-clear message or a
 * death count. PositionMedal then lays out the text and icon side by side, and GetUapString reads
 * the same text and medal back for accessibility output.
 */
using System.Text;
using TorvaLix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RespawnMedalUi : MonoBehaviour
{
    [SerializeField]
    private MedalIcon _medalIcon;

    [SerializeField]
    private TextMeshProUGUI _respawnsText;

    public void Set(int respawns, int coins, int coinMax, bool pulse, bool shortForm)
    {
        MedalIcon.MedalType medalType = SaveData.MedalType(coins, coinMax);
        if (_medalIcon != null)
        {
            _medalIcon.Switch(medalType);
        }

        if (medalType == MedalIcon.MedalType.Perfect)
        {
            _respawnsText.text = GlobalAutoLoad.Translate(shortForm ? "perfect_cleared_short" : "perfect_cleared");
            _respawnsText.color = new Color(1f, 1f, 0f);
            _respawnsText.GetComponent<PulsingGraphic>().enabled = pulse;
        }
        else
        {
            // A respawn count of -1 is shown as "?".
            _respawnsText.text = GlobalAutoLoad.Translate("death_count", (respawns == -1) ? "?" : respawns.ToString());
            _respawnsText.color = Color.white;
            _respawnsText.GetComponent<PulsingGraphic>().enabled = false;
        }

        PositionMedal();
    }

    public string GetUapString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(_respawnsText.text);
        if (_medalIcon != null)
        {
            stringBuilder.Append(", ");
            stringBuilder.Append(_medalIcon.GetUapString());
        }

        return stringBuilder.ToString();
    }

    private void PositionMedal()
    {
        // The font switcher and the forced mesh update run first so that renderedWidth reflects
        // the text just set, not the previous frame's text.
        _respawnsText.GetComponent<FontSwitcher>()?.LateUpdate();
        _respawnsText.ForceMeshUpdate(ignoreActiveState: true);
        float renderedWidth = _respawnsText.renderedWidth;
        float medalWidth = 0f;
        if (_medalIcon != null)
        {
            // A None medal is hidden and takes no width, so the text alone ends up centered at 0.
            if (_medalIcon.Type == MedalIcon.MedalType.None)
            {
                _medalIcon.gameObject.SetActive(false);
            }
            else
            {
                _medalIcon.gameObject.SetActive(true);
                medalWidth = _medalIcon.GetRequiredComponent<RectTransform>().sizeDelta.x;
            }
        }

        float totalWidth = renderedWidth + medalWidth;
        // Example: text 100 wide and a medal 20 wide give a total of 120, so the text's parent
        // moves to -10 and the medal to 50, centering the pair around 0.
        float textX = 0.5f * (renderedWidth - totalWidth);
        float medalX = 0.5f * (totalWidth - medalWidth);
        Vector2 anchoredPosition = _respawnsText.transform.parent.GetRequiredComponent<RectTransform>().anchoredPosition;
        anchoredPosition.x = textX;
        _respawnsText.transform.parent.GetRequiredComponent<RectTransform>().anchoredPosition = anchoredPosition;
        if (_medalIcon != null)
        {
            Vector2 medalPosition = _medalIcon.GetRequiredComponent<RectTransform>().anchoredPosition;
            medalPosition.x = medalX;
            _medalIcon.GetRequiredComponent<RectTransform>().anchoredPosition = medalPosition;
        }
    }
}
