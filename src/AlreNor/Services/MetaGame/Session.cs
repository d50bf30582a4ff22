/*
 * Keeps one shared session, created on first read of Instance. Open stores the player and token,
 * and IsOpen reports whether a player is stored.
 */
namespace AlreNor.Services.MetaGame
{
    /// <summary>
    /// The logged-in player. SDK.Init opens it; requests then carry its token.
    /// </summary>
    public class Session
    {
        private static Session _instance;

        private Session() { }

        public static Session Instance
        {
            get
            {
                if (_instance == null) { _instance = new Session(); }
                return _instance;
            }
        }

        public User   User  { get; private set; }
        public string Token { get; private set; }

        /// <summary>
        /// Only User is checked: Open with a null user leaves IsOpen false, even when a token is
        /// given.
        /// </summary>
        public bool IsOpen => User != null;

        internal void Open(User user, string token)
        {
            User = user;
            Token = token;
        }
    }
}
