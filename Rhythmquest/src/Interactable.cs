using System;
using System.Collections.Generic;
using System.Linq;
using TorvaLix;
using UnityEngine;

/// <summary>
/// A level object the player acts on at its interaction beats. The run hands each action to the
/// object whose beat it hits (HandleInput), plays the scheduled sounds (PlayScheduledSounds), and
/// the camera updates the objects in view.
/// </summary>
public abstract class Interactable : MonoBehaviour
{
    public enum SoundType
    {
        Jump,
        CueJump,
        MultiHit1,
        MultiHit2,
        MultiHit3,
        CueAttack,
    }

    /// <summary>
    /// Seconds of music either side of an interaction beat in which an action still reaches it.
    /// </summary>
    public const float kTimingWindow = 0.12f;

    private static readonly List<Interactable> _all = new List<Interactable>();

    /// <summary>
    /// Beats already hit since the last pool init or respawn: each takes one action.
    /// </summary>
    private readonly HashSet<float> _hitBeats = new HashSet<float>();

    [NonSerialized]
    public InteractionCallback Callback;

    public static IEnumerable<Interactable> All => _all.ToList();

    public virtual int JumpPresses => 0;

    public virtual int AttackPresses => 0;

    public virtual int AttackPressesCombined => 0;

    public virtual int Coins => 0;

    public abstract (float, InteractionCallback.ActionType)[] InteractionBeats();

    protected abstract (float, SoundType)[] SoundSchedule();

    protected abstract (float, SoundType)[] CueSoundSchedule();

    public abstract bool CanInteract(InteractionCallback.ActionType actionType, bool ignoreJumpRestriction);

    protected abstract void Interact(InteractionCallback.ActionType actionType, double inputTime);

    public virtual void Despawn()
    {
    }

    public virtual void Respawn(bool instant, bool resetCoins = false)
    {
        _hitBeats.Clear();
    }

    public virtual void CameraViewUpdate()
    {
    }

    public virtual void PoolInit()
    {
        _hitBeats.Clear();
    }

    protected virtual void Awake()
    {
        _all.Add(this);
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnDestroy()
    {
        _all.Remove(this);
    }

    /// <summary>
    /// An action at inputTime (seconds into the music) goes to the nearest beat of its type within
    /// the timing window whose object can take it. False when none can.
    /// </summary>
    public static bool HandleInput(InteractionCallback.ActionType actionType, double inputTime)
    {
        Interactable target = null;
        float targetBeat = 0;
        double nearest = kTimingWindow;
        foreach (Interactable interactable in _all)
        {
            foreach ((float beat, InteractionCallback.ActionType type) in interactable.InteractionBeats())
            {
                double gap = Math.Abs(MusicController.Song.BeatToTime(beat) - inputTime);
                if (type == actionType && gap <= nearest && !interactable._hitBeats.Contains(beat) && interactable.CanInteract(actionType, false))
                {
                    target = interactable;
                    targetBeat = beat;
                    nearest = gap;
                }
            }
        }

        if (target == null)
        {
            return false;
        }

        target._hitBeats.Add(targetBeat);
        target.Interact(actionType, inputTime);
        return true;
    }

    /// <summary>
    /// With sound scheduling on, the sounds whose beats the music passed from one frame to the next
    /// play, each object's cues a beat before their beats.
    /// </summary>
    public static void PlayScheduledSounds(float fromBeat, float toBeat)
    {
        if (!GameSettings.GetBool(GameSettings.Id.SoundScheduling))
        {
            return;
        }

        foreach (Interactable interactable in All)
        {
            var sounds = interactable.SoundSchedule().Concat(interactable.CueSoundSchedule().Select(cue => (cue.Item1 - 1, cue.Item2)));
            foreach ((float beat, SoundType sound) in sounds)
            {
                if (fromBeat < beat && beat <= toBeat)
                {
                    AudioManager.PlaySound("Sfx/" + sound switch
                    {
                        SoundType.Jump => "jump",
                        SoundType.CueJump => "cue_jump",
                        SoundType.MultiHit1 => "multi_hit_1",
                        SoundType.MultiHit2 => "multi_hit_2",
                        SoundType.MultiHit3 => "multi_hit_3",
                        _ => "cue_attack",
                    });
                }
            }
        }
    }
}
