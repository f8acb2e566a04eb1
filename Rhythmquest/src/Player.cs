using TorvaLix;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The player runs along the level with the music, at the current beat's x, on its path or in a
/// jump. Its jump and attack actions go to the level's interactables.
/// </summary>
public class Player : MonoBehaviour
{
    [SerializeField]
    private InputAction _jumpAction;

    [SerializeField]
    private InputAction _attackAction;

    private float? _jumpStartBeat;

    private float? _jumpStartOverrideBeat;

    /// <summary>
    /// Beats of jump time since the jump left: it runs at half speed in water and half again as fast
    /// in speed sections, as the jump triggers' helper dots show it.
    /// </summary>
    private float _jumpTime;

    private float _lastBeat;

    public static Player Instance { get; private set; }

    public bool IsJumpFalling => _jumpStartBeat.HasValue && _jumpTime > 0.5f;

    /// <summary>
    /// Where the next jump's arc starts, instead of the beat of its input.
    /// </summary>
    public float JumpStartOverrideBeat
    {
        set => _jumpStartOverrideBeat = value;
    }

    public bool CanJump() => !_jumpStartBeat.HasValue;

    public void Jump(bool playSound, double inputTime, bool airJump, bool onBeat)
    {
        if (playSound)
        {
            AudioManager.PlaySound("Sfx/jump");
        }
        _jumpStartBeat = _jumpStartOverrideBeat ?? MusicController.Song.TimeToBeat(inputTime);
        _jumpStartOverrideBeat = null;
        // This frame's step is added to the time from the last frame's beat.
        _jumpTime = _lastBeat - _jumpStartBeat.Value;
    }

    protected virtual void Awake()
    {
        Instance = this;
        _jumpAction.Enable();
        _attackAction.Enable();
    }

    protected virtual void Update()
    {
        if (LevelController.Stats == null)
        {
            return;
        }

        if (MusicController.IsPlaying && _jumpAction.triggered)
        {
            Interactable.HandleInput(InteractionCallback.ActionType.Jump, MusicController.CurrentTime);
        }
        if (MusicController.IsPlaying && _attackAction.triggered)
        {
            Interactable.HandleInput(InteractionCallback.ActionType.Attack, MusicController.CurrentTime);
        }

        LevelStats stats = LevelController.Stats;
        float beat = MusicController.CurrentBeat();
        float x = stats.BeatToX(beat);
        float y = stats.XToGroundY.Get(x);
        if (_jumpStartBeat.HasValue && beat >= _lastBeat)
        {
            float step = (stats.BeatToUnderwaterStartBeat.Get(beat) >= 0 ? 2 : 1) * (stats.BeatToSpeedStartBeat.Get(beat) >= 0 ? 0.6666f : 1);
            _jumpTime += (beat - _lastBeat) / step;
            float jumpY = stats.GetJumpYWithProps(_jumpStartBeat.Value, 0, _jumpTime);
            if (_jumpTime > 0.5f && jumpY <= y)
            {
                _jumpStartBeat = null;
            }
            else if (_jumpTime > 0)
            {
                y = jumpY;
            }
        }
        else
        {
            // A respawn takes the music back: the player lands where it is put.
            _jumpStartBeat = null;
        }
        _lastBeat = beat;
        transform.position = new Vector3(x, y, transform.position.z);
    }
}
