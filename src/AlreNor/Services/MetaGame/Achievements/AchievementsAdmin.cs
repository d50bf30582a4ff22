using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using Cache = AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
    /// <summary>
    /// This class contains functions for Administration.
    /// Those function might not work depending on your permission.
    /// Those function should NOT be used in production (game), but in other software, like admin software.
    /// </summary>
    public static class AchievementsAdmin
    {
        /// <summary>
        /// Pass forceReset true to bypass the cached catalogue.
        /// </summary>
        public static IPromise<AchievementsCatalogue> GetAll(bool forceReset = false)
        {
            return AchievementsSDK.GetAll(forceReset: forceReset);
        }

        public static IPromise<AchievementsCatalogue> Update(JSONObject achievementsJson)
        {
            // If this request fails, the rejection propagates and no reload happens.
            return DataLoader.GetOne<JSONObjectClass>(path: "/admin/application/module/update", json: achievementsJson, cacheIn: Cache.TIME_UNIT.Hours,
                cacheTime: 3).Then(updateResponse =>
            {
                // Force a reload so the returned catalogue reflects the update instead of a cached
                // copy; the update's own response is discarded.
                return GetAll(forceReset: true);
            });
        }
    }
}
