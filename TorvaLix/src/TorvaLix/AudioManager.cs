using UnityEngine;
using UnityEngine.Audio;

namespace TorvaLix
{
    /// <summary>
    /// Plays the music on one persistent AudioSource, through the music mixer group, and sounds
    /// from Resources on another.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private AudioSource _musicSource;

        private AudioSource _soundSource;

        private AudioMixerGroup _musicGroup;

        private static AudioManager _instance => SingletonBehavior<AudioManager>.Get();

        public static AudioMixerGroup MusicGroup => _instance._musicGroup;

        public static float MusicVolume
        {
            get => _instance._musicSource.volume;
            set => _instance._musicSource.volume = value;
        }

        public static void Init() => SingletonBehavior<AudioManager>.Get();

        /// <summary>
        /// The clip already playing carries on, so a scene that asks for the same music does not
        /// restart it.
        /// </summary>
        public static void PlayMusic(AudioClip clip, bool loop)
        {
            var source = _instance._musicSource;
            source.loop = loop;
            if (source.clip == clip && source.isPlaying)
            {
                return;
            }

            source.clip = clip;
            source.Play();
        }

        /// <summary>
        /// A game sound, by its Resources path.
        /// </summary>
        public static void PlaySound(string resourcePath)
        {
            _instance._soundSource.PlayOneShot(Resources.Load<AudioClip>(resourcePath));
        }

        /// <summary>
        /// A menu sound, by its Resources path.
        /// </summary>
        public static void PlayUi(string resourcePath, float volume = 1)
        {
            _instance._soundSource.PlayOneShot(Resources.Load<AudioClip>(resourcePath), volume);
        }

        protected virtual void Awake()
        {
            _musicGroup = new AudioMixerGroup { name = "Music" };
            _musicSource = gameObject.AddComponent<AudioSource>();
            _musicSource.outputAudioMixerGroup = _musicGroup;
            _soundSource = gameObject.AddComponent<AudioSource>();
        }
    }
}
