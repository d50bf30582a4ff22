/*
 * Maps the app's common event names onto GameAnalytics calls. Game start and end become
 * progression events, and earned and spent resources become resource events. In-app purchase
 * successes are dropped, and every other key becomes a design event. Init creates the SDK's
 * component on a new GameObject and then initializes the SDK.
 */
namespace AlreNor.Services.ExternalServices.Analytics
{
    using System;
    using System.Collections.Generic;

    using GameAnalyticsSDK;

    using UnityEngine;

    using Event = AlreNor.Services.ExternalServices.Analytics.CommonEventName;

    public class GameAnalyticsProvider : IAnalyticsProvider
    {
        public GameAnalyticsProvider()
        {
        }

        /// <summary>GET:Indicates whether this instance is ready.</summary>
        /// <value>
        /// <c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get
            {
                // Always reports ready, without asking the SDK.
                return true;
            }
        }

        public void Init()
        {
            new GameObject("GameAnalytics").AddComponent<GameAnalytics>();
            GameAnalytics.Initialize();
        }

        public void SendEvent(string key, Dictionary<string, object> parameters)
        {
            // Requires "progression01". "progression02" is optional and is passed as null when
            // absent.
            if (String.Equals(key, Event.StartGame))
            {
                GameAnalytics.NewProgressionEvent(
                    GAProgressionStatus.Start,
                    parameters["progression01"].ToString(),
                    parameters.ContainsKey("progression02") ? parameters["progression02"].ToString() : null);
            }
            else if (String.Equals(key, Event.EndGame))
            {
                // Requires "status" as a string. Only "fail" gives a Fail status; any other value
                // counts as Complete. Score defaults to 0, and Convert accepts an int or a numeric
                // string.
                bool isFail = ((string)parameters["status"]).Equals("fail");
                int score = 0;
                if (parameters.ContainsKey("score"))
                {
                    score = Convert.ToInt32(parameters["score"]);
                }
                GameAnalytics.NewProgressionEvent(
                    isFail ? GAProgressionStatus.Fail : GAProgressionStatus.Complete,
                    parameters["progression01"].ToString(),
                    parameters.ContainsKey("progression02") ? parameters["progression02"].ToString() : null,
                    null,
                    score);
            }
            else if (String.Equals(key, Event.InAppTransactionSucceeded))
            {
                // Purchase successes are not sent to this provider.
                return;
            }
            else if (String.Equals(key, Event.EarnedResources) || String.Equals(key, Event.SpentResources))
            {
                // Earned maps to Source and spent maps to Sink. "name", "itemType" and "itemId"
                // must be strings, and "amount" must be a boxed float.
                GameAnalytics.NewResourceEvent(
                    String.Equals(key, Event.EarnedResources) ? GAResourceFlowType.Source : GAResourceFlowType.Sink,
                    (string)parameters["name"],
                    (float)parameters["amount"],
                    (string)parameters["itemType"],
                    (string)parameters["itemId"]);
            }
            else
            {
                // Design events take "value" as a boxed float, defaulting to 1.0 when absent.
                GameAnalytics.NewDesignEvent(key, parameters.ContainsKey("value") ? (float)parameters["value"] : 1.0f);
            }
        }
    }
}
