// Stand-in for UnityEngine.SceneManagement: scene loading by name or build index.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;
        public string name { get { return sceneName; } }
        public int buildIndex { get { return EngineHost.SceneIndex(sceneName); } }
    }

    public static class SceneManager
    {
        /// The scene is swapped at the end of the current frame.
        public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.RequestScene(sceneBuildIndex); }
        public static Scene GetActiveScene() { return new Scene { sceneName = EngineHost.activeScene }; }
    }
}
