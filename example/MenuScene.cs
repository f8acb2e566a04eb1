// The example's menu scene: the main menu, the custom level browser with its side panel, and the level importer's menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using TorvaLix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

public static class MenuScene
{
    private static readonly Dictionary<object, string> _shown = new Dictionary<object, string>();
    private static readonly List<CustomLevelButton> _rows = new List<CustomLevelButton>();

    /// <summary>A UI object: positions are screen pixels, as on the menu canvas.</summary>
    public static RectTransform Ui(string name, Transform parent, Vector2 position, Vector2 size)
    {
        var go = new GameObject(name);
        var rect = Host.Add<RectTransform>(go);
        rect.SetParent(parent, false);
        rect.position = position;
        rect.sizeDelta = size;
        return rect;
    }

    public static TMP_Text Text(string name, Transform parent) => Host.Add<TextMeshProUGUI>(Ui(name, parent, parent.position, new Vector2(200, 40)).gameObject);

    /// <summary>One text child per field, for a component whose serialized fields are those texts.</summary>
    private static Dictionary<string, object> Texts(Transform parent, params string[] fields) =>
        fields.ToDictionary(f => f, f => (object)Text(f.TrimStart('_'), parent));

    private static CanvasGroup Group(string name, Transform parent) => Host.Add<CanvasGroup>(Ui(name, parent, parent.position, new Vector2(800, 900)).gameObject);

    public static T Button<T>(string name, Transform parent, Vector2 position, string label, object fields = null) where T : Button
    {
        var rect = Ui(name, parent, position, new Vector2(400, 60));
        Text("Label", rect).text = label;
        return Host.Add<T>(rect.gameObject, fields);
    }

    public static void Build()
    {
        _shown.Clear();
        _rows.Clear();
        Host.Add<EventSystem>(new GameObject("EventSystem"));
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        // One world unit is one screen pixel, so the pointer and the menu canvas agree.
        camera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
        Host.Add<Camera>(camera).orthographicSize = Screen.height / 2f;
        Host.Add<MusicPlayer>(new GameObject("Music"), new { _clip = Resources.Load<AudioClip>("Music/menu") });
        var canvas = Ui("Canvas", null, new Vector2(960, 540), new Vector2(1920, 1080));

        var main = Ui("MainMenu", canvas, new Vector2(960, 540), new Vector2(1920, 1080));
        Host.Add<CanvasGroup>(main.gameObject);
        var customLevels = Button<MenuButton>("CustomLevels", main, new Vector2(960, 600), "Custom levels", new { _action = "switch_customlevelbrowser" });
        Host.Add<MenuController>(main.gameObject, new { _key = "main", _firstSelected = customLevels });

        var importer = Ui("Importer", canvas, new Vector2(960, 540), new Vector2(1920, 1080));
        Host.Add<CanvasGroup>(importer.gameObject);
        Text("Title", importer).text = "Import levels";
        var back = Button<MenuButton>("Back", importer, new Vector2(960, 400), "Back", new { _action = "back" });
        Host.Add<MenuController>(importer.gameObject, new { _key = "customlevelbrowserimporter", _firstSelected = back, _cancelSelectable = back });

        BuildBrowser(canvas);
        Host.Add<MenuSceneController>(new GameObject("MenuScene"), new { _firstMenu = main.GetComponent<MenuController>() });
    }

    public static CustomLevelBrowser BuildBrowser(Transform canvas)
    {
        var browser = Ui("CustomLevelBrowser", canvas, new Vector2(960, 540), new Vector2(1920, 1080));
        Host.Add<CanvasGroup>(browser.gameObject);
        Host.Add<AudioSource>(browser.gameObject);
        var list = Ui("List", browser, new Vector2(500, 540), new Vector2(800, 900));
        var scroller = Ui("Scroller", list, list.position, new Vector2(800, 900));

        // The row prefab: rows start see-through and fade in where they are shown.
        var row = Ui("Row", null, Vector2.zero, new Vector2(700, 60));
        Host.Add<CanvasGroup>(row.gameObject).alpha = 0;
        var rowFields = Texts(row, "_text", "_arrow", "_details");
        rowFields["_highlight"] = Host.Add<Image>(Ui("Highlight", row, Vector2.zero, new Vector2(700, 60)).gameObject);
        Host.Add<CustomLevelButton>(row.gameObject, rowFields).navigation = new Navigation { mode = Navigation.Mode.None };
        Host.AddResource("Prefabs/CustomLevelRow", row.gameObject);

        var panel = Ui("Panel", browser, new Vector2(1450, 540), new Vector2(800, 900));
        var level = Group("Level", panel);
        var folder = Group("Folder", panel);
        var error = Group("Error", panel);
        var basic = Group("Basic", panel);
        var stats = Ui("Stats", level.transform, panel.position, new Vector2(800, 400));
        var statsDisplay = Host.Add<CustomLevelStatsDisplay>(stats.gameObject, Texts(stats, "_basicEnemyCount", "_flyingEnemyCount", "_doubleHitEnemyCount",
            "_multiHitEnemyCount", "_multiHitEnemyEighthCount", "_combinedEnemyCount", "_spikeEnemyCount", "_checkpointCount", "_normalJumpCount",
            "_airJumpCount", "_flightPathCount", "_waterZoneCount", "_speedZoneCount", "_bpm", "_songLength"));
        var banner = Ui("Banner", level.transform, panel.position, new Vector2(600, 200));
        var panelFields = Texts(level.transform, "_levelName", "_musicArtist", "_chartAuthor", "_estimatedDifficulty", "_description");
        foreach (var pair in Texts(error.transform, "_error", "_errorFilename", "_longError")
            .Concat(Texts(folder.transform, "_folderName", "_folderSongCount", "_folderContents"))
            .Concat(Texts(basic.transform, "_basicMessage")))
        {
            panelFields[pair.Key] = pair.Value;
        }
        panelFields["_levelCanvas"] = level;
        panelFields["_folderCanvas"] = folder;
        panelFields["_errorCanvas"] = error;
        panelFields["_basicCanvas"] = basic;
        panelFields["_stats"] = statsDisplay;
        panelFields["_banner"] = Host.Add<CustomBannerDisplay>(banner.gameObject, new { _image = Host.Add<RawImage>(banner.gameObject) });

        return Host.Add<CustomLevelBrowser>(browser.gameObject, new
        {
            _key = "customlevelbrowser",
            _panel = Host.Add<CustomLevelPanel>(panel.gameObject, panelFields),
            _buttonPrefab = row.GetComponent<CustomLevelButton>(),
            _buttonParent = scroller,
            _scroller = scroller,
            _scrollTarget = list,
        });
    }

    /// <summary>Tags are dropped from shown text, except sprites, which show as [name].</summary>
    private static string Plain(string richText) => Regex.Replace(Regex.Replace(richText, "<sprite name=\"([^\"]+)\">", "[$1]"), "<[^>]+>", "");

    private static bool Visible(Component c)
    {
        for (var t = c.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0)
            {
                return false;
            }
        }
        return c.gameObject.activeInHierarchy;
    }

    /// <summary>A line is printed when it changes; a hidden line only once it was shown before.</summary>
    private static void Show(object key, string line, bool visible, List<string> changes)
    {
        line = visible ? line : line.Substring(0, line.IndexOf(':') + 1) + " (hidden)";
        bool known = _shown.TryGetValue(key, out var old);
        if ((known && old != line) || (!known && visible))
        {
            changes.Add(line);
        }
        if (known || visible)
        {
            _shown[key] = line;
        }
    }

    /// <summary>What changed on screen: the menu, the browser's rows (in list order), the texts shown, the music's volume.</summary>
    public static void Report()
    {
        var changes = new List<string>();
        Show("menu", "menu: " + MenuController.CurrentKey, true, changes);
        foreach (var row in Host.FindAll<CustomLevelButton>())
        {
            if (!_rows.Contains(row))
            {
                _rows.Add(row);
            }
        }
        foreach (var row in _rows.Where(r => r != null).OrderByDescending(r => r.RectTransform.anchoredPosition.y))
        {
            var texts = row.GetComponentsInChildren<TMP_Text>(true).Where(t => t.enabled && t.text != "").Select(t => Plain(t.text));
            string selected = row.GetComponentInChildren<Image>(true).enabled ? "> " : "  ";
            Show(row, $"row {_rows.IndexOf(row)}: {selected}{string.Join("  ", texts)}", Visible(row), changes);
        }
        foreach (var text in Host.FindAll<TMP_Text>().Where(t => t.GetComponentInParent<CustomLevelButton>() == null))
        {
            Show(text, $"{text.name}: {Plain(text.text)}", Visible(text), changes);
        }
        Show("music", $"menu music volume: {AudioManager.MusicVolume:0.0}", true, changes);
        foreach (var line in changes)
        {
            Console.WriteLine(line);
        }
    }
}
