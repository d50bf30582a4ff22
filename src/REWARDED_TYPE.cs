/// <summary>
/// Which rewarded button UiController.CheckIfRewardedReady swaps for its loading state.
/// </summary>
public enum REWARDED_TYPE
{
    ENDGAME,
    WELCOME_BACK,
    MONEY,
    COOLDOWN
}
