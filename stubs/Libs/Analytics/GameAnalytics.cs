// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK), an analytics service: each event it
// receives is printed and recorded as a string in GameAnalytics.Events.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Source,
        Sink
    }

    public class GameAnalytics : MonoBehaviour
    {
        /// <summary>Stand-in record: "design:..", "progression:..", "resource:.." in order.</summary>
        public static readonly List<string> Events = new List<string>();

        /// <summary>
        /// Only logs; the real SDK's Initialize starts its session with the GameAnalytics service.
        /// </summary>
        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialize");
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Record("design:" + eventName + ":" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            Record(Progression(progressionStatus, progression01, progression02, null));
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            Record(Progression(progressionStatus, progression01, progression02, progression03) + ":score=" + score);
        }

        /// <summary>
        /// Records any currency and item type; the real SDK drops resource events whose currency or
        /// item type its settings do not declare.
        /// </summary>
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Record("resource:" + flowType + ":" + currency + ":" + amount.ToString(CultureInfo.InvariantCulture) + ":" + itemType + ":" + itemId);
        }

        private static string Progression(GAProgressionStatus status, string p1, string p2, string p3)
        {
            string text = "progression:" + status + ":" + p1;
            if (p2 != null)
            {
                text += ":" + p2;
                if (p3 != null)
                {
                    text += ":" + p3;
                }
            }
            return text;
        }

        private static void Record(string text)
        {
            Debug.Log("GameAnalytics: " + text);
            Events.Add(text);
        }
    }
}
