/*
 * Integration tests of the custom level browser in the menu scene, each run on a fresh custom
 * levels folder. The constructor points UNITY_PERSISTENT_DATA_PATH at a new temporary directory
 * and writes level files as serialized CustomLevelProto messages. It then clears the browser's
 * static state, resets the host, registers the menu scene and a customlevel scene that only sets
 * _levelLoaded, and boots and opens the browser. Tests drive input with Tap, Move and
 * Host.SetInput and let frames pass with Host.Run. They read the shown rows, the selection, the
 * panel texts and the logged sounds. Dispose waits for any save, resets the host and deletes the
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Google.Protobuf;
using Rhythmquest;
using TMPro;
using TorvaLix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandIn;
using Xunit;
using static MenuSceneFixture;

/// <summary>
/// The menu scene of the example over a custom levels folder: Top Song (with a preview) at the top,
/// Pack with One and Two, Pack/Inner with Three, an empty folder and a file that is not a level.
/// Rows: 0 back, 1 Empty, 2 Pack, 3 Inner, 4 Three, 5 One, 6 Two, 7 broken, 8 Top Song, 9 import, 10 open folder.
/// </summary>
public class CustomLevelBrowserTests : IDisposable
{
    /// <summary>
    /// The directory name carries the GUID's 32 hex digits without hyphens, and xUnit builds one
    /// instance per test, so no test sees another's files or save.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "browser-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Set only by the customlevel scene registered in the constructor, so it shows whether
    /// choosing a level reached that scene.
    /// </summary>
    private bool _levelLoaded;

    private string Levels => Path.Combine(_dir, "CustomLevels");

    public CustomLevelBrowserTests()
    {
        // Set before the game boots; the save.json awaited in one test and the folder removed in
        // Dispose both lie under _dir.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dir);
        Level("Top Song", "Top Song.rql", new Texture2D(4, 2).EncodeToPNG());
        // The preview has the level's name with the .rqp extension. It is copied only after Level
        // has created the CustomLevels folder, because File.Copy does not create folders.
        File.Copy("Data/preview.ogg", Path.Combine(Levels, "Top Song.rqp"));
        Level("One", "Pack/One.rql");
        Level("Two", "Pack/Two.rql");
        Level("Three", "Pack/Inner/Three.rql");
        Directory.CreateDirectory(Path.Combine(Levels, "Empty"));
        // A .rql file whose bytes are not a level message; the browser lists it as the broken.rql
        // row.
        File.WriteAllBytes(Path.Combine(Levels, "broken.rql"), new byte[] { 0xff, 0xff, 1 });
        // These statics outlive a test, so they are cleared; every test then starts with all
        // folders closed and no level marked as just played.
        CustomLevelBrowser.OpenFolderPaths.Clear();
        CustomLevelBrowser.JustPlayedLevel = null;
        Host.Reset();
        Host.RegisterScene("menu", MenuScene.Build);
        Host.RegisterScene("customlevel", () => _levelLoaded = true);
        // Every test therefore begins in the browser with the Empty row selected.
        OpenBrowser();
    }

    public void Dispose()
    {
        // A save still being written would land in the folder as it is deleted.
        GlobalAutoLoad.SaveAsync().Wait();
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Writes one level file: a normal chart with a single enemy at beat 4, metadata, and music at
    /// 127.96 bpm. Its hash is the lowercase hex SHA-256 of the serialized editor state. Its stats
    /// are fixed, and the panel shows 125 seconds as 2:05 and 127.96 as 128.0.
    /// </summary>
    private void Level(string name, string file, byte[] banner = null)
    {
        var chart = new DifficultyChart();
        chart.Events.Add(new EventDataProto { Type = Rhythmquest.EventType.SingleEnemy, Beat = 4 });
        var state = new EditorStateProto
        {
            NormalChart = chart,
            LevelData = new Rhythmquest.LevelMetadata { LevelName = name, MusicArtist = "Artist", ChartAuthor = "Author", Description = "About " + name, Banner = ByteString.CopyFrom(banner ?? new byte[0]) },
            Music = new Rhythmquest.MusicData { Filename = name + ".ogg", Bpm = 127.96f },
        };
        var level = new CustomLevelProto
        {
            EditorState = state,
            Hash = Convert.ToHexStringLower(SHA256.HashData(state.ToByteArray())),
            Stats = new CustomLevelStatsProto { CoinCount = 3, BasicEnemyCount = 1, ActionsPerSecond = 3.2f, ActionsPerSecondHighestSection = 3.2f, MusicLengthSeconds = 125 },
        };
        // CreateDirectory makes every missing parent, such as Pack/Inner/Deep for Four, and does
        // nothing when the folder exists.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Levels, file)));
        File.WriteAllBytes(Path.Combine(Levels, file), level.ToByteArray());
    }

    /// <summary>Starts the menu scene as the program does and opens the browser from the main menu.</summary>
    private static void OpenBrowser()
    {
        // Boots from the game's assembly into the menu scene. After two frames, Submit on the main
        // menu opens the browser, and 40 more frames pass before rows are read.
        Host.Boot(typeof(GlobalAutoLoad).Assembly, "menu");
        Host.Run(2);
        Tap("Submit");
        Host.Run(40);
    }

    /// <summary>
    /// Each step is a separate Navigate tap; the 20 frames run once, after all taps.
    /// </summary>
    private static void Move(Vector2 direction, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            Tap("Navigate", direction);
        }
        Host.Run(20);
    }

    /// <summary>
    /// Removes rich text tags and trims only the ends, so
    /// "&lt;color=#ff80ff&gt;Author&lt;/color&gt;" reads as Author while inner newlines stay.
    /// </summary>
    private static string Plain(TMP_Text text) => Regex.Replace(text.text, "<[^>]+>", "").Trim();

    /// <summary>
    /// Includes inactive children. The second text is added after a space only when enabled, which
    /// gives folder rows such as "Pack (3) &gt;". Level rows like "Top Song" come out with no
    /// trailing space.
    /// </summary>
    private static string Row(CustomLevelButton row)
    {
        var texts = row.GetComponentsInChildren<TMP_Text>(true);
        return Plain(texts[0]) + (texts[1].enabled ? " " + texts[1].text : "");
    }

    /// <summary>The rows shown, top to bottom.</summary>
    private static List<string> Rows() => Host.FindAll<CustomLevelButton>().Where(r => r.gameObject.activeInHierarchy)
        .OrderByDescending(r => r.RectTransform.anchoredPosition.y).Select(Row).ToList();

    /// <summary>
    /// Throws when nothing is selected or the selection has no CustomLevelButton.
    /// </summary>
    private static string Selected => Row(EventSystem.current.currentSelectedGameObject.GetComponent<CustomLevelButton>());

    private static string Panel(string name) => Plain(Host.FindAll<TMP_Text>().First(t => t.name == name));

    /// <summary>
    /// Counts log lines that name the sound in quotes followed by "once".
    /// </summary>
    private static int Sounds(string sound) => Host.Log.Count(l => l.Contains($"'{sound}' once"));

    [Fact]
    public void TheListShowsTheFolderTreeClosedAndKeepsOpenFoldersAcrossVisits()
    {
        // Folders come before files, and broken.rql comes before Top Song. A folder's count covers
        // its whole subtree: Pack (3) is One and Two plus Inner's Three.
        Assert.Equal(new[] { "Back to menu", "Empty (0) >", "Pack (3) >", "broken.rql", "Top Song", "Import levels", "Open custom levels folder" }, Rows());
        Assert.Equal("Empty (0) >", Selected);

        Move(Vector3.down);
        // Right on a closed folder opens it, listing subfolders before levels; right again on the
        // open folder moves to its first child.
        Move(Vector3.right);
        Assert.Equal(new[] { "Pack (3) v", "Inner (1) >", "One", "Two" }, Rows().Skip(2).Take(4));
        Move(Vector3.right);
        Assert.Equal("Inner (1) >", Selected);
        Move(Vector3.right);
        Assert.Contains("Three", Rows());

        // Closing Pack hides its whole block, the open Inner's rows included; opening it brings them back.
        Move(Vector3.down);
        Move(Vector3.left);
        // Left from a level selects the folder that holds it.
        Assert.Equal("Inner (1) v", Selected);
        Move(Vector3.up);
        Move(Vector3.left);
        Assert.Equal(new[] { "Back to menu", "Empty (0) >", "Pack (3) >", "broken.rql" }, Rows().Take(4));

        Move(Vector3.right);
        MenuButton.ClickHandler("back");
        Host.Run(40);
        Assert.Equal("main", MenuController.CurrentKey);
        // Submit on the main menu reopens the browser, where Pack and Inner are still open because
        // OpenFolderPaths outlives the visit.
        Tap("Submit");
        Host.Run(40);
        Assert.Equal(new[] { "Pack (3) v", "Inner (1) v", "Three", "One", "Two" }, Rows().Skip(2).Take(5));
    }

    [Fact]
    public void AFolderTwoDeepOpensItsWholeBlockAndALevelPlayedAtItsEndIsShownNextTime()
    {
        // Added after the browser was first opened, so it shows only after going back to the menu
        // and in again. Then Pack counts 4 and Inner counts 2: Three plus Deep's Four.
        Level("Four", "Pack/Inner/Deep/Four.rql");
        MenuButton.ClickHandler("back");
        Host.Run(40);
        Tap("Submit");
        Host.Run(40);
        Move(Vector3.down);
        Move(Vector3.right);
        Assert.Equal(new[] { "Pack (4) v", "Inner (2) >", "One", "Two", "broken.rql" }, Rows().Skip(2).Take(5));

        // Down three from Pack passes Inner and One and stops on Two, the last level in Pack's
        // block.
        Move(Vector3.down, 3);
        Tap("Submit");
        Host.Run(3);
        // With the remembered folders cleared, Pack shows open again only because Two was the
        // level just played.
        CustomLevelBrowser.OpenFolderPaths.Clear();
        OpenBrowser();
        Assert.Equal("Two", Selected);
        Assert.Equal(new[] { "Pack (4) v", "Inner (2) >", "One", "Two" }, Rows().Skip(2).Take(4));
    }

    [Fact]
    public void ThePanelShowsEachKindOfRow()
    {
        Assert.Equal("Empty", Panel("folderName"));
        Move(Vector3.down);
        Assert.Equal("3 levels", Panel("folderSongCount"));
        // Pack's contents list its subfolder with its count, then its levels, one per line.
        Assert.Equal("Inner (1)\n One\n Two", Panel("folderContents"));

        // Pack is closed, so Down goes straight from Pack to broken.rql.
        Move(Vector3.down);
        Assert.Equal("This level file could not be read.", Panel("error"));
        Assert.Equal("broken.rql", Panel("errorFilename"));
        Assert.NotEqual("", Panel("longError"));

        Move(Vector3.down);
        // With a level row selected, the Level panel's CanvasGroup is at alpha 1 and the Error
        // panel's at 0.
        Assert.Equal(1, Host.FindAll<CanvasGroup>().Single(g => g.name == "Level").alpha);
        Assert.Equal(0, Host.FindAll<CanvasGroup>().Single(g => g.name == "Error").alpha);
        Assert.Equal(new[] { "Top Song", "Music by Artist", "Chart by Author", "About Top Song", "Estimated difficulty: Medium (53/100)", "128.0", "2:05", "1", "0" },
            new[] { "levelName", "musicArtist", "chartAuthor", "description", "estimatedDifficulty", "bpm", "songLength", "basicEnemyCount", "spikeEnemyCount" }.Select(Panel));
        Assert.Contains("<color=#ff80ff>Author</color>", Host.FindAll<TMP_Text>().First(t => t.name == "chartAuthor").text);
        // The banner is the 4x2 PNG written for Top Song, so the texture is 4 wide.
        Assert.Equal(4, ((Texture2D)Host.FindAll<UnityEngine.UI.RawImage>().Single().texture).width);

        Move(Vector3.down);
        Assert.Equal("Import custom levels into the custom levels folder.", Panel("basicMessage"));
        Move(Vector3.down);
        Assert.Equal("Open the custom levels folder in your file browser.", Panel("basicMessage"));
        // Down from the last row wraps to Back to menu.
        Move(Vector3.down);
        Assert.Equal("Go back to the main menu.", Panel("basicMessage"));
    }

    [Fact]
    public void HoldingDownStepsAtOnceThenAfterAPauseThenQuickly()
    {
        int before = Sounds("Sfx/ui_move");
        Host.SetInput("Navigate", Vector3.down);
        // After 0.35 s held, only the first move sound has played. By 0.45 s one repeat has
        // followed, and by 0.55 s two more, so repeats come closer together after the first.
        Host.RunSeconds(0.35f);
        Assert.Equal(1, Sounds("Sfx/ui_move") - before);
        Host.RunSeconds(0.1f);
        Assert.Equal(2, Sounds("Sfx/ui_move") - before);
        Host.RunSeconds(0.1f);
        Assert.Equal(4, Sounds("Sfx/ui_move") - before);
        Host.SetInput("Navigate", Vector2.zero);
        Host.Run(20);
        // Empty, then Pack, broken, Top Song and Import: the closed folder's rows are skipped.
        Assert.Equal("Import levels", Selected);
        Move(Vector3.down, 2);
        Assert.Equal("Back to menu", Selected);
        Move(Vector3.up);
        Assert.Equal("Open custom levels folder", Selected);
    }

    [Fact]
    public void TheWheelScrollsOverTheListAndAClickScrollsThereBeforeActing()
    {
        // The wheel at x 1500 leaves the selection alone; at x 500, a scroll down moves it one
        // row, from Empty to Pack.
        Host.SetInput("Point", new Vector2(1500, 540));
        Tap("ScrollWheel", Vector3.down);
        Assert.Equal("Empty (0) >", Selected);
        Host.SetInput("Point", new Vector2(500, 540));
        Tap("ScrollWheel", Vector3.down);
        Assert.Equal("Pack (3) >", Selected);
        Host.Run(30);

        // The selected row sits at y 540 and each row below it 50 lower: Top Song is two rows down.
        Host.SetInput("Point", new Vector2(500, 440));
        // The selection moves first to broken.rql, the row in between, and stays there for 0.05 s.
        // The level, Top Song, loads only within the next 0.1 s.
        Tap("Click");
        Assert.Equal("broken.rql", Selected);
        Host.RunSeconds(0.05f);
        Assert.Equal("broken.rql", Selected);
        Assert.False(_levelLoaded);
        Host.RunSeconds(0.1f);
        Assert.True(_levelLoaded);
        Assert.EndsWith("Top Song.rql", CustomLevelController.PathToLoad);
    }

    [Fact]
    public void CancelGoesToTheBackRowThenBackToTheMenuBefore()
    {
        // Down three from Empty reaches Top Song. The first Cancel only jumps to the Back row with
        // the fly_end sound; the second leaves for the main menu.
        Move(Vector3.down, 3);
        Tap("Cancel");
        Assert.Equal("Back to menu", Selected);
        Assert.Equal(1, Sounds("Sfx/fly_end"));
        Tap("Cancel");
        Assert.Equal("main", MenuController.CurrentKey);
    }

    [Fact]
    public void PlayingALevelMarksItPlayedAndLoadsItAndTheBrowserReselectsItNextTime()
    {
        // Submit on broken.rql neither loads anything nor plays the confirm sound.
        Move(Vector3.down, 2);
        Tap("Submit");
        Host.Run(3);
        Assert.False(_levelLoaded);
        Assert.Equal(0, Sounds("Sfx/confirm"));

        Move(Vector3.up);
        // Right three times opens Pack, moves to Inner and opens it, so Down then reaches Three.
        Move(Vector3.right, 3);
        Move(Vector3.down);
        Assert.Equal("Three", Selected);
        Tap("Submit");
        Host.Run(3);
        Assert.True(_levelLoaded);
        Assert.Equal(LevelUtils.NormalizePath(Path.Combine(Levels, "Pack/Inner/Three.rql")), CustomLevelController.PathToLoad);
        // The status key is the level name, a hyphen and the hash, as the "Song-abc" case in
        // CustomLevelStatsRules shows.
        string key = SaveData.Current.NormalScores.CustomLevelStatuses.Keys.Single();
        Assert.StartsWith("Three-", key);

        // The save is read back at start; folders opened to reach the level stay open without being remembered.
        CustomLevelBrowser.OpenFolderPaths.Clear();
        Assert.True(Host.RunUntil(() => File.Exists(Path.Combine(_dir, "save.json"))));
        // Replacing the current SaveData makes the Played status below come from the save file
        // read at start.
        SaveData.Current = new SaveData();
        OpenBrowser();
        Assert.Equal(SaveData.LevelStatus.Played, SaveData.Current.NormalScores.CustomLevelStatuses[key]);
        Assert.Equal("Three", Selected);
        Assert.Equal(new[] { "Pack (3) v", "Inner (1) v", "Three" }, Rows().Skip(2).Take(3));
        // Unloading the menu scene (QuitButton takes its listener off its Button) logs nothing.
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void ImportOpenFolderAndBackRowsDoTheirActions()
    {
        // Up three from Empty wraps past Back to menu and Open custom levels folder to Import
        // levels.
        Move(Vector3.up, 3);
        Tap("Submit");
        Assert.Equal("customlevelbrowserimporter", MenuController.CurrentKey);
        Host.Run(40);
        Tap("Cancel");
        Host.Run(40);
        Assert.Equal("Import levels", Selected);

        // The desktop's folder opener is a script of the test's that writes down what it was asked to open.
        string bin = Path.Combine(_dir, "bin");
        Directory.CreateDirectory(bin);
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\necho \"$1\" > '{_dir}/opened'\n");
        File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        string path = Environment.GetEnvironmentVariable("PATH");
        // Putting bin first on PATH makes the game find this xdg-open before any other; PATH is
        // restored right after Submit.
        Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
        Move(Vector3.down);
        Tap("Submit");
        Environment.SetEnvironmentVariable("PATH", path);
        Assert.True(Host.RunUntil(() => File.Exists(Path.Combine(_dir, "opened"))));
        // The script recorded its first argument, which must be the custom levels folder.
        Assert.Equal(Levels, File.ReadAllText(Path.Combine(_dir, "opened")).Trim());

        // Down from Open custom levels folder wraps to Back to menu.
        Move(Vector3.down);
        Tap("Submit");
        Assert.Equal("main", MenuController.CurrentKey);
    }

    [Fact]
    public void ALevelWithAPreviewPlaysItLoopedOverTheFadedMenuMusic()
    {
        var preview = Host.FindAll<CustomLevelBrowser>().Single().GetComponent<AudioSource>();
        Move(Vector3.down, 3);
        // Top Song, three rows down, has the preview; 0.6 s after the preview starts, the menu
        // music is faded to 0.
        Host.RunUntil(() => preview.isPlaying);
        Host.RunSeconds(0.6f);
        Assert.True(preview.loop);
        Assert.Equal(22050, preview.clip.samples);
        Assert.Equal(0, AudioManager.MusicVolume);

        // Moving to Import, a row with no level, stops the preview, and 0.6 s later the music is
        // back at 1.
        Move(Vector3.down);
        Host.RunSeconds(0.6f);
        Assert.False(preview.isPlaying);
        Assert.Equal(1, AudioManager.MusicVolume);
    }

    [Fact]
    public void CustomLevelStatsRules()
    {
        Assert.Equal(0, CustomLevelStats.EstimatedDifficulty(0, 0));
        Assert.Equal(100, CustomLevelStats.EstimatedDifficulty(100, 100));
        Assert.Equal("Estimated difficulty: Very hard (100/100)", CustomLevelStats.EstimatedDifficultyText(100));
        Assert.Equal("Estimated difficulty: Easy (39/100)", CustomLevelStats.EstimatedDifficultyText(39));

        var stats = new CustomLevelStatsProto { EasyStats = new CustomLevelDifficultyStatsProto { CoinCount = 1 }, NormalStats = new CustomLevelDifficultyStatsProto { CoinCount = 2 }, HardStats = new CustomLevelDifficultyStatsProto { CoinCount = 3 } };
        Assert.Equal(1, CustomLevelStats.GetDifficultyStats(stats, Difficulty.Easy).CoinCount);
        Assert.Equal(3, CustomLevelStats.GetDifficultyStats(stats, Difficulty.Hard).CoinCount);
        // A value outside the enum falls back to the normal stats.
        Assert.Equal(2, CustomLevelStats.GetDifficultyStats(stats, (Difficulty)7).CoinCount);

        SaveData.Current = new SaveData();
        SaveData.Current.Scores(Difficulty.Hard).CustomLevelCoins["Song-abc"] = 9;
        SaveData.Current.Scores(Difficulty.Hard).CustomLevelStatuses["Song-abc"] = SaveData.LevelStatus.Played;
        // The stored 9 coins are capped at the level's 5; Easy has no entry and gives 0.
        Assert.Equal(5, CustomLevelStats.GetCoinScore("Song", "abc", 5, Difficulty.Hard));
        Assert.Equal(0, CustomLevelStats.GetCoinScore("Song", "abc", 5, Difficulty.Easy));
        Assert.Equal(SaveData.LevelStatus.Played, CustomLevelStats.GetLevelStatus("Song", "abc", Difficulty.Hard));
        // A key with an unknown hash gives None.
        Assert.Equal(SaveData.LevelStatus.None, CustomLevelStats.GetLevelStatus("Song", "new", Difficulty.Hard));
    }
}
