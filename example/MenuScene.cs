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

/// <summary>
/// Build makes the menu scene, and Report prints what has changed on screen since its last call.
/// Lines are keyed by object, so each control keeps one line.
/// </summary>
public static class MenuScene
{
    /// <summary>The coins of the shop's bonus level.</summary>
    private const int kBonusLevelCoins = 100;

    /// <summary>
    /// Holds the last line shown per key; keys are components or fixed strings, and Build clears
    /// it.
    /// </summary>
    private static readonly Dictionary<object, string> _shown = new Dictionary<object, string>();
    /// <summary>
    /// Rows in the order Report first met them, so a row's index stays fixed while the list
    /// scrolls.
    /// </summary>
    private static readonly List<CustomLevelButton> _rows = new List<CustomLevelButton>();

    /// <summary>A UI object: positions are screen pixels, as on the menu canvas.</summary>
    public static RectTransform Ui(string name, Transform parent, Vector2 position, Vector2 size)
    {
        var go = new GameObject(name);
        var rect = Host.Add<RectTransform>(go);
        // The parent is set before the position, and position is the world position, so the given
        // pixels are absolute whatever the parent: a child made at (760, 500) sits there even
        // inside a menu centred at (960, 540).
        rect.SetParent(parent, false);
        rect.position = position;
        rect.sizeDelta = size;
        return rect;
    }

    /// <summary>
    /// Each text is a 200 by 40 child centred on its parent.
    /// </summary>
    public static TMP_Text Text(string name, Transform parent) => Host.Add<TextMeshProUGUI>(Ui(name, parent, parent.position, new Vector2(200, 40)).gameObject);

    /// <summary>One text child per field, for a component whose serialized fields are those texts.</summary>
    private static Dictionary<string, object> Texts(Transform parent, params string[] fields) =>
        fields.ToDictionary(f => f, f => (object)Text(f.TrimStart('_'), parent));

    /// <summary>
    /// An 800 by 900 group laid over its parent.
    /// </summary>
    private static CanvasGroup Group(string name, Transform parent) => Host.Add<CanvasGroup>(Ui(name, parent, parent.position, new Vector2(800, 900)).gameObject);

    public static T Button<T>(string name, Transform parent, Vector2 position, string label, object fields = null) where T : Button
    {
        // A 400 by 60 button whose label is a child text with the same name as the button.
        var rect = Ui(name, parent, position, new Vector2(400, 60));
        Text(name, rect).text = label;
        return Host.Add<T>(rect.gameObject, fields);
    }

    /// <summary>A menu: a full-screen canvas group that MenuController shows and hides.</summary>
    private static RectTransform Menu(string name, Transform canvas)
    {
        var menu = Ui(name, canvas, new Vector2(960, 540), new Vector2(1920, 1080));
        Host.Add<CanvasGroup>(menu.gameObject);
        return menu;
    }

    /// <summary>An image showing a placeholder sprite of this name.</summary>
    private static Image Picture(string name, Transform parent, Vector2 position, string sprite)
    {
        // Resources.Load gives null when no sprite has that path, and Report skips images without
        // a sprite.
        var image = Host.Add<Image>(Ui(name, parent, position, new Vector2(40, 40)).gameObject);
        image.sprite = Resources.Load<Sprite>("Sprites/" + sprite);
        return image;
    }

    public static void Build()
    {
        // Clearing both makes a rebuilt scene report every line again and number its rows from 0.
        _shown.Clear();
        _rows.Clear();
        Host.Add<EventSystem>(new GameObject("EventSystem"));
        var rig = new GameObject("CameraRig");
        // One world unit is one screen pixel, so the pointer and the menu canvas agree.
        rig.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.SetParent(rig.transform, false);
        // z -10 relative to the rig puts the camera in front of the canvas.
        camera.transform.localPosition = new Vector3(0, 0, -10);
        Host.Add<PixelPerfectCamera>(camera);
        Host.Add<MusicPlayer>(new GameObject("Music"), new { _clip = Resources.Load<AudioClip>("Music/menu") });
        var canvas = Ui("Canvas", null, new Vector2(960, 540), new Vector2(1920, 1080));
        var canvasGroup = Host.Add<CanvasGroup>(canvas.gameObject);
        Host.Add<PixelPerfectCanvasScaler>(canvas.gameObject);

        var main = Menu("MainMenu", canvas);
        // The buttons stack 100 pixels apart, at y 600, 500 and 400. Each action names the key of
        // the menu it opens, such as the browser's customlevelbrowser.
        var customLevels = Button<MenuButton>("CustomLevels", main, new Vector2(960, 600), "Custom levels", new { _action = "switch_customlevelbrowser" });
        var shop = Button<MenuButton>("Shop", main, new Vector2(960, 500), "Shop", new { _action = "switch_shop" });
        // The shop button also carries its coin text, highlight and coin icon.
        Host.Add<ShopArea>(shop.gameObject, new
        {
            _coinText = Text("Coins", shop.transform),
            _newHighlight = Picture("NewHighlight", shop.transform, new Vector2(1200, 500), "new"),
            _coinIcon = Host.Add<CoinIcon>(Picture("CoinIcon", shop.transform, new Vector2(1150, 500), "coin_0").gameObject),
            _shopButton = Host.Add<AccessibleButton>(shop.gameObject),
        });
        Button<MenuButton>("Settings", main, new Vector2(960, 400), "Settings", new { _action = "switch_settings" });
        // The main menu's key is main, which the particles controller below also names.
        Host.Add<MenuController>(main.gameObject, new { _key = "main", _firstSelected = customLevels });
        // Quit hangs off the canvas, not the main menu, and has a canvas group of its own.
        var quit = Button<MenuButton>("Quit", canvas, new Vector2(960, 300), "Quit");
        Host.Add<CanvasGroup>(quit.gameObject);
        Host.Add<QuitButton>(quit.gameObject);
        var particles = new GameObject("Particles");
        var snow = new GameObject("Snow");
        snow.transform.SetParent(particles.transform, false);
        // The snow particles are tied to the main menu's key.
        Host.Add<MenuLevelParticlesController>(particles, new { _menuControllerKey = "main", _particles = new[] { Host.Add<LevelParticles>(snow) } });

        var importer = Menu("Importer", canvas);
        Text("Title", importer).text = "Import levels";
        var back = Button<MenuButton>("Back", importer, new Vector2(960, 400), "Back", new { _action = "back" });
        Host.Add<SelectableDescription>(back.gameObject, new { _descriptionKey = "menu_description_backtomenu" });
        // Back is given as both the first selection and the cancel selectable.
        Host.Add<MenuController>(importer.gameObject, new { _key = "customlevelbrowserimporter", _firstSelected = back, _cancelSelectable = back });

        var settings = Menu("Settings", canvas);
        var pixelFont = Button<MenuButton>("PixelFont", settings, new Vector2(960, 600), "Pixel font");
        Host.Add<PixelFontDescription>(pixelFont.gameObject);
        Host.Add<RumbleButton>(Button<MenuButton>("Rumble", settings, new Vector2(960, 500), "Rumble").gameObject);
        Host.Add<RefreshRateLabel>(Text("RefreshRate", settings).gameObject);
        // The back variable is reused for the settings page's own button.
        back = Button<MenuButton>("Back", settings, new Vector2(960, 300), "Back", new { _action = "back" });
        Host.Add<SelectableDescription>(back.gameObject, new { _descriptionKey = "menu_description_backtomenu" });
        Host.Add<MenuController>(settings.gameObject, new { _key = "settings", _firstSelected = pixelFont, _cancelSelectable = back });

        BuildShop(canvas);
        BuildBrowser(canvas);
        // The keys shophelp and demopromo match actions such as overlay_shophelp on the shop page.
        Overlay(canvas, "shophelp", "Collect coins in levels, then spend them here.");
        Overlay(canvas, "demopromo", "The full game has more to buy!");
        // The overlay controller gets the whole canvas's group.
        Host.Add<OverlayController>(new GameObject("Overlays"), new { _uiCanvasGroup = canvasGroup });
        // The scene starts on the main menu.
        Host.Add<MenuSceneController>(new GameObject("MenuScene"), new { _firstMenu = main.GetComponent<MenuController>() });
    }

    /// <summary>A pop-up with a message and a back button that closes it; its group ignores the canvas's.</summary>
    private static void Overlay(Transform canvas, string key, string message)
    {
        var overlay = Ui(key, canvas, new Vector2(960, 540), new Vector2(1000, 600));
        Host.Add<CanvasGroup>(overlay.gameObject).ignoreParentGroups = true;
        Text("Message", overlay).text = message;
        var back = Button<MenuButton>("Back", overlay, new Vector2(960, 400), "Back", new { _action = "back" });
        Host.Add<MenuOverlay>(overlay.gameObject, new { _key = key, _firstSelected = back });
        // Each overlay starts inactive, centred and 1000 by 600.
        overlay.gameObject.SetActive(false);
    }

    /// <summary>
    /// A shop page, with a selector whose left and right go to the other page, and a back button.
    /// </summary>
    private static RectTransform ShopPage(Transform canvas, string key, string title, string other)
    {
        var page = Menu(key, canvas);
        // Select's index places the arrows at x 760 and 1160, one on each side of the selector at
        // 960, and both switch to the other page.
        var arrows = new[] { "<", ">" }.Select((arrow, i) => Button<MenuButton>(arrow, page, new Vector2(760 + 400 * i, 800), arrow, new { _action = "switch_" + other })).ToArray();
        // The selector gets the two arrows as its previous and next buttons.
        var selector = Button<SelectorButton>(title, page, new Vector2(960, 800), title, new { _prevButton = arrows[0], _nextButton = arrows[1] });
        var back = Button<MenuButton>("Back", page, new Vector2(960, 200), "Back", new { _action = "back" });
        Host.Add<MenuController>(page.gameObject, new { _key = key, _firstSelected = selector, _cancelSelectable = back });
        return page;
    }

    /// <summary>
    /// A character or follower button, which buys it: the sprite (its animator has the entry's key as a
    /// state), the status text, the highlight and the lock.
    /// </summary>
    private static void FigureButton<TButton, TFigure>(Transform page, Vector2 position, KeyValuePair<string, TFigure> kvp)
        where TButton : MonoBehaviour where TFigure : ShopData.Figure
    {
        // The button is named by the entry key but labelled with the figure's Key, and buying uses
        // buy_ plus the entry key.
        var button = Button<MenuButton>(kvp.Key, page, position, kvp.Value.Key, new { _action = "buy_" + kvp.Key });
        string name = kvp.Value.Key;
        // The sprite sits 50 pixels above the button and loads the sprite named by the figure's
        // Key.
        var sprite = Picture(name + "Sprite", button.transform, position + new Vector2(0, 50), name);
        var animator = Host.Add<Animator>(sprite.gameObject);
        animator.AddState(kvp.Value.Key, 1, true);
        // The button component gets the entry and its parts by field name.
        Host.Add<TButton>(button.gameObject, new Dictionary<string, object>
        {
            ["Kvp"] = kvp,
            ["_text"] = Text(name + "Status", button.transform),
            ["_newHighlight"] = Picture(name + "Highlight", button.transform, position, "highlight"),
            ["_animator"] = animator,
            ["_lockedIcon"] = Picture(name + "Lock", button.transform, position, "lock"),
        });
    }

    /// <summary>
    /// Two shop pages, whose selectors' left and right go to the other page: the first with the knight
    /// and the ghost, the second with the bonus level and its best result. The coin counts show on both.
    /// </summary>
    private static void BuildShop(Transform canvas)
    {
        var figures = ShopPage(canvas, "shop", "Characters", "shoplevels");
        // Only the first character and the first follower are shown.
        FigureButton<ShopCharacterButton, ShopData.Character>(figures, new Vector2(760, 600), ShopData.Characters.First());
        FigureButton<ShopFollowerButton, ShopData.Follower>(figures, new Vector2(1160, 600), ShopData.Followers.First());
        // Its action opens the shophelp overlay built below.
        Button<MenuButton>("Help", figures, new Vector2(960, 300), "Help", new { _action = "overlay_shophelp" });

        var levels = ShopPage(canvas, "shoplevels", "Levels", "shop");
        var level = ShopData.Levels.First();
        var entry = Ui("Bonus", levels, new Vector2(960, 600), new Vector2(800, 200));
        var name = Text("Name", entry);
        name.text = "Bonus level";
        var price = Text("Price", entry);
        // Plain turns this into [coin_0] followed by the price.
        price.text = $"<sprite name=\"coin_0\"> {level.Value.Price}";
        // Preview and Buy sit 200 pixels to either side of the entry's centre.
        var preview = Button<MenuButton>("Preview", entry, new Vector2(760, 500), "Preview");
        var buy = Button<MenuButton>("Buy", entry, new Vector2(1160, 500), "Buy", new { _action = "buy_" + level.Key });
        Host.Add<ShopLevelButton>(entry.gameObject, new
        {
            Kvp = level,
            NameText = name,
            PriceText = price,
            PreviewText = preview.GetComponentInChildren<TMP_Text>(),
            BuyText = buy.GetComponentInChildren<TMP_Text>(),
            PreviewButton = preview,
            BuyButton = buy,
        });

        // The best result on the bonus level: the text sits in a box of its own, which the display moves.
        var result = Ui("Result", entry, new Vector2(960, 650), new Vector2(300, 40));
        var respawns = Text("Respawns", Ui("TextBox", result, result.position, new Vector2(300, 40)));
        // It pulses between opaque yellow and half-transparent yellow.
        Host.Add<PulsingGraphic>(respawns.gameObject, new { _color1 = new Color(1, 1, 0), _color2 = new Color(1, 1, 0, 0.5f) });
        Host.Add<FontSwitcher>(respawns.gameObject, new { _pixelFont = new TMP_FontAsset { name = "pixel" }, _smoothFont = new TMP_FontAsset { name = "smooth" } });
        var medal = Host.Add<MedalIcon>(Picture("Medal", result, result.position, "medal_none").gameObject);
        var medalUi = Host.Add<RespawnMedalUi>(result.gameObject, new { _medalIcon = medal, _respawnsText = respawns });
        // TryGetValue leaves coins at 0 when the level has no saved entry.
        SaveData.Current.NormalScores.LevelCoins.TryGetValue(level.Key, out int coins);
        // Called once at build time with the saved coins and the 100 of kBonusLevelCoins.
        medalUi.Set(-1, coins, kBonusLevelCoins, true, false);

        // The coin counts hang off the canvas, not a shop page, and have their own group.
        var counts = Ui("CoinCounts", canvas, new Vector2(960, 700), new Vector2(300, 120));
        Host.Add<CanvasGroup>(counts.gameObject);
        Host.Add<ShopCoinCounts>(counts.gameObject, new { _text = Text("Counts", counts) });
    }

    public static CustomLevelBrowser BuildBrowser(Transform canvas)
    {
        var browser = Ui("CustomLevelBrowser", canvas, new Vector2(960, 540), new Vector2(1920, 1080));
        Host.Add<CanvasGroup>(browser.gameObject);
        Host.Add<AudioSource>(browser.gameObject);
        // The list fills the left of the screen and the panel the right, with centres at x 500 and
        // 1450.
        var list = Ui("List", browser, new Vector2(500, 540), new Vector2(800, 900));
        // The scroller is both the rows' parent and what scrolls.
        var scroller = Ui("Scroller", list, list.position, new Vector2(800, 900));

        // The row prefab: rows start see-through and fade in where they are shown.
        var row = Ui("Row", null, Vector2.zero, new Vector2(700, 60));
        Host.Add<CanvasGroup>(row.gameObject).alpha = 0;
        // Field names lose their underscore as child names, so _text gives a child named text.
        var rowFields = Texts(row, "_text", "_arrow", "_details");
        rowFields["_highlight"] = Host.Add<Image>(Ui("Highlight", row, Vector2.zero, new Vector2(700, 60)).gameObject);
        Host.Add<CustomLevelButton>(row.gameObject, rowFields).navigation = new Navigation { mode = Navigation.Mode.None };
        // Registered under Prefabs/CustomLevelRow; the row has no parent, so it sits outside the
        // canvas.
        Host.AddResource("Prefabs/CustomLevelRow", row.gameObject);

        var panel = Ui("Panel", browser, new Vector2(1450, 540), new Vector2(800, 900));
        var level = Group("Level", panel);
        var folder = Group("Folder", panel);
        var error = Group("Error", panel);
        var basic = Group("Basic", panel);
        var stats = Ui("Stats", level.transform, panel.position, new Vector2(800, 400));
        // Fifteen texts, one per stat field.
        var statsDisplay = Host.Add<CustomLevelStatsDisplay>(stats.gameObject, Texts(stats, "_basicEnemyCount", "_flyingEnemyCount", "_doubleHitEnemyCount",
            "_multiHitEnemyCount", "_multiHitEnemyEighthCount", "_combinedEnemyCount", "_spikeEnemyCount", "_checkpointCount", "_normalJumpCount",
            "_airJumpCount", "_flightPathCount", "_waterZoneCount", "_speedZoneCount", "_bpm", "_songLength"));
        var banner = Ui("Banner", level.transform, panel.position, new Vector2(600, 200));
        var panelFields = Texts(level.transform, "_levelName", "_musicArtist", "_chartAuthor", "_estimatedDifficulty", "_description");
        // The error, folder and basic texts join the level texts in one field table for the panel.
        foreach (var pair in Texts(error.transform, "_error", "_errorFilename", "_longError")
            .Concat(Texts(folder.transform, "_folderName", "_folderSongCount", "_folderContents"))
            .Concat(Texts(basic.transform, "_basicMessage")))
        {
            panelFields[pair.Key] = pair.Value;
        }
        // The four groups are handed over as the panel's canvases.
        panelFields["_levelCanvas"] = level;
        panelFields["_folderCanvas"] = folder;
        panelFields["_errorCanvas"] = error;
        panelFields["_basicCanvas"] = basic;
        panelFields["_stats"] = statsDisplay;
        panelFields["_banner"] = Host.Add<CustomBannerDisplay>(banner.gameObject, new { _image = Host.Add<RawImage>(banner.gameObject) });

        // The browser's key, customlevelbrowser, is the one the main menu's button switches to.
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

    /// <summary>
    /// Tags are dropped from shown text, except sprites, which show as [name]; see-through text shows as
    /// spaces and line breaks as " | ".
    /// </summary>
    internal static string Plain(string richText)
    {
        // A colour tag whose alpha byte is 00 becomes as many spaces as the text inside it, so
        // <color=#FFFFFF00>abc</color> gives three spaces. Only upper-case hex matches.
        string text = Regex.Replace(richText, "<color=#[0-9A-F]{6}00>(.*?)</color>", m => new string(' ', m.Groups[1].Length));
        // Sprite tags turn into [name] before every other tag is stripped; otherwise they would be
        // lost along with the rest.
        text = Regex.Replace(Regex.Replace(text, "<sprite name=\"([^\"]+)\">", "[$1]"), "<[^>]+>", "");
        // Each run of line breaks becomes one separator, so a, two line breaks and b gives a | b.
        return Regex.Replace(text, "\n+", " | ");
    }

    internal static bool Visible(Component c)
    {
        // Any CanvasGroup at alpha 0 or less on the component or an ancestor hides it.
        for (var t = c.transform; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0)
            {
                return false;
            }
        }
        // After that, it must be active in the hierarchy and, if it is a Behaviour, enabled.
        return c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
    }

    /// <summary>A line is printed when it changes; a hidden line only once it was shown before.</summary>
    internal static void Show(object key, string line, bool visible, List<string> changes)
    {
        // A hidden line keeps its text up to the first colon, so row 3: > Foo becomes row 3:
        // (hidden). Without a colon, only (hidden) remains.
        line = visible ? line : line.Substring(0, line.IndexOf(':') + 1) + " (hidden)";
        bool known = _shown.TryGetValue(key, out var old);
        // New keys print only when visible, while known keys print on any change, which is how a
        // line going hidden gets reported.
        if ((known && old != line) || (!known && visible))
        {
            changes.Add(line);
        }
        // A key never seen while visible is not stored, so it stays silent until it appears.
        if (known || visible)
        {
            _shown[key] = line;
        }
    }

    /// <summary>
    /// What changed on screen: the menu, the browser's rows (in list order), the texts shown, the
    /// selected control's description, the pictures, the particles, the music's volume.
    /// </summary>
    public static void Report()
    {
        var changes = new List<string>();
        Show("menu", "menu: " + MenuController.CurrentKey, true, changes);
        foreach (var row in Host.FindAll<CustomLevelButton>())
        {
            // New rows are appended once and never removed, so indexes stay stable.
            if (!_rows.Contains(row))
            {
                _rows.Add(row);
            }
        }
        // Destroyed rows compare equal to null and are skipped; the rest are listed top first by
        // anchored y.
        foreach (var row in _rows.Where(r => r != null).OrderByDescending(r => r.RectTransform.anchoredPosition.y))
        {
            // Includes texts on inactive children, but only enabled ones that have text.
            var texts = row.GetComponentsInChildren<TMP_Text>(true).Where(t => t.enabled && t.text != "").Select(t => Plain(t.text));
            // The first Image in a row is its Highlight, and an enabled highlight marks the row as
            // selected.
            string selected = row.GetComponentInChildren<Image>(true).enabled ? "> " : "  ";
            Show(row, $"row {_rows.IndexOf(row)}: {selected}{string.Join("  ", texts)}", Visible(row), changes);
        }
        // Texts inside rows are left out, since the row lines already show them.
        foreach (var text in Host.FindAll<TMP_Text>().Where(t => t.GetComponentInParent<CustomLevelButton>() == null))
        {
            Show(text, $"{text.name}: {Plain(text.text)}", Visible(text), changes);
        }
        // The description of whatever the event system has selected, if it has one.
        var description = EventSystem.current?.currentSelectedGameObject?.GetComponent<BaseSelectableDescription>();
        // With nothing selected, the line is hidden.
        Show("description", "description: " + description?.Description, description != null, changes);
        foreach (var image in Host.FindAll<Image>().Where(i => i.sprite != null))
        {
            Show(image, $"{image.name}: [{image.sprite.name}]", Visible(image), changes);
        }
        foreach (var particles in Host.FindAll<LevelParticles>())
        {
            Show(particles, $"{particles.name}: particles", Visible(particles), changes);
        }
        // The volume shows with one decimal and always counts as visible.
        Show("music", $"menu music volume: {AudioManager.MusicVolume:0.0}", true, changes);
        foreach (var line in changes)
        {
            Console.WriteLine(line);
        }
    }
}
