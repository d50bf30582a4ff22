namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// STAGE games report progression events; any other type is reported as an endless game.
    /// </summary>
    public enum GAME_TYPE { STAGE, ENDLESS }
}
