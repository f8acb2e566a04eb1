using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One row of the custom level browser. A press only reports PointerDown: the browser then scrolls
/// to the row, which clicks itself once it is selected (ScrollPressing). Submit clicks at once.
/// </summary>
public class CustomLevelButton : Button
{
    [SerializeField]
    private TMP_Text _text;

    /// <summary>
    /// A folder's open or closed arrow; other rows have none.
    /// </summary>
    [SerializeField]
    private TMP_Text _arrow;

    /// <summary>
    /// A level's coins and whether it is new.
    /// </summary>
    [SerializeField]
    private TMP_Text _details;

    [SerializeField]
    private Graphic _highlight;

    private bool _selected;

    private bool _scrollPressing;

    public event Action PointerDown;

    public RectTransform RectTransform => (RectTransform)transform;

    public CanvasGroup CanvasGroup => GetComponent<CanvasGroup>();

    public void ShowSingle(string richText)
    {
        _text.text = richText;
        _arrow.enabled = false;
        _details.text = "";
    }

    public void ShowArrow(bool open)
    {
        _arrow.enabled = true;
        _arrow.text = open ? "v" : ">";
    }

    public void ShowForLevel(CustomLevelBrowser.LevelData data)
    {
        if (data.Error != null)
        {
            ShowSingle("<sprite name=\"fonticons_6\"> " + data.Filename);
            return;
        }

        ShowSingle("<sprite name=\"fonticons_0\"> " + SwitchProfanityFilter.Filter(data.LevelMetadata.LevelName));
        string coins = $"<sprite name=\"coin_0\"> {data.CoinScore}/{data.Stats.CoinCount}";
        _details.text = data.LevelStatus == SaveData.LevelStatus.Played ? coins : GlobalAutoLoad.Translate("customlevel_new") + " " + coins;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void SetActive(bool selected)
    {
        _selected = selected;
        _highlight.enabled = selected;
    }

    public void TriggerClick()
    {
        onClick.Invoke();
    }

    public void ScrollPressing()
    {
        _scrollPressing = true;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        PointerDown?.Invoke();
    }

    /// <summary>
    /// A press acts through ScrollPressing instead.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
    }

    protected virtual void Update()
    {
        if (_scrollPressing && _selected)
        {
            _scrollPressing = false;
            TriggerClick();
        }
    }
}
