// Stand-in for the UI Accessibility Plugin (UAP): its screen reader, off unless a test turns it on, and its accessible button.
using UnityEngine;

public static class UAP_AccessibilityManager
{
    /// <summary>Off, as on a machine without the screen reader; only a test turns it on.</summary>
    internal static bool Active;

    private static GameObject _focus;

    public static bool IsActive() => Active;

    public static GameObject GetCurrentFocusObject() => _focus;

    /// <summary>Moves the reader's focus to the element; while on, it logs the element as it would read it.</summary>
    public static void SelectElement(GameObject element, bool voiceOver)
    {
        _focus = element;
        if (Active && voiceOver)
        {
            Debug.Log("Screen reader: " + element.name);
        }
    }
}

public class AccessibleButton : MonoBehaviour
{
    private string _read;

    /// <summary>
    /// Nothing is heard: while the screen reader is on, a text other than the one it last read is
    /// logged as it would be read.
    /// </summary>
    public void SetCustomText(string itemText)
    {
        if (UAP_AccessibilityManager.Active && itemText != _read)
        {
            Debug.Log("Screen reader: " + itemText);
            _read = itemText;
        }
    }
}
