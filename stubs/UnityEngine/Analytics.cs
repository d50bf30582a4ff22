// Stand-in for Unity Analytics (UnityEngine.Analytics): sends nothing; records and prints each custom
// event it receives while enabled.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        AnalyticsDisabled
    }

    public static class Analytics
    {
        public static bool enabled = true;

        /// <summary>Stand-in record: "name {key=value, ...}" for each event received while enabled.</summary>
        public static readonly List<string> Events = new List<string>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled) return AnalyticsResult.AnalyticsDisabled;
            string line = customEventName;
            if (eventData != null && eventData.Count > 0)
                line += " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Events.Add(line);
            Debug.Log("Unity Analytics: custom event " + line);
            return AnalyticsResult.Ok;
        }
    }
}
