// Stand-in for the engine's UnityEngine.SceneManagement (the engine is not rebuilt here): additive loads of the
// scene contents that the host registered (Engine.RegisterScene), unloads, and an object's scene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneName);
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Engine.UnloadScene(sceneName);
            return new AsyncOperation { isDone = true };
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            go.sceneName = scene.name;
        }
    }
}
