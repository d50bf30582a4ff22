namespace AlreNor.Services.DevTools.Cache
{
    /// <summary>
    /// Each value is its unit in milliseconds, so a lifetime is time * (long)unit milliseconds.
    /// </summary>
    public enum TIME_UNIT
    {
        Milliseconds = 1,
        Seconds = 1000,
        Hours = 3600000,
    }
}
