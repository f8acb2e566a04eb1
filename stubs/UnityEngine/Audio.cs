// Stand-in for Unity's audio: clips hold real samples, sources log what would be heard, the DSP clock steps in buffers.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        private float[] _data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                _data = new float[lengthSamples * channels],
            };
        }

        /// <summary>Fills data with interleaved samples from the sample offset on.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            int count = Math.Min(data.Length, _data.Length - start);
            Array.Copy(_data, start, data, 0, Math.Max(0, count));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, _data, start, Math.Min(data.Length, _data.Length - start));
            return true;
        }
    }

    /// <summary>The play position runs with the host's clock; nothing is heard, what plays is logged.</summary>
    public class AudioSource : Behaviour
    {
        private bool _playing;
        private float _time;
        private double _playedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;

        /// <summary>A clip that is not looped stops at its end.</summary>
        public bool isPlaying => _playing && (loop || clip == null || time < clip.length);

        public float time
        {
            get => _playing ? _time + (float)(Time.realtimeSinceStartupAsDouble - _playedAt) * pitch : _time;
            set
            {
                _time = value;
                _playedAt = Time.realtimeSinceStartupAsDouble;
            }
        }

        public void Play()
        {
            _playedAt = Time.realtimeSinceStartupAsDouble;
            _playing = true;
            Debug.Log($"AudioSource '{name}' plays '{clip?.name}'" + (loop ? " (looping)" : ""));
        }

        /// <summary>
        /// Only logs the clip, unlike Unity, which plays it with its volume scaled by volumeScale;
        /// here volumeScale is ignored.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Debug.Log($"AudioSource '{name}' plays '{clip?.name}' once");

        public void Pause()
        {
            _time = time;
            _playing = false;
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Debug.Log($"AudioSource '{name}' stops '{clip?.name}'");
            }
            _playing = false;
            _time = 0;
        }
    }

    public static class AudioSettings
    {
        /// <summary>Samples per DSP buffer at 48 kHz: the audio clock moves on in such steps.</summary>
        private const int kBufferSize = 1024;
        private const int kOutputRate = 48000;

        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        /// <summary>
        /// Never raised in this stub; Unity raises it when the audio output device or configuration
        /// changes.
        /// </summary>
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        /// <summary>
        /// Unity's audio clock follows the output device's real sample rate and buffer size. This
        /// one floors real time to fixed 1024-sample steps at 48 kHz, about 21 ms each.
        /// </summary>
        public static double dspTime => Math.Floor(Time.realtimeSinceStartupAsDouble * kOutputRate / kBufferSize) * kBufferSize / kOutputRate;

    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
