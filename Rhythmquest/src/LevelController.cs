using System.Linq;
using UnityEngine;

/// <summary>
/// The level being played or edited: its layout and where it ends, worked out from the chart, and
/// its objects, made by the level generator.
/// </summary>
public class LevelController : MonoBehaviour
{
    private static LevelController _instance;

    public static bool Exists => _instance != null;

    public static LevelStats Stats { get; private set; }

    /// <summary>
    /// The level end event's beat; without one, the chart's last beat.
    /// </summary>
    public static float EndBeat { get; private set; }

    public static void Load(EditorState state)
    {
        var events = state.EditingChart.Events;
        Stats = new LevelStats(state.EditingChart, state.Music.Bpm);
        Rhythmquest.EventDataProto end = events.FirstOrDefault(e => e.Type == Rhythmquest.EventType.LevelEnd);
        EndBeat = end?.Beat ?? events.Select(e => e.Beat).DefaultIfEmpty(0).Max();
        LevelGenerator.Generate(state.EditingChart);
    }

    protected virtual void Awake()
    {
        _instance = this;
    }

    protected virtual void OnDestroy()
    {
        Stats = null;
    }
}
