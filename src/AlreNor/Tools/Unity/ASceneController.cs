using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Tools.Unity
{
	/// <summary>
	/// Base of the behaviours that drive a scene, and the way to load another scene.
	/// </summary>
	public abstract class ASceneController : MonoBehaviour
	{
		public static void LoadSceneAsync(string sceneName)
		{
			SceneManager.LoadSceneAsync(sceneName);
		}
	}
}
