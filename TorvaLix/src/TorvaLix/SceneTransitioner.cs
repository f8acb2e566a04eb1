using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TorvaLix
{
    /// <summary>
    /// Loads scenes by name, one at a time.
    /// </summary>
    public class SceneTransitioner : MonoBehaviour
    {
        private bool _transitioning;

        private static SceneTransitioner _instance => SingletonBehavior<SceneTransitioner>.Get();

        public static bool IsTransitioning => _instance._transitioning;

        public static void Init() => SingletonBehavior<SceneTransitioner>.Get();

        /// <summary>
        /// A request while another scene is still loading is ignored.
        /// </summary>
        public static void Transition(string scene)
        {
            if (IsTransitioning)
            {
                return;
            }

            _instance._transitioning = true;
            _instance.StartCoroutine(_instance.Load(scene));
        }

        private IEnumerator Load(string scene)
        {
            yield return SceneManager.LoadSceneAsync(scene);
            _transitioning = false;
        }
    }
}
