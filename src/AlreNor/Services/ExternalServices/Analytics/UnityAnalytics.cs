/*
 * Sends events to Unity Analytics as custom events. It splits a colon-separated key into the event
 * name and extra parameters the same way the Facebook provider does.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    using UnityEngine.Analytics;

    public class UnityAnalytics : IAnalyticsProvider
    {
        public UnityAnalytics()
        {
        }

        /// <summary>GET:Indicates whether this instance is ready.</summary>
        /// <value>
        /// <c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get
            {
                // Readiness follows Analytics.enabled; Init does no setup.
                return Analytics.enabled;
            }
        }

        public void Init()
        {
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            // "shop:coins" becomes event "shop" with name="coins", and a third segment would
            // become key2. These entries are added to the caller's dictionary.
            string[] keys = key.Split(':');
            string eventName = keys[0];
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }

            if (keys.Length > 1)
            {
                for (int i = 1; i < keys.Length; i++)
                {
                    string paramKey = "key" + i;
                    if (i == 1)
                    {
                        paramKey = "name";
                    }
                    parameters[paramKey] = keys[i];
                }
            }

            // Unlike the Facebook provider, "value" stays in the dictionary and is sent as an
            // ordinary parameter.
            Analytics.CustomEvent(eventName, parameters);
        }
    }
}
