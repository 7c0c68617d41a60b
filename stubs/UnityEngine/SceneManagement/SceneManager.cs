// Stand-in for the engine's scene loading: no scene data exists here, so loading a scene prints
// its name and makes it the active scene.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active;

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            Debug.Log("Scene loaded: " + sceneName);
            active = new Scene { name = sceneName };
        }
    }
}
