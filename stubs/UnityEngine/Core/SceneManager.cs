// Stands in for the Unity engine: UnityEngine.SceneManagement.SceneManager.
namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Loads the scenes registered with EngineHost.RegisterScene.
    /// </summary>
    public class SceneManager
    {
        /// <summary>
        /// Loads the scene at the start of the next frame: the objects of the current scene (not
        /// kept by DontDestroyOnLoad) are destroyed, then the scene's builder runs. The returned
        /// operation is done once the scene is built.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            EngineHost.QueueSceneLoad(sceneName, operation);
            return operation;
        }
    }
}
