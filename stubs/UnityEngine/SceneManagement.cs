// Stand-in for UnityEngine.SceneManagement: scenes are the builders the host registered by name.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => UnityStandIn.Host.LoadSceneAtEndOfFrame(sceneName);

        /// <summary>The scene is loaded at the end of the frame, and the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => UnityStandIn.Host.LoadSceneAtEndOfFrame(sceneName);

    }
}
