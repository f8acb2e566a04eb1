/*
 * Drives the editor scene through its input and UI on a small level set up in the constructor, and
 * reads the results back from the notice text, the camera, the context menu, the waveform texture
 * and the timing lines. File commands return tasks that only finish while frames run, so every
 * wait goes through Answer, RunUntil or a fixed number of frames. Each test starts from a freshly
 * reset Host, its own temporary persistent-data folder and the same editor state, so files written
 * by one test never reach another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using NativeDialogs;
using Rhythmquest;
using TMPro;
using TorvaLix;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using static MenuSceneFixture;

/// <summary>
/// The example's editor scene, on a level of the test's: 120 BPM, checkpoints at beats 4 and 8, the
/// end at 16 (x 128 a beat).
/// </summary>
public class EditorTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own GUID-named folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "editor-" + Guid.NewGuid().ToString("N"));

    public EditorTests()
    {
        Directory.CreateDirectory(_dir);
        // Set before the scene boots, so anything written under persistent data lands in the
        // temporary folder.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", _dir);
        Host.Reset();
        Host.RegisterScene("editor", EditorScene.Build);
        Host.Boot(typeof(GlobalAutoLoad).Assembly, "editor");
        // A coin at beat 2, checkpoints at 4 and 8 and the end at 16, which at 128 a beat are x
        // 256, 512, 1024 and 2048; the camera and export checks below rely on these numbers.
        var chart = new DifficultyChart();
        chart.Events.Add(new EventDataProto { Type = Rhythmquest.EventType.LevelEnd, Beat = 16 });
        chart.Events.Add(new EventDataProto { Type = Rhythmquest.EventType.Coin, Beat = 2 });
        chart.Checkpoints.Add(new CheckpointDataProto { Beat = 4 });
        chart.Checkpoints.Add(new CheckpointDataProto { Beat = 8 });
        var level = new EditorStateProto { NormalChart = chart, LevelData = new Rhythmquest.LevelMetadata { LevelName = "Edited" }, Music = new Rhythmquest.MusicData { Bpm = 120, Filename = "a.wav" } };
        // The history is started with null as its second argument; the first Save in the save test
        // still has to ask for a path.
        EditorSceneController.StateHistory.InitWithState(EditorState.FromProto(level, true), null);
        Host.Run(2);
        // The frames before let the scene take up the new state, and the frames after let the
        // rebuilt level exist before a test looks for its objects.
        EditorSceneController.RefreshLevel();
        Host.Run(2);
    }

    public void Dispose()
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
        // Runs after the Host and the environment variable are reset, and removes everything the
        // test wrote.
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Writes a mono 16-bit PCM WAV at 8000 Hz into the temporary folder and returns its path; the
    /// level argument sets the loudness of the square wave, loud at the default 16000 and much
    /// quieter at 2000.
    /// </summary>
    private string Wav(string name, int seconds, short level = 16000)
    {
        using var stream = new MemoryStream();
        using var w = new BinaryWriter(stream);
        // One second is 8000 samples, so 12 seconds gives 96000 samples and 192000 data bytes.
        int samples = 8000 * seconds;
        // The RIFF size is the data bytes plus the 36 header bytes that follow the size field.
        w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 2); w.Write("WAVEfmt ".ToCharArray());
        // The fmt chunk: 16 bytes long, PCM format 1, one channel, 8000 Hz, 16000 bytes a second,
        // 2-byte frames of 16 bits.
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
        w.Write("data".ToCharArray()); w.Write(samples * 2);
        for (int i = 0; i < samples; i++)
        {
            // The first 40 of every 80 samples are +level and the next 40 are -level, a 100 Hz
            // square wave.
            w.Write((short)(i % 80 < 40 ? level : -level));
        }
        File.WriteAllBytes(Path.Combine(_dir, name), stream.ToArray());
        return Path.Combine(_dir, name);
    }

    /// <summary>Answers the open file dialog, then runs frames until the task is done.</summary>
    private static T Answer<T>(Task<T> task, string path)
    {
        // Fails at once if nothing opened a dialog, rather than running frames for a task with
        // nothing to answer.
        Assert.NotNull(FileDialog.Waiting);
        FileDialog.Answer(path);
        // RunUntil gives false if the task is not done within its limit; task.Result then rethrows
        // any failure of the task.
        Assert.True(Host.RunUntil(() => task.IsCompleted));
        return task.Result;
    }

    /// <summary>
    /// Single fails the test if the scene has no text named Notice, or more than one.
    /// </summary>
    private static string Notice => Host.FindAll<TMP_Text>().Single(t => t.name == "Notice").text;

    private static Vector3 CameraPosition => Camera.main.transform.position;

    private static PixelPerfectCamera PixelCamera => Camera.main.GetComponent<PixelPerfectCamera>();

    [Fact]
    public void LoadMusicGivesTheChosenFileAsANewTrack()
    {
        string path = Wav("Track.WAV", 12);
        var music = Answer(EditorCommon.LoadMusic(), path).Value;
        // A new track gets 4 beats a measure, 120 BPM and a start of 0; its preview ends at sample
        // 80000, ten seconds in at 8000 Hz, while the 3-second file below ends its preview at its
        // last sample, 24000.
        Assert.Equal((4, 120f, 0f, 80000, "Track.WAV"), (music.BeatsInMeasure, music.Bpm, music.MusicStartTime, music.PreviewEndSample, music.Filename));
        Assert.Equal(File.ReadAllBytes(path), music.Bytes);
        Assert.Equal(12, music.Length);
        Assert.Equal(24000, Answer(EditorCommon.LoadMusic(), Wav("short.wav", 3)).Value.PreviewEndSample);
        // An empty answer, as from a cancelled dialog, gives null rather than a track.
        Assert.Null(Answer(EditorCommon.LoadMusic(), ""));
        // Extensions match whatever their case; one outside these gives UNKNOWN.
        Assert.Equal((AudioType.MPEG, AudioType.OGGVORBIS, AudioType.UNKNOWN), (EditorCommon.GetAudioType(".Mp3"), EditorCommon.GetAudioType(".OGG"), EditorCommon.GetAudioType(".flac")));
    }

    [Fact]
    public void SavingLoadingAndExportingGoThroughTheFileDialog()
    {
        string path = Path.Combine(_dir, "level.rqe");
        // Wrap turns the plain task into a Task<int> so that Answer can wait on it; an empty
        // answer writes no file.
        Answer(Wrap(EditorCommon.Save()), "");
        Assert.False(File.Exists(path));
        Answer(Wrap(EditorCommon.Save()), path);
        // A save made through the dialog reports the full path; the direct save further down
        // reports only the file name.
        Assert.Equal("Saved " + path, Notice);
        // Marks the history saved, so only the edit made before Load below counts as unsaved.
        Assert.True(EditorSceneController.StateHistory.IsSaved);

        // With a save path the level is written there at once; once the file is gone, Save asks again.
        File.Delete(path);
        // Not waited on: the task stays pending on the dialog while the test answers it directly.
        Wrap(EditorCommon.Save());
        Assert.NotNull(FileDialog.Waiting);
        FileDialog.Answer(path);
        Host.Run(2);
        Assert.True(File.Exists(path));
        // The file exists again, so this save writes straight to it and opens no dialog.
        Wrap(EditorCommon.Save());
        Host.Run(2);
        Assert.Null(FileDialog.Waiting);
        Assert.Equal("Saved level.rqe", Notice);

        // Unsaved changes ask first: keeping them stops the load, dropping them goes on.
        EditorSceneController.State.EditingChart.Events.Clear();
        EditorCommon.Load();
        Host.Run(2);
        Tap("Submit");
        Assert.Null(FileDialog.Waiting);
        Assert.Empty(EditorSceneController.State.EditingChart.Events);
        EditorCommon.Load();
        Host.Run(2);
        // Discard goes on to the file dialog, which the next frames open.
        Host.FindAll<Button>().Single(b => b.name == "Discard").OnSubmit(null);
        Host.Run(2);
        FileDialog.Answer(path);
        // The load finishes over several frames, so the test waits for its notice instead of a
        // fixed count.
        Assert.True(Host.RunUntil(() => Notice == "Loaded level.rqe"));
        // The two events are the coin and the level end that were saved before the chart was
        // cleared.
        Assert.Equal(2, EditorSceneController.State.EditingChart.Events.Count);
        // A loaded file also becomes the path later saves go to.
        Assert.Equal(path, EditorSceneController.StateHistory.SavePath);

        string zip = Path.Combine(_dir, "level.rqzip");
        Answer(Wrap(EditorCommon.ExportLevel()), zip);
        Assert.Equal("Exported level.rqzip", Notice);
        using var archive = ZipFile.OpenRead(zip);
        // The level entry is named after the archive: level.rqzip holds level.rql.
        var exported = CustomLevelProto.Parser.ParseFrom(archive.GetEntry("level.rql").Open());
        // The stats count the constructor's single coin event and its two checkpoints.
        Assert.Equal((1, 2), (exported.Stats.CoinCount, exported.Stats.CheckpointCount));
    }

    /// <summary>
    /// Adapts a plain Task for Answer&lt;T&gt;; Wait inside the continuation rethrows a failure as
    /// AggregateException, so the wrapped task faults too.
    /// </summary>
    private static Task<int> Wrap(Task task) => task.ContinueWith(t => { t.Wait(); return 0; });

    [Fact]
    public void TheCameraPansZoomsWarpsAndStaysInTheLevel()
    {
        // A drag keeps the grabbed point under the pointer.
        Host.SetInput("Point", new Vector2(900, 700));
        Host.Step();
        // The world point under the pointer before the button goes down.
        Vector3 grabbed = Camera.main.ScreenToWorldPoint(new Vector3(900, 700, 1));
        // The drag: the button is held while the pointer moves 200 left and 50 down.
        Host.SetInput("Click", 1);
        Host.Step();
        Host.SetInput("Point", new Vector2(700, 650));
        Host.Step();
        Host.SetInput("Click", 0);
        Host.Step();
        // Only x is compared, to one decimal place.
        Assert.Equal(grabbed.x, Camera.main.ScreenToWorldPoint(new Vector3(700, 650, 1)).x, 1);

        // Twelve notches up, then two seconds to settle, leave the zoom ratio at 3.
        for (int i = 0; i < 12; i++)
        {
            Tap("ScrollWheel", Vector2.up);
        }
        Host.RunSeconds(2);
        Assert.Equal(3, PixelCamera.editorZoomRatio, 3);

        EditorCameraController.WarpToCheckpoint(0);
        Host.RunSeconds(0.5f);
        // Checkpoint 0 is beat 4, x 512; the warp puts the camera 0.4 of the camera width to its
        // right, the same offset Reset gives below.
        Assert.Equal(512 + PixelCamera.cameraSize.x * 0.4f, CameraPosition.x, 1);
        // Index -1 with true is expected at 1536, halfway between the last checkpoint's x 1024 and
        // the end's x 2048.
        EditorCameraController.WarpToCheckpoint(-1, true);
        Host.RunSeconds(0.5f);
        Assert.Equal((1024 + 16 * 128) / 2f, CameraPosition.x, 1);
        // Only two checkpoints exist, so index 2 gives a notice that counts from 1, and the camera
        // does not move.
        EditorCameraController.WarpToCheckpoint(2);
        Host.RunSeconds(0.5f);
        Assert.Equal("There is no checkpoint 3", Notice);
        Assert.Equal((1024 + 16 * 128) / 2f, CameraPosition.x, 1);

        // The right stick pans until the level's end plus 16 beats and 100.
        Host.SetInput("RightStick", Vector2.right);
        // Four seconds reach the limit: 32 beats × 128 + 100 = 4196.
        Host.RunSeconds(4);
        Host.SetInput("RightStick", Vector2.zero);
        Assert.Equal(32 * 128 + 100, CameraPosition.x, 1);

        // The virtual cursor at the left edge pans left.
        Host.SetInput("Cursor", -Vector2.right);
        Host.RunSeconds(1.5f);
        Host.SetInput("Cursor", Vector2.zero);
        // Pushing the cursor enables it, and its x stops at 0.
        Assert.True(EditorVirtualCursorController.Enabled);
        Assert.Equal(0, EditorVirtualCursorController.Position.x);
        // One more second at the edge moves the camera between 400 and 1100 units left of that
        // limit.
        Host.RunSeconds(1);
        Assert.InRange(CameraPosition.x, 32 * 128 + 100 - 1100, 32 * 128 + 100 - 400);

        // As at the start, the second reset has the new zoom's camera size; the mouse takes over from the cursor.
        Host.SetInput("Point", new Vector2(900, 500));
        Host.Step();
        EditorCameraController.Reset();
        EditorCameraController.Reset();
        Assert.Equal(new Vector3(PixelCamera.cameraSize.x * 0.4f, PixelCamera.cameraSize.y * 0.2f, 0), CameraPosition);
        EditorSceneController.SetEditMode(false);
        Host.Step();
        Assert.Equal(-1, PixelCamera.editorZoomRatio);
    }

    [Fact]
    public void TheContextMenuShowsItsItemsAndRunsTheOneClicked()
    {
        var clicked = new List<string>();
        // Three items whose callbacks record their own label; only "Gone" is disabled.
        var datas = new[] { "Cut", "A much longer label", "Gone" }.Select(t => new EditorContextMenuItem.Data { Text = t, Callback = () => clicked.Add(t), Disabled = t == "Gone" }).ToList();
        var menu = Host.FindAll<EditorContextMenu>().Single();
        // Passing true also finds the inactive items, so pooled items beyond the three shown are
        // included.
        var items = menu.GetComponentsInChildren<EditorContextMenuItem>(true);
        EditorContextMenu.Show(new Vector2(900, 500), datas);
        Assert.True(EditorContextMenu.Showing);
        // The fourth item stays hidden because only three datas were given.
        Assert.Equal(new[] { true, true, true, false }, items.Take(4).Select(i => i.gameObject.activeSelf));
        Assert.Equal(Color.gray, items[2].Text.color);
        // The expected width is built from the longest label's 19 characters: 19 × 18 + 40 = 382.
        Assert.Equal(19 * 18 + 40, ((RectTransform)menu.transform).sizeDelta.x);

        // Clicking the disabled item runs nothing.
        items[2].OnPointerClick(null);
        Assert.Empty(clicked);
        // While StartTransition(1) is in effect, a click on an enabled item is ignored as well;
        // after StartTransition(0) input goes through again.
        MenuSceneController.StartTransition(1);
        items[0].OnPointerClick(null);
        Assert.Empty(clicked);
        MenuSceneController.StartTransition(0);
        // A submit acts like a click: it runs the callback and closes the menu.
        items[1].OnSubmit(null);
        Assert.Equal(new[] { "A much longer label" }, clicked);
        Assert.False(EditorContextMenu.Showing);

        // Near the right and bottom edges it opens to the left and upwards.
        EditorContextMenu.Show(new Vector2(1900, 20), datas);
        // With pivot (1, 0) the point is the menu's bottom-right corner; at (100, 1000) pivot (0,
        // 1) makes it the top-left corner.
        Assert.Equal(new Vector2(1, 0), ((RectTransform)menu.transform).pivot);
        EditorContextMenu.Show(new Vector2(100, 1000), datas);
        Assert.Equal(new Vector2(0, 1), ((RectTransform)menu.transform).pivot);
    }

    [Fact]
    public void TheWaveformShowsTheVisibleMusicAndRedrawsOnlyWhenThatOrTheClipChanges()
    {
        // The scene's only MeshRenderer; its material's texture holds the waveform.
        var texture = (Texture2D)Host.FindAll<MeshRenderer>().Single().sharedMaterial.mainTexture;
        // GetPixelData gives a view of the texture's own bytes, so later reads see each redraw and
        // the write below reaches the texture.
        var pixels = texture.GetPixelData<byte>(0);
        // With no clip loaded every byte is 0.
        Assert.All(Enumerable.Range(0, pixels.Length), i => Assert.Equal(0, pixels[i]));

        var music = EditorSceneController.State.Music;
        music.Clip = Answer(EditorCommon.LoadMusic(), Wav("song.wav", 4)).Value.Clip;
        EditorSceneController.State.Music = music;
        Host.Run(2);
        // The index of the first pixel in the middle row, at one byte a pixel.
        int middle = texture.height / 2 * texture.width;
        // Beat 0 is at x 0: the columns left of it are before the music and stay clear.
        float width = Mathf.CeilToInt(PixelCamera.cameraSize.x * 2);
        float left = Host.FindAll<AudioDisplay>().Single().transform.position.x - width / 2;
        // Beat 0 is world x 0, so its column is its share of the span from the left edge: a span
        // of 1000 starting at -250 on a 1920-wide texture puts it at column 480.
        int beat0 = Mathf.RoundToInt(-left / width * texture.width);
        // Ten columns before beat 0 there is no music and the row stays clear; ten columns after
        // it, the loud square wave reaches 255.
        Assert.Equal(0, pixels[middle + beat0 - 10]);
        Assert.Equal(255, pixels[middle + beat0 + 10]);
        // Another clip at the same rate is drawn anew over the same view.
        var drawn = pixels.ToArray();
        music.Clip = Answer(EditorCommon.LoadMusic(), Wav("quiet.wav", 4, 2000)).Value.Clip;
        EditorSceneController.State.Music = music;
        Host.Run(2);
        // The quieter wave changes the bytes, so the new clip was drawn.
        Assert.NotEqual(drawn, pixels.ToArray());

        // A byte written by hand survives two idle frames, so nothing redraws while the view and
        // the clip stay the same; panning then redraws over it.
        pixels[middle] = 7;
        Host.Run(2);
        Assert.Equal(7, pixels[middle]);
        Host.SetInput("RightStick", Vector2.right);
        Host.Run(2);
        Host.SetInput("RightStick", Vector2.zero);
        Assert.NotEqual(7, pixels[middle]);

        // A narrower screen resizes the texture; Screen.width is put back before any further
        // frame, so the width of 1280 still stands.
        Screen.width = 1280;
        Host.Run(2);
        Screen.width = 1920;
        Assert.Equal(1280, texture.width);

        EditorSceneController.SetEditMode(false);
        // Out of edit mode the display object is deactivated.
        Assert.False(Host.FindAll<AudioDisplay>().Single().gameObject.activeSelf);
    }

    [Fact]
    public void TheTimingLinesDragPastAPixelTintAndFade()
    {
        var beatLine = Host.FindAll<AudioDisplayBeatLine>().Single();
        var image = beatLine.GetComponent<RawImage>();
        var drags = new List<float>();
        // Records the pointer x of each drag the line passes on.
        beatLine.Drag = e => drags.Add(e.position.x);
        // After thirty frames the idle first-beat line is red.
        Host.Run(30);
        Assert.Equal(new Color(1, 0, 0, 1), image.color);

        Host.SetInput("Point", new Vector2(700, 100));
        Host.Step();
        // Hovering turns it magenta.
        Assert.Equal(new Color(1, 0, 1, 1), image.color);
        Host.SetInput("Click", 1);
        Host.Run(2);
        // A move of one pixel with the button down is no drag yet, though the pressed line turns
        // cyan.
        Host.SetInput("Point", new Vector2(701, 100));
        Host.Run(2);
        Assert.Empty(drags);
        Assert.Equal(new Color(0, 1, 1, 1), image.color);

        // Hiding mid-drag keeps the line taking the pointer until it is let go.
        beatLine.Hide();
        // After Hide the drag still arrives, at the pointer's x of 720.
        Host.SetInput("Point", new Vector2(720, 100));
        Host.Run(2);
        Assert.Equal(720, drags.Last());
        Host.SetInput("Click", 0);
        Host.Step();
        Assert.False(beatLine.Dragging);
        // 0.4 s after release the hidden line is fully transparent and no longer blocks raycasts.
        Host.RunSeconds(0.4f);
        Assert.Equal(0, image.color.a);
        Assert.False(beatLine.GetComponent<CanvasGroup>().blocksRaycasts);

        // A line that is not the first beat is shown again at 300 and flashed.
        beatLine.FirstBeat = false;
        beatLine.FadingIn = true;
        beatLine.Show(300);
        beatLine.Flash();
        Host.RunSeconds(0.2f);
        // 0.2 s in, the flash is part-way faded, with alpha between 0.2 and 0.5.
        Assert.InRange(beatLine.GetComponentsInChildren<RawImage>().First(r => r.name == "Flash").color.a, 0.2f, 0.5f);
        Host.SetInput("Point", new Vector2(0, 0));
        Host.RunSeconds(0.2f);
        // With the pointer away, a plain beat line is white at 0.6 alpha, and a measure beat is
        // opaque white.
        Assert.Equal(new Color(1, 1, 1, 0.6f), image.color);
        beatLine.MeasureBeat = true;
        Host.Step();
        Assert.Equal(Color.white, image.color);

        var positionLine = Host.FindAll<AudioDisplayLine>().Single();
        Host.SetInput("Point", new Vector2(1200, 100));
        Host.Step();
        // Hovering the position line turns it green.
        Assert.Equal(new Color(0, 1, 0), positionLine.GetComponent<RawImage>().color);
    }
}
