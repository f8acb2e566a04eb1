/*
 * Right-click style menu built from a fixed pool of item slots and dividers. Show fills the first
 * slots from the given data, hides the remaining slots, and widens the menu to fit the longest
 * label. It then positions the menu at a screen point, flipping the pivot so it stays inside the
 * canvas. Clicking an item runs its callback and hides the menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EditorContextMenu : MonoBehaviour
{
    public static bool Showing => _instance.gameObject.activeSelf;

    private static EditorContextMenu _instance;

    private RectTransform _transform;
    /// <summary>
    /// Divider i-1 sits above item i, so there must be at least one fewer divider than there are
    /// items.
    /// </summary>
    [SerializeField] private EditorContextMenuItem[] _items;
    [SerializeField] private GameObject[] _dividers;
    [SerializeField] private RectTransform _uiCanvas;
    
    public static void Show(Vector2 screenPos, List<EditorContextMenuItem.Data> datas)
    {
        _instance.DoShow(screenPos, datas);
    }

    private void DoShow(Vector2 screenPos, List<EditorContextMenuItem.Data> datas)
    {
        // Width is the larger of 50 and each label width plus 40; for example, a 120-wide label
        // gives 160.
        float minWidth = 50;
        
        for (var i = 0; i < _items.Length; i++)
        {
            // Unused slots are hidden along with the divider above them. Data beyond the slot
            // count is ignored.
            if (i >= datas.Count)
            {
                _items[i].gameObject.SetActive(false);
                if (i - 1 >= 0)
                {
                    _dividers[i - 1].gameObject.SetActive(false);
                }
                continue;
            }
            
            _items[i].Init(datas[i]);
            _items[i].gameObject.SetActive(true);

            if (i - 1 >= 0)
            {
                _dividers[i - 1].gameObject.SetActive(true);
            }
            
            minWidth = Mathf.Max(minWidth, _items[i].Text.preferredWidth + 40);
        }
        
        _transform.sizeDelta = new Vector2(minWidth, _transform.sizeDelta.y);
        
        gameObject.SetActive(true);
        
        // A top-left pivot makes the menu open down and to the right from the point.
        Vector2 pivot = new Vector2(0, 1);

        _transform.pivot = pivot;
        _transform.position = screenPos;
        
        // Takes the bottom-right corner and converts it into canvas space to test for overflow.
        Vector2 rightBounds = new Vector2(_transform.rect.xMax, _transform.rect.yMin);
        rightBounds = _transform.TransformPoint(rightBounds);
        
        Vector2 canvasCorner = _uiCanvas.InverseTransformPoint(rightBounds);

        // Past the right edge, the menu opens leftward; below the bottom edge, it opens upward.
        if (canvasCorner.x > _uiCanvas.rect.xMax)
        {
            pivot.x = 1;
        }

        if (canvasCorner.y < _uiCanvas.rect.yMin)
        {
            pivot.y = 0;
        }
        
        // The position is reassigned because changing the pivot shifts the rect relative to that
        // point.
        _transform.pivot = pivot;
        _transform.position = screenPos;
    }

    public static void Hide()
    {
        _instance.gameObject.SetActive(false);
    }

    protected virtual void Awake()
    {
        _instance = this;
        _transform = GetComponent<RectTransform>();
    }

    protected virtual void Start()
    {
        foreach (EditorContextMenuItem item in _items)
        {
            // Each lambda captures its own item, because the foreach variable is fresh on each
            // iteration.
            item.onClick.AddListener(() => Clicked(item));
        }
        
        // The menu starts hidden after the listeners are wired.
        Hide();
    }

    protected virtual void OnDestroy()
    {
        foreach (EditorContextMenuItem item in _items)
        {
            item.onClick.RemoveAllListeners();
        }
    }

    private void Clicked(EditorContextMenuItem item)
    {
        item.CurrentData.Callback.Invoke(); 
        Hide();
    }
}
