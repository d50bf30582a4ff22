namespace AlreNor.Services.Security
{
    /// <summary>
    /// Reported by name in the jailbreak status event.
    /// </summary>
    public enum SANDBOX_TYPE { NONE }
}
