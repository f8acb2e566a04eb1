/*
 * Draws the waveform of the editor's current music clip onto a texture and shows it only while the
 * editor is in edit mode. Each LateUpdate it centres on InputHelperDisplay.Background and
 * stretches to the camera width. It keeps a one-byte-per-texel texture as wide as the screen, and
 * it reloads the clip's samples when the editor's clip changes. It then converts the visible world
 * x-range into sample indices for WaveformRenderer. _startSample and _endSample hold the last
 * drawn range, and -1 in _startSample forces a redraw. The native sample buffer is owned here and
 * disposed on reload and on destroy.
 */
using TorvaLix;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AudioDisplay : MonoBehaviour
{
    private int _startSample = -1;
    private int _endSample = -1;
    private AudioClip _clip;
    private Texture2D _texture;
    private MeshRenderer _renderer;
    private PixelPerfectCamera _camera;
    private float[] _samples;
    private NativeArray<float> _clipData;

    public void LoadClip(AudioClip clip)
    {
        _clip = clip;
        // A new clip is redrawn even where its visible sample range matches the old one's.
        _startSample = -1;
        if (_clip == null)
            return;

        // GetData fills interleaved samples for every channel, so the buffer is frames × channels
        // long; for example, 44100 stereo frames give 88200 floats.
        _samples = new float[_clip.samples * _clip.channels];
        _clip.GetData(_samples, 0);

        // A Persistent allocation is not freed automatically, so the previous clip's buffer is
        // released before it is replaced.
        if (_clipData.IsCreated)
            _clipData.Dispose();

        _clipData = new NativeArray<float>(_samples, Allocator.Persistent);
    }

    protected virtual void Awake()
    {
        _camera = Camera.main.GetComponent<PixelPerfectCamera>();
        _renderer = GetComponent<MeshRenderer>();
    }

    protected virtual void Start()
    {
        // Paired with the unsubscribe in OnDestroy so the static event does not call back into a
        // destroyed object.
        EditorSceneController.EditModeChanged += UpdateVisibility;
        UpdateVisibility();
    }

    protected virtual void OnDestroy()
    {
        EditorSceneController.EditModeChanged -= UpdateVisibility;
        if (_clipData.IsCreated)
            _clipData.Dispose();
    }

    protected virtual void LateUpdate()
    {
        var center = InputHelperDisplay.Background;
        transform.position = center.transform.position;

        // Covers the full view in world units, rounded up; for example, a camera half-width of 8.3
        // gives 17.
        var width = Mathf.CeilToInt(_camera.cameraSize.x * 2);
        transform.SetLocalScaleX(width);

        var pixelWidth = Screen.width;
        if (_texture == null)
        {
            // One column per screen pixel, 50 rows, single 8-bit channel, no mipmaps.
            _texture = new Texture2D(pixelWidth, 50, TextureFormat.R8, false, false)
            {
                filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp
            };
            _renderer.sharedMaterial.mainTexture = _texture;
            WaveformRenderer.Clear(_texture);
        }

        if (_texture.width != pixelWidth)
        {
            // Resizing discards the drawn contents, so the cached range is reset to force a full
            // redraw below.
            _texture.Reinitialize(pixelWidth, 50);
            _startSample = -1;
            _endSample = -1;
            WaveformRenderer.Clear(_texture);
        }

        if (EditorSceneController.State.Music.Clip != _clip)
            LoadClip(EditorSceneController.State.Music.Clip);

        if (_clip == null)
        {
            _startSample = -1;
            _endSample = -1;
            WaveformRenderer.Clear(_texture);
            return;
        }

        // Screen-edge x becomes level time, then clip time by scaling with music speed and adding
        // the start offset; for example, 2 s at speed 1 with a 0.5 s offset gives 2.5 s, or sample
        // 110250 at 44100 Hz.
        var start = LevelController.Stats.XToTime(transform.position.x - width * 0.5f, false);
        start *= MusicController.TargetMusicSpeed;
        start += EditorSceneController.State.Music.MusicStartTime;

        var end = LevelController.Stats.XToTime(transform.position.x + width * 0.5f, false);
        end *= MusicController.TargetMusicSpeed;
        end += EditorSceneController.State.Music.MusicStartTime;

        var startSample = Mathf.RoundToInt(_clip.frequency * start);
        var endSample = Mathf.RoundToInt(_clip.frequency * end);

        // avoid unnecessary computation
        if (_startSample == startSample && _endSample == endSample)
            return;

        // The range is cached before rendering, so the next frame skips work unless the view
        // moves.
        _startSample = startSample;
        _endSample = endSample;

        // A native view over the texture's own pixel buffer, so the renderer writes texels in
        // place without a copy.
        var data = _texture.GetPixelData<byte>(0);

        WaveformRenderer.Render(_texture, data, _clip, _clipData, startSample, endSample);
    }

    /// <summary>
    /// Matches the event's bool signature; the argument is ignored and EditMode is read again.
    /// </summary>
    private void UpdateVisibility(bool unused) => UpdateVisibility();

    private void UpdateVisibility() => gameObject.SetActive(EditorSceneController.EditMode);
}
