using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame;

namespace AlreNor.Hub
{
    /// <summary>
    /// The server's answer to a login: the player and the session token.
    /// </summary>
    public class LoginResponse
    {
        public User   User  { get; private set; }
        public string Token { get; private set; }

        public LoginResponse(User user, string token)
        {
            User = user;
            Token = token;
        }
    }
}
