/*
 * A pooled jump obstacle that expects one jump on its interaction beat. It lists that beat as a
 * Jump action with Jump and CueJump sounds, and on a valid hit it starts the player's jump,
 * scores, and turns itself off until Respawn or PoolInit. In edit mode its helper sprites show a
 * jump arc starting at the beat. PoolInit places them when an editor scene exists, and their
 * visibility follows edit-mode events subscribed in Start and removed in OnDestroy.
 */
using TorvaLix;
using UnityEngine;

public class JumpActionEffectTrigger : Interactable, IEditorHighlightable, IEditorEventData, IPoolable, ITimedInteractable
{
    [System.NonSerialized]
    public bool IsTutorial;

    [SerializeField]
    private GameObject _helperRoot;

    [SerializeField]
    private SpriteRenderer[] _helpers;

    private bool _active = true;

    public LevelGeneratorPoolManager.PrefabType PrefabType => LevelGeneratorPoolManager.PrefabType.JumpActionEffectTrigger;

    #region IEditorEventData
    public LevelGenerator.EventData[] EditorData { get; set; }
    #endregion

    #region IEditorHighlightable
    /// <summary>
    /// With no attached editor events the highlight receives null instead of the helper sprites.
    /// </summary>
    Renderer[] IEditorHighlightable.Renderers => EditorData.Length == 0 ? null : _helpers;

    public SpriteRenderer[] HelperRenderers => _helpers;
    #endregion

    #region ITimedInteractable
    public Vector3 TimingTextPosition => transform.position;
    #endregion

    /// <summary>
    /// Tutorial instances ask for no jump presses.
    /// </summary>
    public override int JumpPresses => IsTutorial ? 0 : 1;

    public override (float, InteractionCallback.ActionType)[] InteractionBeats()
    {
        return new (float, InteractionCallback.ActionType)[] { (Callback.InteractionBeat(), InteractionCallback.ActionType.Jump) };
    }

    protected override (float, SoundType)[] SoundSchedule()
    {
        return new (float, Interactable.SoundType)[] { (Callback.InteractionBeat(), SoundType.Jump) };
    }

    protected override (float, SoundType)[] CueSoundSchedule()
    {
        return new (float, Interactable.SoundType)[] { (Callback.InteractionBeat(), SoundType.CueJump) };
    }

    public override void Despawn()
    {
        base.Despawn();
        // Clearing the flag makes CanInteract refuse until Respawn or PoolInit sets it again.
        _active = false;
        InputHelperDisplay.Despawn(Callback.InteractionBeat());
    }

    public override void Respawn(bool instant, bool resetCoins = false)
    {
        base.Respawn(instant, resetCoins);
        _active = true;
        InputHelperDisplay.Respawn(Callback.InteractionBeat());
    }

    public override bool CanInteract(InteractionCallback.ActionType actionType, bool ignoreJumpRestriction)
    {
        // Only a Jump action on an active trigger counts, and the player must be able to jump or
        // already be falling from a jump, unless the caller ignores that restriction.
        return actionType == InteractionCallback.ActionType.Jump && _active && (ignoreJumpRestriction || Player.Instance.CanJump() || Player.Instance.IsJumpFalling);
    }

    public override void CameraViewUpdate()
    {
        base.CameraViewUpdate();
        _helperRoot.SetActive(EditorSceneController.EditMode);
    }

    protected override void Start()
    {
        base.Start();
        EditorSceneController.EditModeChanged += OnEditModeChanged;
    }

    public override void PoolInit()
    {
        // Outside play mode pool setup does nothing, so the helpers are neither placed nor
        // toggled.
        if (!Application.isPlaying)
        {
            return;
        }

        base.PoolInit();

        _active = true;

        if (EditorSceneController.Exists)
        {
            UpdateHelpers();
        }

        OnEditModeChanged(EditorSceneController.EditMode);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EditorSceneController.EditModeChanged -= OnEditModeChanged;
    }

    void OnEditModeChanged(bool editMode)
    {
        _helperRoot.SetActive(editMode);
    }

    protected override void Interact(InteractionCallback.ActionType actionType, double inputTime)
    {
        // The sound plays here only when scheduling is off or in tutorials, since SoundSchedule
        // already lists a Jump sound at this beat.
        if (!GameSettings.GetBool(GameSettings.Id.SoundScheduling) || IsTutorial)
        {
            AudioManager.PlaySound("Sfx/jump");
        }

        // The override beat is set before Jump is called so that Jump can read it.
        Player.Instance.JumpStartOverrideBeat = Callback.InteractionBeat();
        Player.Instance.Jump(false, inputTime, false, true);

        GameController.ScoreHit();

        InputHelperDisplay.HandleHitInput(Callback.InteractionBeat(), InputHelperDisplay.InputType.Jump);
        ActionEffectController.TriggerJumpEffect(inputTime);

        // Deactivating after the hit keeps a second press from scoring again.
        _active = false;
    }

    void UpdateHelpers()
    {
        float initialBeat = Callback.InteractionBeat();

        float velocity = 0f;

        // Only the first editor event picks the arc: NormalJumpDown gives -10, NormalJumpUp gives
        // 10, anything else or no events gives 0.
        if (EditorData.Length > 0)
        {
            if (EditorData[0].Type == Rhythmquest.EventType.NormalJumpDown)
            {
                velocity = -10f;
            }
            else if (EditorData[0].Type == Rhythmquest.EventType.NormalJumpUp)
            {
                velocity = 10f;
            }
        }

        float beat = initialBeat;
        float playerX = 0f;

        // Each helper takes x from its own beat and y from the jump curve at playerX (0, 0.1, 0.2,
        // …) raised by 15. The beat advances 0.1 per helper, doubled underwater and scaled by
        // 0.6666 in speed sections, so both together give 0.13332.
        for (int i = 0; i < _helpers.Length; i++)
        {
            float x = LevelController.Stats.BeatToX(beat);
            float playerY = LevelController.Stats.GetJumpYWithProps(initialBeat, velocity, playerX) + 15f;

            _helpers[i].transform.position = new Vector3(x, playerY, 0);

            // A lookup result of zero or more counts as being inside that section.
            bool isUnderwater = LevelController.Stats.BeatToUnderwaterStartBeat.Get(beat) >= 0;
            bool isSpeed = LevelController.Stats.BeatToSpeedStartBeat.Get(beat) >= 0;

            float playerStep = 0.1f;
            float beatStep = 0.1f;

            if (isUnderwater)
            {
                beatStep *= 2f;
            }
            if (isSpeed)
            {
                beatStep *= 0.6666f;
            }

            playerX += playerStep;
            beat += beatStep;
        }
    }
}
