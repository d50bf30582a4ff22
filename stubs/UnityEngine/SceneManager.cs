// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): there are no scene files;
// it records the scenes asked for (SceneManager.LoadedScenes) and unloads nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Done once activation is allowed.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;

        public bool isDone
        {
            get { return allowSceneActivation; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Stand-in record: the scenes loaded, in order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Record(sceneName);
            return new AsyncOperation();
        }

        private static void Record(string sceneName)
        {
            LoadedScenes.Add(sceneName);
            Debug.Log("Scene loaded: " + sceneName);
        }
    }
}
