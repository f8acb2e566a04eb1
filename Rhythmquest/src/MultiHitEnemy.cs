/*
 * Runs an enemy that takes three attack hits, one on each of its first three Beats, and moves its
 * root to the position of the next pending beat after every hit but the last. Interact moves
 * _nextHitIndex forward, swaps the sprite and starts a flash; then CameraViewUpdate slides
 * _spriteParent to the new spot and emits trail particles through MultiHitEnemyParticles. Despawn
 * and Respawn cancel running tweens and the flash, and they set the hit index. Respawn skips hits
 * before the current checkpoint. Both also register or clear an input helper per beat. Sprite,
 * diamond and particle choices come from each hit beat's color, and two helper sprites preview the
 * later hit spots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorvaLix;
using static BeatColors.FlowPluse;

public class MultiHitEnemy : Interactable, IEditorHighlightable, IEditorEventData, IPoolable, ITimedInteractable
{
    public LevelGeneratorPoolManager.PrefabType PrefabType => LevelGeneratorPoolManager.PrefabType.MultiHitEnemy;
    public LevelGenerator.EventData[] EditorData { get; set; }

    [SerializeField] private GameObject _deathEffectPrefab;

    [SerializeField] private Transform _spriteParent;

    [SerializeField] private SpriteRenderer _sprite;
    [SerializeField] private SpriteRenderer _helper1;
    [SerializeField] private SpriteRenderer _helper2;

    [SerializeField] private Sprite[] _sprites;

    [SerializeField] private SpriteRenderer _offbeatDiamond;
    [SerializeField] private SpriteRenderer _offbeatDiamondHelper1;
    [SerializeField] private SpriteRenderer _offbeatDiamondHelper2;

    [SerializeField] private Sprite[] _diamondSprites;

    /// <summary>
    /// Filled in Awake with the main sprite and both helpers; this is what editor highlighting
    /// sees.
    /// </summary>
    private SpriteRenderer[] _renderers;
    Renderer[] IEditorHighlightable.Renderers => _renderers;

    /// <summary>
    /// Units per second, scaled in CameraViewUpdate by Time.deltaTime and the music speed.
    /// </summary>
    const float kTravelSpeed = 1500f;

    /// <summary>
    /// One beat per hit; indices 0 to 2 are read directly throughout, so at least three entries are
    /// required.
    /// </summary>
    [NonSerialized] public float[] Beats;
    /// <summary>
    /// Indexed by hit like Beats, and compared with the OffbeatDiamondBeat setting to decide which
    /// diamonds show.
    /// </summary>
    [NonSerialized] public bool[] Offbeats;
    /// <summary>
    /// Switches to the alternate sprite and particle rows, halves the trail spacing and raises the
    /// diamonds from 12 to 20.
    /// </summary>
    [NonSerialized] public bool Eighth;

    /// <summary>
    /// Index into Beats of the next hit expected; Despawn and the final hit leave it at
    /// Beats.Length.
    /// </summary>
    private int _nextHitIndex;
    /// <summary>
    /// Float form of the hit index for the bobbing motion; a non-instant Respawn tweens it down to
    /// 0 so the bob reference blends between beats.
    /// </summary>
    private float _nextHitIndexVisual;

    private MaterialPropertyBlock _propertyBlock;

    /// <summary>
    /// Cleared after the first real kill, so later kills pass false to TriggerCoin until a Respawn
    /// with resetCoins sets it again.
    /// </summary>
    private bool _hasCoin = true;

    /// <summary>
    /// True while the sprite slides from where it was hit toward the next hit position.
    /// </summary>
    private bool _traveling;

    /// <summary>
    /// -1 means no tween is running; every path that cancels a tween sets the id back to -1.
    /// </summary>
    private int _tweenId = -1;
    private int _nextHitTweenId = -1;

    /// <summary>
    /// Time the fade-in began; UpdateColor ramps alpha from here over RespawnHoldTime, and -1 puts
    /// the start one second before level load.
    /// </summary>
    private float _fadeInStartTime = -1;

    private IEnumerator _flashCoroutine;

    /// <summary>
    /// Where the next trail particle is placed; it follows the sliding sprite in fixed steps.
    /// </summary>
    private Vector2 _emitPosition;

    /// <summary>
    /// Read fresh each time so a change to EnemySpacing applies at once; with spacing 0 the sprite
    /// sits 33 right of and 10 above the root.
    /// </summary>
    private Vector3 _spriteOffset => new(33 + GameSettings.GetInt(GameSettings.Id.EnemySpacing), 10);

    public Vector3 TimingTextPosition => _sprite.transform.position;
    
    /// <summary>
    /// Beats that are also jump beats count as combined presses instead; for example, if only
    /// Beats[1] is a jump beat, this gives 2 and the combined count gives 1.
    /// </summary>
    public override int AttackPresses => Beats.Count(b => !LevelController.Stats.JumpBeatSet.Contains(b));
    public override int AttackPressesCombined => Beats.Count(b => LevelController.Stats.JumpBeatSet.Contains(b));
    
    public override int Coins => 1;
    /// <summary>
    /// One Attack interaction per hit beat, in hit order.
    /// </summary>
    public override (float, InteractionCallback.ActionType)[] InteractionBeats() => new []
    {
        (Beats[0], InteractionCallback.ActionType.Attack),
        (Beats[1], InteractionCallback.ActionType.Attack),
        (Beats[2], InteractionCallback.ActionType.Attack),
    };

    protected override (float, SoundType)[] SoundSchedule() => new []
    {
        (Beats[0], SoundType.MultiHit1),
        (Beats[1], SoundType.MultiHit2),
        (Beats[2], SoundType.MultiHit3),
    };
    protected override (float, SoundType)[] CueSoundSchedule() => new []
    {
        (Beats[0], SoundType.CueAttack),
        (Beats[1], SoundType.CueAttack),
        (Beats[2], SoundType.CueAttack),
    };


    /// <summary>
    /// Alpha is the time since the fade start divided by RespawnHoldTime, clamped to 0..1; with a
    /// hold of 0.5 s, 0.25 s in gives 0.5. Both helpers take _helper1's color with that alpha.
    /// </summary>
    private void UpdateColor()
    {
        var percent = Mathf.Clamp01((Time.timeSinceLevelLoad - _fadeInStartTime) / MusicController.RespawnHoldTime);

        var color = _sprite.color;
        color.a = Mathf.Clamp01(percent);
        _sprite.color = color;

        var helperColor = _helper1.color;
        helperColor.a = Mathf.Clamp01(percent);
        _helper1.color = helperColor;
        _helper2.color = helperColor;
    }

    /// <summary>
    /// Hides the enemy and consumes all hits. Setting both hit indices to Beats.Length leaves no
    /// pending beat, and CameraViewUpdate clamps that index back to the last beat.
    /// </summary>
    public override void Despawn()
    {
        base.Despawn();

        if (_flashCoroutine != null)
        {
            StopCoroutine(_flashCoroutine);
            _flashCoroutine = null;
        }

        // The flash may have been stopped while inverted, so the invert is cleared explicitly.
        _propertyBlock.SetFloat("_Invert", 0);
        _sprite.SetPropertyBlock(_propertyBlock);
        if (_tweenId != -1)
        {
            LeanTween.cancel(_tweenId);
            _tweenId = -1;
        }

        if (_nextHitTweenId != -1)
        {
            LeanTween.cancel(_nextHitTweenId);
            _nextHitTweenId = -1;
        }

        gameObject.SetActive(false);

        InputHelperDisplay.Despawn(Beats[0]);
        InputHelperDisplay.Despawn(Beats[1]);
        InputHelperDisplay.Despawn(Beats[2]);
        _nextHitIndex = Beats.Length;
        _nextHitIndexVisual = _nextHitIndex;
    }

    /// <summary>
    /// Picks the first hit whose beat is not before the checkpoint. For example, with checkpoint
    /// beat 10 and Beats {8, 12, 16} the index becomes 1, and only beats 12 and 16 get input
    /// helpers. A checkpoint past every beat still gives 2.
    /// </summary>
    public override void Respawn(bool instant, bool resetCoins = false)
    {
        if (_flashCoroutine != null)
        {
            StopCoroutine(_flashCoroutine);
            _flashCoroutine = null;
        }

        _propertyBlock.SetFloat("_Invert", 0);
        _sprite.SetPropertyBlock(_propertyBlock);
        if (resetCoins)
        {
            _hasCoin = true;
        }

        _nextHitIndex = 0;
        if (GameController.CurrentCheckpoint.Data.Beat > Beats[0]) _nextHitIndex = 1;
        if (GameController.CurrentCheckpoint.Data.Beat > Beats[1]) _nextHitIndex = 2;

        if (_tweenId != -1)
        {
            LeanTween.cancel(_tweenId);
            _tweenId = -1;
        }

        if (_nextHitTweenId != -1)
        {
            LeanTween.cancel(_nextHitTweenId);
            _nextHitTweenId = -1;
        }

        // If the enemy is still showing, it stays visible and, after RespawnHoldTime, walks back
        // to the position for the resolved hit over at most 0.25 s. Otherwise it is placed at once
        // and faded in, or shown fully if instant.
        if (!instant && gameObject.activeSelf)
        {
            _tweenId = LeanTween.move(gameObject, GetPosition(), Mathf.Min(0.25f, MusicController.RespawnWalkTime))
                .setDelay(MusicController.RespawnHoldTime).uniqueId;
            _nextHitTweenId = LeanTween.value(_nextHitIndexVisual, 0, Mathf.Min(0.25f, MusicController.RespawnWalkTime))
                .setDelay(MusicController.RespawnHoldTime).setOnUpdate((float val) => _nextHitIndexVisual = val)
                .uniqueId;
        }
        else
        {
            _nextHitIndexVisual = 0;
            _fadeInStartTime = instant ? -1 : Time.timeSinceLevelLoad;
            UpdateColor();
            UpdatePosition();
            UpdateHelpers();
            gameObject.SetActive(true);
        }

        // Runs after _nextHitIndex is set, because the main sprite and its diamond depend on the
        // pending hit.
        UpdateSprites();
        if (_nextHitIndex <= 0) InputHelperDisplay.Respawn(Beats[0]);
        if (_nextHitIndex <= 1) InputHelperDisplay.Respawn(Beats[1]);
        if (_nextHitIndex <= 2) InputHelperDisplay.Respawn(Beats[2]);

        base.Respawn(instant, resetCoins);
    }

    /// <summary>
    /// Only attacks register, and only while the object is active, so a defeated or despawned enemy
    /// ignores input.
    /// </summary>
    public override bool CanInteract(InteractionCallback.ActionType actionType, bool ignoreJumpRestriction)
    {
        return actionType == InteractionCallback.ActionType.Attack && gameObject.activeSelf;
    }

    protected override void Interact(InteractionCallback.ActionType actionType, double inputTime)
    {
        // Without scheduled sounds the hit sound plays immediately, chosen by which hit this is;
        // any index from 2 up plays the third sound.
        if (!GameSettings.GetBool(GameSettings.Id.SoundScheduling))
        {
            switch (_nextHitIndex)
            {
                case 0:
                    AudioManager.PlaySound("Sfx/multi_hit_1");
                    break;
                case 1:
                    AudioManager.PlaySound("Sfx/multi_hit_2");
                    break;
                default:
                    AudioManager.PlaySound("Sfx/multi_hit_3");
                    break;
            }
        }

        // Cancelling the respawn tweens keeps them from moving the enemy or resetting the visual
        // index after this hit.
        if (_tweenId != -1)
        {
            LeanTween.cancel(_tweenId);
            _tweenId = -1;
        }

        if (_nextHitTweenId != -1)
        {
            LeanTween.cancel(_nextHitTweenId);
            _nextHitTweenId = -1;
        }

        GameController.ScoreHit();
        // Uses the index before the increment below, so the helper for the beat just hit is the
        // one resolved.
        InputHelperDisplay.HandleHitInput(Beats[_nextHitIndex], InputHelperDisplay.InputType.Attack);

        ActionEffectController.TriggerAttackEffect(inputTime);

        _nextHitIndex++;
        _nextHitIndexVisual = _nextHitIndex;
        // Last hit: hide the enemy, end any flash with the invert cleared, spawn the death burst
        // and award the coin.
        if (_nextHitIndex >= Beats.Length)
        {
            gameObject.SetActive(false);

            if (_flashCoroutine != null)
            {
                StopCoroutine(_flashCoroutine);
                _flashCoroutine = null;
                _propertyBlock.SetFloat("_Invert", 0);
                _sprite.SetPropertyBlock(_propertyBlock);
            }

            var effect = Instantiate(_deathEffectPrefab, _sprite.transform.position, Quaternion.identity)
                .GetComponentInChildren<ParticleSystem>();

            var textureSheetAnimationModule = effect.textureSheetAnimation;

            // startFrame takes the third hit's color fraction, for example 0.3 for Blue when not
            // Eighth.
            textureSheetAnimationModule.startFrame = _particleFrame3;
            // Practice kills show a coin without awarding it and keep _hasCoin, so a later real
            // kill can still earn it.
            if (GameController.PracticeMode)
                CoinEffectController.TriggerCoin(_sprite.transform.position,
                    MusicController.Song.BeatToTime(Beats[^1]),
                    false);
            else
            {
                CoinEffectController.TriggerCoin(_sprite.transform.position,
                    MusicController.Song.BeatToTime(Beats[^1]), _hasCoin);
                _hasCoin = false;
            }
        }
        else
        {
            // Not the last hit: switch the sprite and send it toward the next hit position.
            UpdateSprites();
            _traveling = true;
            // Trail particles start from the spot where the hit landed.
            _emitPosition = _spriteParent.transform.position.xy();

            // The sprite parent's world position is saved and restored around the repositioning,
            // so the sprite stays where it was hit while the root jumps ahead; CameraViewUpdate
            // then slides it over.
            var tempPos = _spriteParent.transform.position;
            UpdatePosition();
            UpdateHelpers();
            _spriteParent.transform.position = tempPos;

            _flashCoroutine = Flash();
            StartCoroutine(_flashCoroutine);
            // Clears the bob offset so the sprite travels level.
            _sprite.transform.SetLocalPositionY(0);
        }
    }

    /// <summary>
    /// The property block is read from the sprite first, so later _Invert writes keep the sprite's
    /// other block values.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _propertyBlock = new MaterialPropertyBlock();
        _sprite.GetPropertyBlock(_propertyBlock);

        _renderers = new SpriteRenderer[] { _sprite, _helper1, _helper2 };
    }

    protected override void Start()
    {
        base.Start();
        // Each of these settings changes the colors or diamonds; OnDestroy removes the same four
        // handlers.
        GameSettings.ById[GameSettings.Id.BeatColorEnemies].Changed += OnColorChanged;
        GameSettings.ById[GameSettings.Id.BeatColorAltGreen].Changed += OnColorChanged;
        GameSettings.ById[GameSettings.Id.OffbeatDiamonds].Changed += OnColorChanged;
        GameSettings.ById[GameSettings.Id.OffbeatDiamondBeat].Changed += OnColorChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameSettings.ById[GameSettings.Id.BeatColorEnemies].Changed -= OnColorChanged;
        GameSettings.ById[GameSettings.Id.BeatColorAltGreen].Changed -= OnColorChanged;
        GameSettings.ById[GameSettings.Id.OffbeatDiamonds].Changed -= OnColorChanged;
        GameSettings.ById[GameSettings.Id.OffbeatDiamondBeat].Changed -= OnColorChanged;
    }

    /// <summary>
    /// Inactive enemies skip the refresh; Respawn and PoolInit call UpdateSprites again when they
    /// show the enemy.
    /// </summary>
    private void OnColorChanged(int value)
    {
        if (!gameObject.activeInHierarchy)
            return;
        UpdateSprites();
    }

    /// <summary>
    /// The main sprite follows the color of the pending hit's beat; an index of 3 or more leaves it
    /// unchanged. Each diamond shows only when that hit's offbeat flag matches the
    /// OffbeatDiamondBeat setting and OffbeatDiamonds is Show.All.
    /// </summary>
    private void UpdateSprites()
    {
        if (_nextHitIndex == 0)
        {
            _sprite.sprite = _sprites[_spriteIndex];
        }
        else if (_nextHitIndex == 1)
        {
            _sprite.sprite = _sprites[_sprite2Index];
        }
        else if (_nextHitIndex == 2)
        {
            _sprite.sprite = _sprites[_sprite3Index];
        }

        _helper1.sprite = _sprites[_helper1SpriteIndex];
        _helper2.sprite = _sprites[_helper2SpriteIndex];

        //offbeat diamond
        _offbeatDiamond.transform.SetLocalPositionY(Eighth ? 20 : 12);
        _offbeatDiamond.sprite = _diamondSprites[_diamondIndex];
        _offbeatDiamond.enabled = Offbeats[_nextHitIndex] == GameSettings.GetBool(GameSettings.Id.OffbeatDiamondBeat) &&
                                  (GameSettings.GetInt(GameSettings.Id.OffbeatDiamonds) == (int)Show.All);

        _offbeatDiamondHelper1.transform.SetLocalPositionY(Eighth ? 20 : 12);
        _offbeatDiamondHelper1.sprite = _diamondSprites[_helperDiamondIndex];
        // The helper diamonds also need their helper enabled, reading whatever UpdateHelpers last
        // set.
        _offbeatDiamondHelper1.enabled = _helper1.enabled &&
                                         Offbeats[1] == GameSettings.GetBool(GameSettings.Id.OffbeatDiamondBeat) &&
                                         (GameSettings.GetInt(GameSettings.Id.OffbeatDiamonds) == (int)Show.All);

        _offbeatDiamondHelper2.transform.SetLocalPositionY(Eighth ? 20 : 12);
        _offbeatDiamondHelper2.sprite = _diamondSprites[_helperDiamondIndex];
        _offbeatDiamondHelper2.enabled = _helper2.enabled &&
                                         Offbeats[2] == GameSettings.GetBool(GameSettings.Id.OffbeatDiamondBeat) &&
                                         (GameSettings.GetInt(GameSettings.Id.OffbeatDiamonds) == (int)Show.All);
    }

    /// <summary>
    /// Outside play mode it returns at once. In play it resets the per-use state to a fresh,
    /// coin-bearing enemy on its first hit.
    /// </summary>
    public override void PoolInit()
    {
        //deal with editor initialization order
        if (!Application.isPlaying)
        {
            return;
        }

        base.PoolInit();

        _nextHitIndex = 0;
        _nextHitIndexVisual = 0;
        _traveling = false;
        _hasCoin = true;
        _fadeInStartTime = -1;

        UpdateSprites();
        UpdatePosition();
        UpdateHelpers();
    }

    /// <summary>
    /// Runs each view update: fade, sprite slide and trail, then bobbing. In edit mode the root is
    /// re-placed from the current Beats every time.
    /// </summary>
    public override void CameraViewUpdate()
    {
        base.CameraViewUpdate();

        if (EditorSceneController.EditMode)
        {
            UpdatePosition();
        }

        UpdateColor();

        if (_traveling)
        {
            // For example, at music speed 1 and 60 fps the sprite moves 25 units per frame.
            _spriteParent.transform.position = Vector3.MoveTowards(_spriteParent.transform.position,
                transform.position + _spriteOffset,
                kTravelSpeed * Time.deltaTime * MusicController.TargetMusicSpeed);

            var arrowSpacing = Eighth ? 12.5f : 25f;
            // Emits whenever the gap from the last emit point reaches half the spacing, then steps
            // that point up to a full spacing toward the sprite. With spacing 25 and a 30-unit
            // gap: it emits once, steps 25, and the 5-unit gap stops the loop.
            while ((_emitPosition - _spriteParent.transform.position.xy()).magnitude >=
                   arrowSpacing * 0.5f)
            {
                // Uses the color of the hit now pending: the second beat's frame after the first
                // hit, the third beat's otherwise.
                if (_nextHitIndex == 1)
                    MultiHitEnemyParticles.Emit(_emitPosition, _particleFrame2);
                else
                    MultiHitEnemyParticles.Emit(_emitPosition, _particleFrame3);

                _emitPosition = Vector2.MoveTowards(_emitPosition,
                    _spriteParent.transform.position.xy(),
                    arrowSpacing);
            }

            // Travel ends within 1 unit of the target; until then the frame returns early and the
            // sprite does not bob.
            if ((_spriteParent.transform.position - (transform.position + _spriteOffset)).sqrMagnitude < 1)
            {
                _traveling = false;
            }
            else
            {
                UpdateHelpers();
                return;
            }
        }
        else
        {
            _spriteParent.transform.position = transform.position + _spriteOffset;
            UpdateHelpers();
        }

        //get current index
        var index1 = Mathf.Clamp(Mathf.FloorToInt(_nextHitIndexVisual), 0, Beats.Length - 1);
        var index2 = Mathf.Clamp(Mathf.FloorToInt(_nextHitIndexVisual + 1), 0, Beats.Length - 1);

        var beat1 = Beats[index1];
        var beat2 = Beats[index2];

        var delta = _nextHitIndexVisual - Mathf.Floor(_nextHitIndexVisual);
        var beat = Mathf.Lerp(beat1, beat2, delta);
        // Sine with a two-beat period that is zero on whole beats from the reference beat; half a
        // beat after it the sprite is 6 units down, and 1.5 beats after it 6 units up.
        var pulse = Mathf.Sin((MusicController.CurrentBeat() - beat) * Mathf.PI) * -6;
        _sprite.transform.SetLocalPositionY(pulse);
    }
    
    /// <summary>
    /// Places the two ghost helpers at the second and third hit positions, each bobbing on its own
    /// beat. Outside the editor they are hidden when GhostHelpers is off.
    /// </summary>
    void UpdateHelpers()
    {
        if (!EditorSceneController.EditMode && !GameSettings.GetBool(GameSettings.Id.GhostHelpers))
        {
            _helper1.enabled = false;
            _helper2.enabled = false;
            return;
        }

        var pulse1 = Mathf.Sin((MusicController.CurrentBeat() - Beats[1]) * Mathf.PI) * -6;
        var pulse2 = Mathf.Sin((MusicController.CurrentBeat() - Beats[2]) * Mathf.PI) * -6;
        _helper1.transform.position = GetPosition(1) + _spriteOffset;
        _helper2.transform.position = GetPosition(2) + _spriteOffset;
        _helper1.transform.localPosition += pulse1 * Vector3.up;
        _helper2.transform.localPosition += pulse2 * Vector3.up;

        // Visibility is only updated when not traveling, so during a slide the helpers keep their
        // earlier state; helper 1 shows only while the first hit is pending.
        if (!_traveling)
        {
            _helper1.enabled = _nextHitIndex < 1;
            _helper2.enabled = _nextHitIndex < 2;
        }
    }

    void UpdatePosition()
    {
        transform.position = GetPosition();
    }

    Vector3 GetPosition()
    {
        return GetPosition(_nextHitIndex);
    }

    /// <summary>
    /// X comes from the beat; Y is the player path height at that X, plus 15.
    /// </summary>
    Vector3 GetPosition(int hitIndex)
    {
        var xPos = LevelController.Stats.BeatToXInt(Beats[hitIndex]);
        var yPos = LevelController.Stats.XToPlayerY.Get(xPos);
        yPos += 15;
        return new Vector3(xPos, yPos, 0);
    }

    /// <summary>
    /// Toggles _Invert on and off three times, each state held for 1/60 s of real time, and ends
    /// with the invert off.
    /// </summary>
    IEnumerator Flash()
    {
        _sprite.GetPropertyBlock(_propertyBlock);
        _propertyBlock.SetFloat("_Invert", 1);
        _sprite.SetPropertyBlock(_propertyBlock);

        yield return new WaitForSecondsRealtime(0.016666668f);
        _propertyBlock.SetFloat("_Invert", 0);
        _sprite.SetPropertyBlock(_propertyBlock);
        yield return new WaitForSecondsRealtime(0.016666668f);
        _propertyBlock.SetFloat("_Invert", 1);
        _sprite.SetPropertyBlock(_propertyBlock);
        yield return new WaitForSecondsRealtime(0.016666668f);
        _propertyBlock.SetFloat("_Invert", 0);
        _sprite.SetPropertyBlock(_propertyBlock);
        yield return new WaitForSecondsRealtime(0.016666668f);
        _propertyBlock.SetFloat("_Invert", 1);
        _sprite.SetPropertyBlock(_propertyBlock);
        yield return new WaitForSecondsRealtime(0.016666668f);
        _propertyBlock.SetFloat("_Invert", 0);
        _sprite.SetPropertyBlock(_propertyBlock);
    }

    /// <summary>
    /// Maps the first beat's color to an entry in _diamondSprites; colors outside the five listed
    /// fall back by Eighth.
    /// </summary>
    int _diamondIndex => BeatColors.AdvancedEnemyColor(Beats[0]) switch
    {
        BeatColors.BeatColor.Red => 0,
        BeatColors.BeatColor.Green => 1,
        BeatColors.BeatColor.Blue => 2,
        BeatColors.BeatColor.Yellow => 3,
        BeatColors.BeatColor.AltGreen => 4,
        _ => Eighth ? 3 : 5,
    };

    /// <summary>
    /// Same mapping into the helper diamond entries, starting at 6 and also keyed on the first
    /// beat.
    /// </summary>
    int _helperDiamondIndex => BeatColors.AdvancedEnemyColor(Beats[0]) switch
    {
        BeatColors.BeatColor.Red => 6,
        BeatColors.BeatColor.Green => 7,
        BeatColors.BeatColor.Blue => 8,
        BeatColors.BeatColor.Yellow => 9,
        BeatColors.BeatColor.AltGreen => 10,
        _ => Eighth ? 9 : 11,
    };

    /// <summary>
    /// Not Eighth uses even entries 0 to 10, Eighth uses 12 to 20; the _sprite2Index and
    /// _sprite3Index tables repeat this for the second and third beats.
    /// </summary>
    int _spriteIndex => BeatColors.AdvancedEnemyColor(Beats[0]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 14 : 2,
        BeatColors.BeatColor.Green => Eighth ? 16 : 4,
        BeatColors.BeatColor.Blue => Eighth ? 18 : 6,
        BeatColors.BeatColor.Yellow => Eighth ? 12 : 8,
        BeatColors.BeatColor.AltGreen => Eighth ? 20 : 10,
        _ => Eighth ? 12 : 0,
    };

    int _sprite2Index => BeatColors.AdvancedEnemyColor(Beats[1]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 14 : 2,
        BeatColors.BeatColor.Green => Eighth ? 16 : 4,
        BeatColors.BeatColor.Blue => Eighth ? 18 : 6,
        BeatColors.BeatColor.Yellow => Eighth ? 12 : 8,
        BeatColors.BeatColor.AltGreen => Eighth ? 20 : 10,
        _ => Eighth ? 12 : 0,
    };

    int _sprite3Index => BeatColors.AdvancedEnemyColor(Beats[2]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 14 : 2,
        BeatColors.BeatColor.Green => Eighth ? 16 : 4,
        BeatColors.BeatColor.Blue => Eighth ? 18 : 6,
        BeatColors.BeatColor.Yellow => Eighth ? 12 : 8,
        BeatColors.BeatColor.AltGreen => Eighth ? 20 : 10,
        _ => Eighth ? 12 : 0,
    };

    /// <summary>
    /// Helper entries sit next to the main ones, for example Red not Eighth gives main 2 and helper
    /// 3.
    /// </summary>
    int _helper1SpriteIndex => BeatColors.AdvancedEnemyColor(Beats[1]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 15 : 3,
        BeatColors.BeatColor.Green => Eighth ? 16 : 5,
        BeatColors.BeatColor.Blue => Eighth ? 19 : 7,
        BeatColors.BeatColor.Yellow => Eighth ? 13 : 9,
        BeatColors.BeatColor.AltGreen => Eighth ? 21 : 11,
        _ => Eighth ? 13 : 1,
    };

    int _helper2SpriteIndex => BeatColors.AdvancedEnemyColor(Beats[2]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 15 : 3,
        BeatColors.BeatColor.Green => Eighth ? 16 : 5,
        BeatColors.BeatColor.Blue => Eighth ? 19 : 7,
        BeatColors.BeatColor.Yellow => Eighth ? 13 : 9,
        BeatColors.BeatColor.AltGreen => Eighth ? 21 : 11,
        _ => Eighth ? 13 : 1,
    };

    /// <summary>
    /// Fractions in tenths; MultiHitEnemyParticles multiplies by 10 to pick a particle system, so
    /// Blue with Eighth gives 0.9 and system 9.
    /// </summary>
    float _particleFrame2 => BeatColors.AdvancedEnemyColor(Beats[1]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 0.7f : 0.1f,
        BeatColors.BeatColor.Green => Eighth ? 0.8f : 0.2f,
        BeatColors.BeatColor.Blue => Eighth ? 0.9f : 0.3f,
        BeatColors.BeatColor.Yellow => Eighth ? 0.6f : 0.4f,
        BeatColors.BeatColor.AltGreen => Eighth ? 1 : 0.5f,
        _ => Eighth ? 0.6f : 0,
    };

    float _particleFrame3 => BeatColors.AdvancedEnemyColor(Beats[2]) switch
    {
        BeatColors.BeatColor.Red => Eighth ? 0.7f : 0.1f,
        BeatColors.BeatColor.Green => Eighth ? 0.8f : 0.2f,
        BeatColors.BeatColor.Blue => Eighth ? 0.9f : 0.3f,
        BeatColors.BeatColor.Yellow => Eighth ? 0.6f : 0.4f,
        BeatColors.BeatColor.AltGreen => Eighth ? 1 : 0.5f,
        _ => Eighth ? 0.6f : 0,
    };
}
