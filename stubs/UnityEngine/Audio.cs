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

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public float volume { get; set; } = 1;

        /// <summary>Nothing is heard: the clip is logged.</summary>
        public void Play()
        {
            isPlaying = true;
            Debug.Log($"AudioSource '{name}' plays '{clip?.name}'" + (loop ? " (looping)" : ""));
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Debug.Log($"AudioSource '{name}' plays '{clip?.name}' once");

        public void Stop()
        {
            if (isPlaying)
            {
                Debug.Log($"AudioSource '{name}' stops '{clip?.name}'");
            }
            isPlaying = false;
        }
    }

    public static class AudioSettings
    {
        /// <summary>Samples per DSP buffer at 48 kHz: the audio clock moves on in such steps.</summary>
        private const int kBufferSize = 1024;
        private const int kOutputRate = 48000;

        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        public static double dspTime => Math.Floor(Time.realtimeSinceStartupAsDouble * kOutputRate / kBufferSize) * kBufferSize / kOutputRate;

    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
