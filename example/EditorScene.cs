// The example's editor scene: what a level is played with, the editor's camera, context menu, notices, waveform display and timing lines.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using TorvaLix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>
/// Build makes the editor scene on top of the level objects, and Report prints what has changed in
/// it since the last call.
/// </summary>
public static class EditorScene
{
    /// <summary>Stands in for the editor's timing panel, which owns the two lines: a drag moves a line to the pointer.</summary>
    public class TimingLines : MonoBehaviour
    {
        [SerializeField] private AudioDisplayBeatLine _beatLine;
        [SerializeField] private AudioDisplayLine _positionLine;

        protected virtual void Start()
        {
            // Each drag moves its line to the pointer's x.
            _beatLine.Drag = e => _beatLine.Show(e.position.x);
            _positionLine.Drag = e => _positionLine.Show(e.position.x);
            _beatLine.FirstBeat = true;
            _beatLine.FadingIn = true;
            // 700 and 1200 are the same x values that Build uses when it creates the two lines.
            _beatLine.Show(700);
            _positionLine.Show(1200);
        }
    }

    /// <summary>
    /// Makes an 8 by 100 line at (x, 100) with a 16 by 16 handle and a flash strip. The beat line
    /// type gets both children and the other type only the handle. Report finds the line by its
    /// name and reads its CanvasGroup's alpha.
    /// </summary>
    private static T Line<T>(string name, Transform canvas, float x) where T : MonoBehaviour
    {
        var line = MenuScene.Ui(name, canvas, new Vector2(x, 100), new Vector2(8, 100));
        Host.Add<RawImage>(line.gameObject);
        Host.Add<CanvasGroup>(line.gameObject);
        var handle = Host.Add<RawImage>(MenuScene.Ui("Handle", line, line.position, new Vector2(16, 16)).gameObject);
        var flash = Host.Add<RawImage>(MenuScene.Ui("Flash", line, line.position, new Vector2(8, 100)).gameObject);
        // The cast to object gives the conditional a single type, since two different anonymous
        // types never share one.
        return Host.Add<T>(line.gameObject, typeof(T) == typeof(AudioDisplayBeatLine) ? (object)new { _handle = handle, _flash = flash } : new { _handle = handle });
    }

    public static void Build()
    {
        // BuildLevel returns the camera, and the editor's camera controller goes on it.
        var camera = LevelScene.BuildLevel();
        Host.Add<EventSystem>(new GameObject("EventSystem"));
        var canvas = MenuScene.Ui("Canvas", null, new Vector2(960, 540), new Vector2(1920, 1080));
        Host.Add<Canvas>(canvas.gameObject);
        // The pixel-perfect scaler is added to the canvas and handed to the camera controller.
        Host.Add<EditorCameraController>(camera, new { _scaler = Host.Add<PixelPerfectCanvasScaler>(canvas.gameObject) });
        Host.Add<EditorVirtualCursorController>(canvas.gameObject, new { _canvas = canvas.GetComponent<Canvas>() });
        Host.Add<EditorNotificationController>(canvas.gameObject, new { _text = MenuScene.Text("Notice", canvas) });

        var dialog = MenuScene.Ui("UnsavedChanges", canvas, new Vector2(960, 540), new Vector2(600, 300));
        MenuScene.Text("Question", dialog).text = "Drop the unsaved changes?";
        // The dialog's own Awake hides it until Show is called.
        Host.Add<EditorMenuUnsavedChanges>(dialog.gameObject, new
        {
            _discardButton = MenuScene.Button<Button>("Discard", dialog, new Vector2(860, 480), "Discard"),
            _cancelButton = MenuScene.Button<Button>("Keep", dialog, new Vector2(1060, 480), "Keep editing"),
        });

        // The menu's items are stacked down from its top left corner, 40 apart.
        var menu = MenuScene.Ui("ContextMenu", canvas, Vector2.zero, new Vector2(50, 6 * 40));
        var items = Enumerable.Range(0, 6).Select(i =>
        {
            // Item i sits at y -20 - 40i, so item 0 is at -20 and item 5 at -220.
            var item = MenuScene.Ui("Item" + i, menu, new Vector2(100, -20 - 40 * i), new Vector2(200, 40));
            Host.Add<RawImage>(item.gameObject);
            return Host.Add<EditorContextMenuItem>(item.gameObject, new { Text = MenuScene.Text("Label", item) });
        }).ToArray();
        // Dividers fall between items: divider 0 at -40 lies between item 0 at -20 and item 1 at
        // -60, so six items need five dividers.
        var dividers = Enumerable.Range(0, 5).Select(i => MenuScene.Ui("Divider" + i, menu, new Vector2(100, -40 - 40 * i), new Vector2(200, 2)).gameObject).ToArray();
        Host.Add<EditorContextMenu>(menu.gameObject, new { _items = items, _dividers = dividers, _uiCanvas = canvas });

        var waveform = new GameObject("Waveform");
        Host.Add<MeshRenderer>(waveform);
        // Report reads this renderer with Single, which throws if the scene holds any other
        // MeshRenderer.
        Host.Add<AudioDisplay>(waveform);
        var beatLine = Line<AudioDisplayBeatLine>("BeatLine", canvas, 700);
        var positionLine = Line<AudioDisplayLine>("PositionLine", canvas, 1200);
        Host.Add<TimingLines>(new GameObject("TimingLines"), new { _beatLine = beatLine, _positionLine = positionLine });
        Host.Add<EditorSceneController>(new GameObject("Editor"));
    }

    /// <summary>What changed in the editor: the camera, the edit mode, the waveform, the timing lines, and the texts shown (the context menu's greyed items marked).</summary>
    public static void Report()
    {
        var changes = new List<string>();
        var camera = Camera.main;
        MenuScene.Show("camera", $"camera {camera.transform.position.xy()}  zoom {camera.GetComponent<PixelPerfectCamera>().editorZoomRatio:0.00}  {(EditorSceneController.EditMode ? "editing" : "previewing")}", true, changes);
        var waveform = Host.FindAll<MeshRenderer>().Single().sharedMaterial.mainTexture as Texture2D;
        // Counts the columns whose byte in the middle row is not zero. For a 512 by 128 texture,
        // that row starts at index 64 * 512 = 32768. Without a texture the count is 0.
        int columns = waveform == null ? 0 : Enumerable.Range(0, waveform.width).Count(x => waveform.GetPixelData<byte>(0)[(waveform.height / 2) * waveform.width + x] > 0);
        MenuScene.Show("waveform", $"waveform: {columns} columns drawn", GameObject.Find("Waveform") != null, changes);
        // Lines are found by name among the RawImages, and First throws if either one is missing.
        foreach (var line in new[] { "BeatLine", "PositionLine" }.Select(n => Host.FindAll<RawImage>().First(r => r.name == n)))
        {
            // A line is reported hidden when its CanvasGroup alpha is 0.
            MenuScene.Show(line, $"{line.name}: x {line.transform.position.x:0}, colour {line.color}", line.GetComponent<CanvasGroup>().alpha > 0, changes);
        }
        foreach (var text in Host.FindAll<TMP_Text>())
        {
            // Only an exact match with Color.gray counts as greyed.
            string grey = text.color == Color.gray ? " (greyed)" : "";
            // A text without a parent gets an empty prefix.
            MenuScene.Show(text, $"{text.transform.parent?.name}/{text.name}: {MenuScene.Plain(text.text)}{grey}", MenuScene.Visible(text) && text.text != "", changes);
        }
        changes.ForEach(Console.WriteLine);
    }
}
