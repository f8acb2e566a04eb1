using System;
using System.Collections.Generic;
using System.Linq;
using Rhythmquest;
using TorvaLix;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The level editor's scene: the level being edited, with its save history, and what the editor's
/// parts ask of the scene. It starts on a new, empty level. A press on the level (not on the UI)
/// drags the camera; a right click opens the context menu with the file actions and the switch
/// between editing and previewing, which plays the level from its start.
/// </summary>
public class EditorSceneController : MonoBehaviour
{
    private static readonly Rhythmquest.EventType[] kAttackTypes =
    {
        Rhythmquest.EventType.SingleEnemy, Rhythmquest.EventType.MovingEnemy, Rhythmquest.EventType.DoubleEnemy,
        Rhythmquest.EventType.DoubleEnemyHelper, Rhythmquest.EventType.MultiHitEnemy, Rhythmquest.EventType.MultiHitEnemyHelper,
        Rhythmquest.EventType.MultiHitEnemyEighth, Rhythmquest.EventType.MultiHitEnemyHelperEighth,
    };

    private static readonly Rhythmquest.EventType[] kJumpTypes =
    {
        Rhythmquest.EventType.NormalJump, Rhythmquest.EventType.NormalJumpUp, Rhythmquest.EventType.NormalJumpDown,
        Rhythmquest.EventType.AirJump, Rhythmquest.EventType.FlyJump,
    };

    /// <summary>
    /// The level objects the editor can highlight, wherever they are made.
    /// </summary>
    private static readonly List<IEditorHighlightable> _highlightables = new List<IEditorHighlightable>();

    private static EditorSceneController _instance;

    private readonly EditorStateHistory _history = new EditorStateHistory();

    private bool _editMode = true;

    /// <summary>
    /// Whether the editor's scene is loaded; outside it nothing is in edit mode.
    /// </summary>
    public static bool Exists => _instance != null;

    /// <summary>
    /// Editing, as opposed to previewing the level.
    /// </summary>
    public static bool EditMode => Exists && _instance._editMode;

    public static event Action<bool> EditModeChanged;

    /// <summary>
    /// The camera and the level take input while no menu is open and no scene is loading.
    /// </summary>
    public static bool CanDoMainActions => !EditorContextMenu.Showing && !SceneTransitioner.IsTransitioning;

    public static EditorStateHistory StateHistory => _instance._history;

    public static EditorState State => StateHistory.State;

    public static void RegisterHighlightable(IEditorHighlightable highlightable)
    {
        _highlightables.Add(highlightable);
    }

    public static void UnregisterHighlightable(IEditorHighlightable highlightable)
    {
        _highlightables.Remove(highlightable);
    }

    public static void SetEditMode(bool editMode)
    {
        _instance._editMode = editMode;
        if (editMode)
        {
            MusicController.StopMusic();
            RefreshLevel();
        }
        else
        {
            MusicController.Load(State.Music);
            GameController.StartLevel(State.EditingChart);
        }
        EditModeChanged?.Invoke(editMode);
    }

    /// <summary>
    /// A camera scroll or drag closes the context menu.
    /// </summary>
    public static void OnScrollStart()
    {
        EditorContextMenu.Hide();
    }

    /// <summary>
    /// Builds the level again from the state.
    /// </summary>
    public static void RefreshLevel()
    {
        LevelController.Load(State);
    }

    /// <summary>
    /// The level's figures as the browser shows them, taken from the normal chart, with each chart's
    /// coins and action rates.
    /// </summary>
    public static CustomLevelStatsProto GenerateStats()
    {
        var events = State.NormalChart.Events;
        int Count(params Rhythmquest.EventType[] types) => events.Count(e => types.Contains(e.Type));
        var jumpBeats = new HashSet<float>(events.Where(e => kJumpTypes.Contains(e.Type)).Select(e => e.Beat));

        CustomLevelDifficultyStatsProto normal = DifficultyStats(State.NormalChart);
        return new CustomLevelStatsProto
        {
            CoinCount = normal.CoinCount,
            ActionsPerSecond = normal.ActionsPerSecond,
            ActionsPerSecondHighestSection = normal.ActionsPerSecondHighestSection,
            BasicEnemyCount = Count(Rhythmquest.EventType.SingleEnemy),
            FlyingEnemyCount = Count(Rhythmquest.EventType.MovingEnemy),
            DoubleHitEnemyCount = Count(Rhythmquest.EventType.DoubleEnemy),
            MultiHitEnemyCount = Count(Rhythmquest.EventType.MultiHitEnemy),
            MultiHitEnemyEighthCount = Count(Rhythmquest.EventType.MultiHitEnemyEighth),
            // An attack on a jump's beat is pressed together with the jump.
            CombinedEnemyCount = events.Count(e => kAttackTypes.Contains(e.Type) && jumpBeats.Contains(e.Beat)),
            SpikeEnemyCount = Count(Rhythmquest.EventType.SpikeEnemy),
            CheckpointCount = State.NormalChart.Checkpoints.Count,
            NormalJumpCount = Count(Rhythmquest.EventType.NormalJump, Rhythmquest.EventType.NormalJumpUp, Rhythmquest.EventType.NormalJumpDown),
            AirJumpCount = Count(Rhythmquest.EventType.AirJump),
            FlightPathCount = Count(Rhythmquest.EventType.FlyStart),
            WaterZoneCount = Count(Rhythmquest.EventType.WaterStart),
            SpeedZoneCount = Count(Rhythmquest.EventType.SpeedStart),
            MusicLengthSeconds = State.Music.Length,
            EasyStats = DifficultyStats(State.EasyChart),
            NormalStats = normal,
            HardStats = DifficultyStats(State.HardChart),
        };
    }

    /// <summary>
    /// Coins are the coin events and the multi-hit enemies, which pay one each. An action is a jump
    /// or attack input. The rate is taken over the time from beat 0 to the last action, and per
    /// section between checkpoints for the busiest one.
    /// </summary>
    private static CustomLevelDifficultyStatsProto DifficultyStats(DifficultyChart chart)
    {
        float secondsPerBeat = State.Music.Bpm > 0 ? 60f / State.Music.Bpm : 0.5f;
        List<float> actions = chart.Events.Where(e => kAttackTypes.Contains(e.Type) || kJumpTypes.Contains(e.Type)).Select(e => e.Beat).ToList();
        float lastAction = actions.DefaultIfEmpty(0).Max();

        float highest = 0;
        List<float> bounds = chart.Checkpoints.Select(c => c.Beat).Where(b => b > 0 && b < lastAction).Append(0).Append(lastAction).OrderBy(b => b).ToList();
        for (int i = 1; i < bounds.Count; i++)
        {
            if (bounds[i] > bounds[i - 1])
            {
                int count = actions.Count(b => b >= bounds[i - 1] && (b < bounds[i] || (i == bounds.Count - 1 && b <= bounds[i])));
                highest = Mathf.Max(highest, count / ((bounds[i] - bounds[i - 1]) * secondsPerBeat));
            }
        }

        return new CustomLevelDifficultyStatsProto
        {
            CoinCount = chart.Events.Count(e => e.Type == Rhythmquest.EventType.Coin || e.Type == Rhythmquest.EventType.MultiHitEnemy || e.Type == Rhythmquest.EventType.MultiHitEnemyEighth),
            ActionsPerSecond = lastAction > 0 ? actions.Count / (lastAction * secondsPerBeat) : 0,
            ActionsPerSecondHighestSection = highest,
        };
    }

    private static List<EditorContextMenuItem.Data> MenuItems()
    {
        EditorContextMenuItem.Data Item(string key, Action callback, bool disabled = false) =>
            new EditorContextMenuItem.Data { Text = GlobalAutoLoad.Translate(key), Callback = callback, Disabled = disabled };

        return new List<EditorContextMenuItem.Data>
        {
            Item("editor_menu_save", async () => await EditorCommon.Save(), StateHistory.IsSaved && StateHistory.SavePath != null),
            Item("editor_menu_saveas", async () => await EditorCommon.SaveAs()),
            Item("editor_menu_load", EditorCommon.Load),
            Item("editor_menu_export", async () => await EditorCommon.ExportLevel()),
            Item("editor_menu_loadmusic", LoadMusic),
            Item(EditMode ? "editor_menu_preview" : "editor_menu_edit", () => SetEditMode(!EditMode)),
        };
    }

    /// <summary>
    /// The chosen music becomes the level's.
    /// </summary>
    private static async void LoadMusic()
    {
        EditorState.MusicData? music = await EditorCommon.LoadMusic();
        if (music != null)
        {
            State.Music = music.Value;
            RefreshLevel();
        }
    }

    protected virtual void Awake()
    {
        _instance = this;
        _history.InitWithState(EditorState.FromProto(new EditorStateProto(), true), null);
    }

    protected virtual void Start()
    {
        RefreshLevel();
    }

    protected virtual void Update()
    {
        GameInputActions.UIActions ui = InputSchemeManager.InputActions.UI;
        if (ui.RightClick.triggered && CanDoMainActions)
        {
            EditorContextMenu.Show(ui.Point.ReadValue<Vector2>(), MenuItems());
        }

        if (ui.Click.triggered && !EventSystem.current.IsPointerOverGameObject())
        {
            EditorCameraController.StartDrag();
        }
        else if (ui.Click.ReadValue<float>() <= 0.5f)
        {
            EditorCameraController.StopDrag();
        }
    }
}
