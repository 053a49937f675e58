// Stand-in for UnityEngine.SceneManagement: one active scene, the one the host loaded; loading a scene the host doesn't have is logged and does nothing else.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive,
    }

    public struct Scene
    {
        internal string sceneName;

        /// <summary>True for the scene the host loaded.</summary>
        public bool isLoaded => sceneName != null;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            string name = EngineHost.ActiveSceneName;
            return new Scene { sceneName = string.IsNullOrEmpty(name) ? null : name };
        }

        /// <summary>The host has no scene assets: logged, nothing else.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Debug.LogWarning("Scene '" + sceneName + "' couldn't be loaded: the host has no such scene.");
        }
    }
}
