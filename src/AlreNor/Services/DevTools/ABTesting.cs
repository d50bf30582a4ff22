/*
 * Picks and remembers which variant of a remote A/B test config the player gets. GetMyConfig
 * fetches the test's JSON from LiveOps and settles a group index. It then saves every known group
 * through DataCache, reports the group to analytics and resolves with that group's config object.
 * One static instance holds the key-to-group map. Its constructor loads the map saved by earlier
 * runs, so a group drawn once is reused unless the server names one.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.ExternalServices.LiveOps;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using RSG;

namespace AlreNor.Services.DevTools
{
    public class ABTesting
    {
        private const string CACHE_KEY_AB_GROUP = "ABTestGroup";
        /// <summary>
        /// Maps each test key to its group index. Every resolved call writes the whole map back to
        /// the cache.
        /// </summary>
        private Dictionary<string, int> AbGroups;

        public ABTesting()
        {
            AbGroups = new Dictionary<string, int>();
            JSONObject data = DataCache.GetJSONObject(CACHE_KEY_AB_GROUP);
            if (data != null)
            {
                foreach (string key in data.Keys)
                {
                    AbGroups.Add(key, data[key]);
                }
            }
        }

        public static IPromise<JSONObject> GetMyConfig(string key)
        {
            return LiveOps.GetJsonObject(key).Then((abConfig) =>
            {
                if (abConfig == null)
                {
                    return Promise<JSONObject>.Rejected(new Exception("No data for ab " + key));
                }
                int groupId;
                // Group precedence works in three steps. A GROUP from the server other than -1
                // wins and replaces the saved one. Otherwise a saved group is kept, and otherwise
                // one is drawn. With no saved group and no CONFIGS, groupId stays 0 from the
                // failed TryGetValue, and the check below rejects.
                if (abConfig["GROUP"] != null && abConfig["GROUP"] != -1)
                {
                    groupId = abConfig["GROUP"];
                    Instance.AbGroups[key] = groupId;
                }
                else if (!Instance.AbGroups.TryGetValue(key, out groupId) && abConfig["CONFIGS"] != null)
                {
                    Random random = new Random();
                    // RANDOM_CONFIGS holds one weight per config and is used only when the two
                    // counts match; otherwise each config is equally likely. For example, weights
                    // [20, 80] give a total of 100. A rand of 30 passes the first sum of 20 and
                    // stops at 100, so the result is group 1.
                    if (abConfig.Has("RANDOM_CONFIGS") && abConfig["RANDOM_CONFIGS"].Count == abConfig["CONFIGS"].Count)
                    {
                        int total = 0;
                        JSONArray percentages = abConfig["RANDOM_CONFIGS"].AsArray;
                        for (int i = 0; i < percentages.Count; i++)
                        {
                            total += percentages[i];
                        }
                        int rand = random.Next(total);
                        total = 0;
                        for (int i = 0; i < percentages.Count; i++)
                        {
                            total += percentages[i];
                            if (total > rand)
                            {
                                groupId = i;
                                break;
                            }
                        }
                    }
                    else
                    {
                        groupId = random.Next(abConfig["CONFIGS"].Count);
                    }
                    // The drawn group is stored so later calls in this run reuse it, and so do
                    // later runs once it is saved below.
                    Instance.AbGroups[key] = groupId;
                }
                if (abConfig["CONFIGS"] == null || abConfig["CONFIGS"][groupId] == null)
                {
                    return Promise<JSONObject>.Rejected(new Exception("No configuration found for group " + groupId));
                }
                JSONObject configObject = abConfig["CONFIGS"][groupId].AsObject;
                Dictionary<string, object> tags = new Dictionary<string, object>();
                foreach (string tagKey in configObject.Keys)
                {
                    tags.Add(tagKey, configObject[tagKey].AsObject);
                }
                JSONObject newAbGroups = new JSONObject();
                foreach (KeyValuePair<string, int> pair in Instance.AbGroups)
                {
                    newAbGroups.Add(pair.Key, pair.Value);
                }
                string groupLetter = GetGroupLetter(groupId);

                // This is sent on each resolved call, not only when a group is first drawn. Group
                // 1 of key "shop" yields ABTEST_shop_B.
                AnalyticsCenter.SendEvent("ABTEST_"+key+"_"+ groupLetter, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS| AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);

                // A -1 lifetime never expires, and keepOnLogout true keeps the map out of
                // RemoveAll.
                DataCache.CacheJSONObject(CACHE_KEY_AB_GROUP, newAbGroups, -1, TIME_UNIT.Milliseconds, true);

                return Promise<JSONObject>.Resolved(configObject);
            });
        }

        /// <summary>
        /// Maps 0 to "A" and 2 to "C". Indices from 26 up are logged and fall back to "A", so their
        /// events share group A's name.
        /// </summary>
        private static string GetGroupLetter(int index)
        {
            if (index >= 26)
            {
                UnityEngine.Debug.LogError("ABTesting : Their is more than 26 groups defined in one ab test key");
                return "A";
            }
            return "ABCDEFGHIJKLMNOPQRSTUVWXYZ"[index].ToString();
        }

        /// <summary>
        /// Created when the class is first used; the constructor then reads the cache.
        /// </summary>
        private static ABTesting Instance = new ABTesting();
    }
}
