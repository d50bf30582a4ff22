using System.IO;

namespace AlreNor.Services.Security
{
    /// <summary>
    /// Device integrity, reported once in the jailbreak status event. A device counts as
    /// jailbroken (or rooted) when one of the files such tools install is present. No store
    /// sandbox is known on this platform.
    /// </summary>
    public static class JailBreakDetector
    {
        private static readonly string[] JAILBREAK_PATHS =
        {
            "/Applications/Cydia.app", "/Library/MobileSubstrate/MobileSubstrate.dylib", "/private/var/lib/apt",
            "/system/app/Superuser.apk", "/system/xbin/su", "/system/bin/su", "/sbin/su"
        };

        public static bool IsJailBroken()
        {
            foreach (string path in JAILBREAK_PATHS)
            {
                if (File.Exists(path) || Directory.Exists(path))
                {
                    return true;
                }
            }
            return false;
        }

        public static SANDBOX_TYPE GetSandBoxType()
        {
            return SANDBOX_TYPE.NONE;
        }
    }
}
