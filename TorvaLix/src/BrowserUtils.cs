/*
 * Static helpers that pass a URL to Application.OpenURL; all three open methods do exactly the
 * same thing.
 */
using UnityEngine;
 
public static class BrowserUtils
{
    public static void OpenNewTabFromMouse(string url) {
        Application.OpenURL(url);
    }
 
    public static void OpenNewTabFromKeyboard(string url) {
        Application.OpenURL(url);
    }

    public static void OpenNewTabFromKeyboardOrMouse(string url) {
        Application.OpenURL(url);
    }

    public static string GetReferrerUrl() {
        // Callers always get an empty string here.
        return string.Empty;
    }
}
