// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager): scenes are builders registered with Engine.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveSceneName };
        }

        public static void LoadSceneAsync(string sceneName)
        {
            Engine.LoadScene(sceneName);
        }
    }
}
