/*
 * Loads the hub scene for the orientation chosen in the inspector when its button is clicked.
 */
using UnityEngine;
using AlreNor.Tools.Unity;

namespace AlreNor.Hub
{
public class HubAccessBehaviour : MonoBehaviour
{

    [SerializeField] private SceneField Landscape;
    [SerializeField] private SceneField Portrait;

    [SerializeField] private  HUB_CHOOSED _choosenHub;

    enum HUB_CHOOSED
    {
        landscape,
        portrait,
    }

    public void ClickOnButton()
    {
        // Portrait is the default; only landscape picks the other scene.
        string sceneName = Portrait;
        if (_choosenHub == HUB_CHOOSED.landscape)
            sceneName = Landscape;
        ASceneController.LoadSceneAsync(sceneName);
    }
}
}
