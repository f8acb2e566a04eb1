using UnityEngine;

namespace TorvaLix
{
    /// <summary>
    /// Plays the music on one persistent AudioSource.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        private AudioSource _musicSource;

        private static AudioManager _instance => SingletonBehavior<AudioManager>.Get();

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

        protected virtual void Awake()
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
        }
    }
}
