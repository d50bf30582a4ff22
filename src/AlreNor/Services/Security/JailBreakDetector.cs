namespace AlreNor.Services.Security
{
    /// <summary>
    /// Device integrity, reported once in the jailbreak status event. The game runs here on no
    /// jailbreakable device and in no store sandbox.
    /// </summary>
    public static class JailBreakDetector
    {
        public static bool IsJailBroken()
        {
            return false;
        }

        public static SANDBOX_TYPE GetSandBoxType()
        {
            return SANDBOX_TYPE.NONE;
        }
    }
}
