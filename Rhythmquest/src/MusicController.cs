using UnityEngine;

/// <summary>
/// The level's music and the beat it is at: beat 0 falls at the music's start time, then one beat
/// every 60/BPM seconds of music. Each frame the scheduled sounds up to the new beat play.
/// </summary>
public class MusicController : MonoBehaviour
{
    /// <summary>
    /// The level's timing: where beats fall in the music.
    /// </summary>
    public class SongTiming
    {
        public float Bpm = 120;
        public float StartTime;

        public float BeatToTime(float beat) => StartTime + beat * 60 / Bpm;

        public float TimeToBeat(double time) => (float)((time - StartTime) * Bpm / 60);
    }

    /// <summary>
    /// A respawn holds still, then the player walks back, then the music plays again from two
    /// beats before the checkpoint.
    /// </summary>
    private const float kRespawnHoldTime = 0.5f;
    private const float kRespawnWalkTime = 0.5f;
    private const float kLeadInBeats = 2;

    private static MusicController _instance;

    private AudioSource _source;
    private float _lastBeat;
    private float _respawnTimeLeft;
    private float _respawnBeat;

    public static SongTiming Song { get; private set; } = new SongTiming();

    public static float TargetMusicSpeed { get; set; } = 1;

    public static bool Initialized { get; private set; }

    public static bool Respawning => _instance._respawnTimeLeft > 0;

    public static float RespawnHoldTime => kRespawnHoldTime;

    public static float RespawnWalkTime => kRespawnWalkTime;

    public static bool IsPlaying => _instance._source.isPlaying;

    /// <summary>
    /// Seconds into the music.
    /// </summary>
    public static float CurrentTime => _instance._source.time;

    public static float CurrentBeat() => Song.TimeToBeat(CurrentTime);

    public static void Load(EditorState.MusicData music)
    {
        Song = new SongTiming { Bpm = music.Bpm > 0 ? music.Bpm : 120, StartTime = music.MusicStartTime };
        _instance._source.clip = music.Clip;
        Initialized = true;
    }

    public static void PlayFrom(float beat)
    {
        _instance._source.time = Mathf.Max(0, Song.BeatToTime(beat - kLeadInBeats));
        _instance._source.pitch = TargetMusicSpeed;
        _instance._source.Play();
        _instance._lastBeat = CurrentBeat();
    }

    /// <summary>
    /// Stops the music for the respawn; it plays again from the beat once the respawn is over, or
    /// at once for an instant one.
    /// </summary>
    public static void Respawn(float beat, bool instant)
    {
        StopMusic();
        _instance._respawnBeat = beat;
        _instance._respawnTimeLeft = instant ? 0 : kRespawnHoldTime + kRespawnWalkTime;
        if (instant)
        {
            PlayFrom(beat);
        }
    }

    public static void StopMusic()
    {
        _instance._source.Pause();
    }

    protected virtual void Awake()
    {
        _instance = this;
        _source = GetComponent<AudioSource>();
        Initialized = false;
    }

    protected virtual void Update()
    {
        if (_respawnTimeLeft > 0)
        {
            _respawnTimeLeft -= Time.deltaTime;
            if (_respawnTimeLeft <= 0)
            {
                PlayFrom(_respawnBeat);
            }
            return;
        }

        if (_source.isPlaying)
        {
            float beat = CurrentBeat();
            Interactable.PlayScheduledSounds(_lastBeat, beat);
            _lastBeat = beat;
        }
    }
}
