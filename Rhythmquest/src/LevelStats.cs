using System;
using System.Collections.Generic;
using System.Linq;
using Rhythmquest;
using UnityEngine;

/// <summary>
/// The level's layout, worked out from its chart: where each beat is (the player runs 128 units a
/// beat, half again as fast in speed sections), the ground's height (each ramp event raises or
/// lowers it by 16 units a step over the beat after it), the player's path (the ground, with the
/// chart's jumps), and the water and speed sections.
/// </summary>
public class LevelStats
{
    /// <summary>
    /// A value along the level, read at an x or a beat.
    /// </summary>
    public class Lookup
    {
        private readonly Func<float, float> _get;

        public Lookup(Func<float, float> get)
        {
            _get = get;
        }

        public float Get(float at) => _get(at);
    }

    public const float kUnitsPerBeat = 128;
    public const float kSpeedFactor = 1.5f;
    public const float kRampStep = 16;

    /// <summary>
    /// A jump leaves at this speed, in units per beat, and lands one beat later on level ground,
    /// 50 units up at its top.
    /// </summary>
    public const float kJumpSpeed = 200;

    private readonly float _secondsPerBeat;
    private readonly List<(float start, float end)> _speedSections;
    private readonly List<(float start, float end)> _waterSections;
    private readonly List<(float beat, float rise)> _ramps = new List<(float, float)>();
    private readonly List<(float beat, float velocity)> _jumps;

    public Lookup XToGroundY { get; }
    public Lookup XToCameraY { get; }
    public Lookup XToPlayerY { get; }

    /// <summary>
    /// The start beat of the water section holding the beat, or -1 outside water.
    /// </summary>
    public Lookup BeatToUnderwaterStartBeat { get; }

    /// <summary>
    /// The start beat of the speed section holding the beat, or -1 outside one.
    /// </summary>
    public Lookup BeatToSpeedStartBeat { get; }

    public HashSet<float> JumpBeatSet { get; }

    public LevelStats(DifficultyChart chart, float bpm)
    {
        _secondsPerBeat = bpm > 0 ? 60 / bpm : 0.5f;
        var events = chart.Events.OrderBy(e => e.Beat).ToList();
        _speedSections = Sections(events, Rhythmquest.EventType.SpeedStart, Rhythmquest.EventType.SpeedEnd);
        _waterSections = Sections(events, Rhythmquest.EventType.WaterStart, Rhythmquest.EventType.WaterEnd);
        foreach (EventDataProto e in events)
        {
            string name = e.Type.ToString();
            if (name.StartsWith("Ramp"))
            {
                _ramps.Add((e.Beat, (name.StartsWith("RampUp") ? 1 : -1) * kRampStep * (name[^1] - '0')));
            }
        }
        _jumps = events.Where(e => e.Type == Rhythmquest.EventType.NormalJump || e.Type == Rhythmquest.EventType.NormalJumpUp || e.Type == Rhythmquest.EventType.NormalJumpDown)
            .Select(e => (e.Beat, e.Type == Rhythmquest.EventType.NormalJumpUp ? 10f : e.Type == Rhythmquest.EventType.NormalJumpDown ? -10f : 0)).ToList();
        JumpBeatSet = new HashSet<float>(_jumps.Select(j => j.beat));

        XToGroundY = new Lookup(x => GroundY(XToBeat(x, false)));
        XToCameraY = XToGroundY;
        XToPlayerY = new Lookup(x => PlayerY(XToBeat(x, false)));
        BeatToUnderwaterStartBeat = new Lookup(beat => SectionStart(_waterSections, beat));
        BeatToSpeedStartBeat = new Lookup(beat => SectionStart(_speedSections, beat));
    }

    private static List<(float, float)> Sections(List<EventDataProto> events, Rhythmquest.EventType start, Rhythmquest.EventType end)
    {
        var sections = new List<(float, float)>();
        foreach (EventDataProto e in events.Where(e => e.Type == start))
        {
            EventDataProto close = events.FirstOrDefault(other => other.Type == end && other.Beat > e.Beat);
            sections.Add((e.Beat, close?.Beat ?? float.PositiveInfinity));
        }
        return sections;
    }

    private static float SectionStart(List<(float start, float end)> sections, float beat)
    {
        foreach ((float start, float end) in sections)
        {
            if (beat >= start && beat < end)
            {
                return start;
            }
        }
        return -1;
    }

    public float BeatToX(float beat)
    {
        float extra = _speedSections.Sum(s => Mathf.Max(0, Mathf.Min(beat, s.end) - s.start));
        return (beat + (kSpeedFactor - 1) * extra) * kUnitsPerBeat;
    }

    public int BeatToXInt(float beat) => Mathf.RoundToInt(BeatToX(beat));

    /// <summary>
    /// The beat at x; with clamp, never before beat 0.
    /// </summary>
    public float XToBeat(float x, bool clamp)
    {
        float low = x / (kUnitsPerBeat * kSpeedFactor);
        float high = x / kUnitsPerBeat;
        if (x < 0)
        {
            low = high;
        }
        for (int i = 0; i < 40 && low < high; i++)
        {
            float mid = (low + high) / 2;
            if (BeatToX(mid) < x)
            {
                low = mid;
            }
            else
            {
                high = mid;
            }
        }
        return clamp ? Mathf.Max(0, high) : high;
    }

    /// <summary>
    /// Seconds from beat 0 to x.
    /// </summary>
    public float XToTime(float x, bool clamp) => XToBeat(x, clamp) * _secondsPerBeat;

    /// <summary>
    /// The height of a jump from initialBeat's ground, playerX beats of jump time after it leaves,
    /// with its extra upward velocity.
    /// </summary>
    public float GetJumpYWithProps(float initialBeat, float velocity, float playerX)
    {
        return GroundY(initialBeat) + (kJumpSpeed + velocity) * playerX - kJumpSpeed * playerX * playerX;
    }

    private float GroundY(float beat) => _ramps.Sum(r => r.rise * Mathf.Clamp01(beat - r.beat));

    private float PlayerY(float beat)
    {
        foreach ((float jumpBeat, float velocity) in _jumps)
        {
            if (beat >= jumpBeat && beat < jumpBeat + 1)
            {
                return Mathf.Max(GroundY(beat), GetJumpYWithProps(jumpBeat, velocity, beat - jumpBeat));
            }
        }
        return GroundY(beat);
    }
}
