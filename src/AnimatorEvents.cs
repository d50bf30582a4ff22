/*
 * Holds private methods that animation events can call by name. Each one forwards to a controller
 * or hides this object, and UnLockSkill passes the event's integer on.
 */
using UnityEngine;

public class AnimatorEvents : MonoBehaviour
{
    [SerializeField]
    private ColorController _colorController;

    [SerializeField]
    private CoinsController _coinsController;

    [SerializeField]
    private UiController _uiController;

    private void ChangeColor()
    {
        _colorController.SetColor();
    }

    private void SetActiveFalse()
    {
        gameObject.SetActive(false);
    }

    private void SkipEndGame()
    {
        _coinsController.LaunchEndGame();
    }

    private void UnLockSkill(int index)
    {
        _uiController.UnlockSkill(index);
    }
}
