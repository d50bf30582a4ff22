namespace AlreNor.Services.GamingCloud
{
    /// <summary>
    /// Where the SDK works: the game server's address and the environment whose data it uses.
    /// There is no built-in server: ServerUrl stays null until the host sets it.
    /// </summary>
    public static class WorkspaceSettings
    {
        public enum ENVIRONMENT
        {
            PRODUCTION,
            STAGING,
        }

        /// <summary>
        /// Base URL of the game server, e.g. "http://127.0.0.1:5000/".
        /// </summary>
        public static string ServerUrl { get; set; }

        public static ENVIRONMENT Environment { get; set; } = ENVIRONMENT.PRODUCTION;

        public static ENVIRONMENT GetEnvironment()
        {
            return Environment;
        }
    }
}
