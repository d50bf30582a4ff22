// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): there are no scene files;
// it records the scenes asked for (SceneManager.LoadedScenes) and unloads nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Done once activation is allowed (progress stops at 0.9 before, as in Unity).</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation { get; set; } = true;

        public bool isDone
        {
            get { return allowSceneActivation; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0.9f; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in record: the scenes loaded, in order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();

        public static void LoadScene(string sceneName)
        {
            Record(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Record(sceneName);
            return new AsyncOperation();
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = LoadedScenes.Count > 0 ? LoadedScenes[LoadedScenes.Count - 1] : "" };
        }

        private static void Record(string sceneName)
        {
            LoadedScenes.Add(sceneName);
            Debug.Log("Scene loaded: " + sceneName);
        }
    }
}
