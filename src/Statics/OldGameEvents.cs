/*
 * Sends analytics events for play sessions, resources, purchases, unlocks and menus. StartGame
 * stamps a start time that EndGame uses to report play duration. EndGame also tracks progression
 * per mode suffix: the last cleared stage, attempts at the next stage and retries of earlier
 * stages. Init loads this state lazily from DataCache, and Save writes it back after each stage
 * game. Menu timing pairs OpenMenu with CloseMenu through a per-menu timestamp table.
 */
using System;
using System.Collections.Generic;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Tools.Extensions;

namespace Statics
{
    public static class OldGameEvents
    {
        /// <summary>
        /// Cache key that Save writes and Init reads for the progression JSON.
        /// </summary>
        static string EVENTS_CACHEKEY = "EVENTS_CACHEKEY";
        static string START_GAME = "START_GAME";
        static string END_GAME = "END_GAME";
        static string EARNED_RESOURCES = "EARNED_RESOURCES";
        static string SPENT_RESOURCES = "SPENT_RESOURCES";

        /// <summary>
        /// Unscaled time of the latest StartGame; an EndGame with no prior StartGame measures from
        /// zero.
        /// </summary>
        static float gameStarted;
        static float adsStarted;
        static float adsDelta;

        static Dictionary<string, float> startMenuTime = new Dictionary<string, float>();
        /// <summary>
        /// These three stay null until Init runs, and only EndGame calls Init; numberOfRetry
        /// doubles as the already-loaded flag.
        /// </summary>
        static Dictionary<string, int> lastStageCleared;
        static Dictionary<string, int> numberOfAttempt;
        static Dictionary<int, int> numberOfRetry;

        #region Game Events
        /// <summary>
        /// Uses unscaled time so durations still count while timeScale is zero. A skin event goes
        /// out for any game type, but only STAGE games send START_GAME:modeSuffix with the stage as
        /// progression01.
        /// </summary>
        public static void StartGame(GAME_TYPE gameType, int stage = -1, string skinName=null, string modeSuffix="stage")
        {
            gameStarted = UnityEngine.Time.unscaledTime;

            if (skinName != null)
            {
                AnalyticsCenter.SendEvent("play skin:" + skinName);
            }

            if (gameType == GAME_TYPE.STAGE)
            {
                AnalyticsCenter.SendEvent(START_GAME + ":" + modeSuffix, new Dictionary<string, object>() {
                    { "progression01",  stage} });
            }
        }
        public static void EndGame(GAME_TYPE gameType, COMPLETION_STATUS status, float score, bool isBestScore, string deathItem, int stage = -1, int completion = 1, string modeSuffix="stage")
        {
            Init();

            float gameTime = UnityEngine.Time.unscaledTime - gameStarted;

            Dictionary<string, object> scoreDict = new Dictionary<string, object>() { { "value", score } };

            if (gameType == GAME_TYPE.STAGE)
            {
                AnalyticsCenter.SendEvent(END_GAME,
                                  new Dictionary<string, object>() { { "progression01", stage },
                                                                     { "status", status==COMPLETION_STATUS.FAIL?"fail":"success" },
                                                                     { "score", completion } });

                AnalyticsCenter.SendEvent(modeSuffix + " score:" + stage, scoreDict);
                if (isBestScore)
                {
                    AnalyticsCenter.SendEvent(modeSuffix +" bestscore:" + stage, scoreDict);
                }

                // Example with mode "stage", where the last cleared stage is 2 and stage 3 fails:
                // the attempt count becomes 1 and "stage attempt:3" is sent. If stage 3 then
                // completes, "stage reached:3" is sent, 3 is stored and attempts reset to 0. Later
                // plays of stage 3 or below take the retry branch.
                if (!lastStageCleared.ContainsKey(modeSuffix))
                {
                    lastStageCleared[modeSuffix] = -1;
                }

                if (lastStageCleared[modeSuffix] < stage)
                {
                    if (!numberOfAttempt.ContainsKey(modeSuffix))
                    {
                        numberOfAttempt.Add(modeSuffix, 0);
                    }
                    numberOfAttempt[modeSuffix]++;
                    AnalyticsCenter.SendEvent(modeSuffix + " attempt:" + stage, numberOfAttempt[modeSuffix]);

                    if (status == COMPLETION_STATUS.COMPLETE)
                    {
                        AnalyticsCenter.SendEvent(modeSuffix + " reached:" + stage);

                        lastStageCleared[modeSuffix] = stage;
                        numberOfAttempt[modeSuffix] = 0;
                    }
                }
                else
                {
                    // Retry counts are keyed only by stage number, so the same stage in different
                    // modes shares one count.
                    if (!numberOfRetry.ContainsKey(stage))
                    {
                        numberOfRetry.Add(stage, 1);
                    }
                    else
                    {
                        numberOfRetry[stage]++;
                    }

                    AnalyticsCenter.SendEvent(modeSuffix + " retry:" + stage, numberOfRetry[stage]);
                }

                // Saved only for stage games, because only they change progression state.
                Save();
            }
            else
            {
                AnalyticsCenter.SendEvent("endless score", scoreDict);
                if (isBestScore)
                {
                    AnalyticsCenter.SendEvent("endless bestscore", scoreDict);
                }
            }

            // Game time
            string timeStr = gameType == GAME_TYPE.STAGE ?modeSuffix+" " : "game ";
            timeStr += "time";
            // For mode "stage" and stage 4 this sends "stage time:4" and "stage time no ads:4".
            // Other game types send "game time" and "game time no ads". The no-ads value is
            // gameTime minus adsDelta.
            AnalyticsCenter.SendEvent(timeStr + (gameType == GAME_TYPE.STAGE ? ":" + stage : string.Empty), gameTime);
            timeStr += " no ads";
            AnalyticsCenter.SendEvent(timeStr + (gameType == GAME_TYPE.STAGE ? ":" + stage : string.Empty), gameTime - adsDelta);

            // deathItem must be non-null. Trim removes '(' only from the two ends.
            deathItem = deathItem.Trim('(');
            AnalyticsCenter.SendEvent("death item:" + deathItem);
        }
        /// <summary>
        /// With the default stage of -1, the second event is "stage stars:-1".
        /// </summary>
        public static void StarsCollected(int totalCount, int stageCount, int stage=-1)
        {
            AnalyticsCenter.SendEvent("stars", totalCount);
            AnalyticsCenter.SendEvent("stage stars:" + stage, stageCount);
        }
        public static void ResourcesEarned(string name, float amount, string itemType, string itemId)
        {
            Dictionary<string, object> paramValues = new Dictionary<string, object>();
            paramValues["name"] = name;
            paramValues["amount"] = amount;
            paramValues["itemType"] = itemType;
            paramValues["itemId"] = itemId;

            AnalyticsCenter.SendEvent(EARNED_RESOURCES, paramValues);
        }
        public static void ResourcesSpent(string name, float amount, string itemType, string itemId)
        {
            Dictionary<string, object> paramValues = new Dictionary<string, object>();
            paramValues["name"] = name;
            paramValues["amount"] = amount;
            paramValues["itemType"] = itemType;
            paramValues["itemId"] = itemId;

            AnalyticsCenter.SendEvent(SPENT_RESOURCES, paramValues);
        }
        public static void StartRewarded()
        {
            adsStarted = UnityEngine.Time.unscaledTime;
        }
        #endregion
        #region IAP Events

        public static void TryBuy(string item)
        {
            AnalyticsCenter.SendEvent("try buy:" + item);
        }
        public static void Bought(string item)
        {
            AnalyticsCenter.SendEvent("buy:" + item);
        }
        /// <summary>
        /// failReason is appended directly after the item with no separator.
        /// </summary>
        public static void FailBuy(string item, string failReason)
        {
            AnalyticsCenter.SendEvent("error buy:" + item + failReason);
        }
        #endregion

        #region
        public static void UnlockSkin(string skin)
        {
            AnalyticsCenter.SendEvent("unlock skin:" + skin);
        }
        public static void AchievementUnlocked(string achievement, int value)
        {
            // The value is concatenated straight after the name: achievement "speed" with value 3
            // gives "achievement unlocked:speed3".
            AnalyticsCenter.SendEvent("achievement unlocked:" + achievement + value);
        }
        #endregion
        #region Menu Events
        public static void OpenMenu(string menu)
        {
            AnalyticsCenter.SendEvent("menu open:" + menu);
            // Reopening a menu overwrites its timestamp, so CloseMenu measures from the latest
            // open.
            if (startMenuTime.ContainsKey(menu))
            {
                startMenuTime[menu] = UnityEngine.Time.unscaledTime;
            }
            else
            {
                startMenuTime.Add(menu, UnityEngine.Time.unscaledTime);
            }
        }
        public static void CloseMenu(string menu)
        {
            // Needs an earlier OpenMenu with the same name; otherwise the dictionary indexer
            // throws KeyNotFoundException.
            float openTime = UnityEngine.Time.unscaledTime - startMenuTime[menu];
            AnalyticsCenter.SendEvent("menu time:" + menu, openTime);
        }
        #endregion

        /// <summary>
        /// Runs its body once. Keys that parse as integers are retry counts per stage.
        /// lastStageCleared and numberOfAttempt may be stored as a plain number, which is applied
        /// to the "stage" mode, or as an object keyed by mode. When nothing is cached, all three
        /// dictionaries stay empty.
        /// </summary>
        static void Init()
        {
            if (numberOfRetry != null)
                return;

            numberOfRetry = new Dictionary<int, int>();
            numberOfAttempt = new Dictionary<string, int>();
            lastStageCleared = new Dictionary<string, int>();
            JSONObject json = DataCache.GetJSONObject(EVENTS_CACHEKEY);

            if (json == null)
                return;

            foreach (string key in json.Keys)
            {
                int stage;
                if (!Int32.TryParse(key, out stage))
                    continue;

                numberOfRetry.Add(stage, json[key]);
            }

            // A bare number is the single-mode layout, so it is mapped onto the "stage" key.
            if (json["lastStageCleared"].IsNumber)
            {
                lastStageCleared["stage"] = json["lastStageCleared"];
            }
            else
            {
                JSONObject jsonLastCleared = json["lastStageCleared"].AsObject;
                foreach (string key in jsonLastCleared.Keys)
                {
                    lastStageCleared[key] = jsonLastCleared[key];
                }
            }

            if (json["numberOfAttempt"].IsNumber)
            {
                numberOfAttempt["stage"] = json["numberOfAttempt"].AsInt;
            }
            else
            {
                JSONObject jsonNumAttempt = json["numberOfAttempt"].AsObject;
                foreach (string key in jsonNumAttempt.Keys)
                {
                    numberOfAttempt[key] = jsonNumAttempt[key];
                }
            }
        }
        static void Save()
        {
            // Layout: retry counts sit at the top level under stage-number strings, with
            // lastStageCleared and numberOfAttempt as objects keyed by mode. Init reads these
            // objects back through its object branch.
            JSONObject json = new JSONObject();

            foreach (var item in numberOfRetry)
            {
                json.Add(item.Key.ToString(), item.Value);
            }
            json.Add("lastStageCleared", lastStageCleared.ConvertToJSON());
            json.Add("numberOfAttempt", numberOfAttempt.ConvertToJSON());

            DataCache.CacheJSONObject(EVENTS_CACHEKEY, json);
        }
    }
}
