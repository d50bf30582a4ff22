using System;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;

namespace GameSession.VIP
{
    /// <summary>
    /// One claim per local calendar day, kept in DataCache as the day of the last claim.
    /// </summary>
    public static class SimpleDailyReward
    {
        private const string LAST_CLAIM_KEY = "SimpleDailyRewardLastClaim";

        public static bool CanClaimToday()
        {
            JSONNode lastClaim = DataCache.GetValue(LAST_CLAIM_KEY);
            return lastClaim == null || (string)lastClaim != Today();
        }

        public static void MarkClaimed()
        {
            DataCache.CacheValue(LAST_CLAIM_KEY, Today(), -1L);
        }

        private static string Today()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }
    }
}
