namespace AlreNor.Services.Security
{
    /// <summary>
    /// Proof that an action went through, such as a rewarded ad that rewarded the player.
    /// </summary>
    public class ActionToken
    {
        public ACTION_ID ActionId { get; private set; }
        public string Token { get; private set; }

        public ActionToken(ACTION_ID actionId, string token)
        {
            ActionId = actionId;
            Token = token;
        }
    }
}
