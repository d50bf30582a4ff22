using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Template
{
    /// <summary>
    /// Leaves the scene it belongs to: Close loads the scene set as the way back.
    /// </summary>
    public class SceneController : MonoBehaviour
    {
        [SerializeField] private SceneField CloseScene;

        public void Close()
        {
            ASceneController.LoadSceneAsync(CloseScene);
        }
    }
}
