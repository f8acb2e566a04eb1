/*
 * Ends the level when the player crosses Beat. Each frame it converts the player's x to a beat and
 * fires Activate only on the frame that moves from before Beat to at or after it, while music is
 * initialized, not respawning and no transition runs. In practice mode that kills the player or
 * warps to checkpoint 0. In edit mode with music playing it only stops the music at Beat.
 */
using TorvaLix;
using UnityEngine;

public class LevelEnd : MonoBehaviour, IEditorHighlightable, IEditorEventData
{
    public float Beat;

    [SerializeField]
    private ParticleSystem[] _particles;

    #region IEditorEventData
    public LevelGenerator.EventData[] EditorData { get; set; }
    #endregion

    #region IEditorHighlightable
    Renderer IEditorHighlightable.Renderer => GetComponent<SpriteRenderer>();
    #endregion

    /// <summary>
    /// -1 marks that no frame has been sampled, so a player who starts past Beat does not trigger
    /// on the first frame.
    /// </summary>
    private float _previousBeat = -1;

    public void Activate()
    {
        if (GameController.PracticeMode)
        {
            if (GameSettings.GetBool(GameSettings.Id.SectionLock))
            {
                GameController.KillPlayer(false);
            }
            else
            {
                GameController.WarpToCheckpoint(0);
            }
        }
        else
        {
            foreach (ParticleSystem particle in _particles)
            {
                particle.Emit(50);
            }
            if (GameSettings.GetBool(GameSettings.Id.ScreenFlashes))
            {
                ScreenFlash.Flash(new Color(1f, 1f, 1f, .5f), .5f);
            }
            CoinUi.Bank();
            GameController.EndLevel(false);
        }
    }

    protected virtual void Awake()
    {
        EditorSceneController.RegisterHighlightable(this);
    }

    protected virtual void OnDestroy()
    {
        EditorSceneController.UnregisterHighlightable(this);
    }

    protected virtual void Update()
    {
        if (EditorSceneController.EditMode && MusicController.IsPlaying)
        {
            if (MusicController.CurrentBeat() >= Beat)
            {
                MusicController.StopMusic();
            }
            return;
        }
        float currentBeat = LevelController.Stats.XToBeat(Player.Instance.transform.position.x, false);
        if (_previousBeat >= 0f && _previousBeat < Beat && currentBeat >= Beat && MusicController.Initialized && !MusicController.Respawning && !GameController.IsTransitioning)
        {
            Activate();
        }
        // Stored every frame, so a later crossing needs the player to come back before Beat first.
        _previousBeat = currentBeat;
    }
}
