/*
 * Forwards analytics events to the Facebook SDK as app events. A colon-separated key becomes an
 * event name plus extra parameters, and an optional numeric "value" is pulled out as the event's
 * value to sum.
 */
using AlreNor.Tools;
using AlreNor.Tools.Facebook;
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    using System;

    using Facebook.Unity;

    public class FacebookAnalytics : IAnalyticsProvider
    {
        public FacebookAnalytics()
        {
        }

        /// <summary>GET:Indicates whether this instance is ready.</summary>
        /// <value>
        /// <c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get
            {
                // Ready only once the Facebook SDK reports it has been initialized.
                return FB.IsInitialized;
            }
        }

        public void Init()
        {
            FbWraper.Init();
        }

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            bool withoutValue = false;
            float eventValue = 0.0f;

            // A key like "level:5:hard" gives event "level" with name="5" and key2="hard"; these
            // entries are written into the caller's dictionary in place.
            string[] keys = key.Split(':');
            string eventName = keys[0];
            if (parameters == null)
            {
                withoutValue = true;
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

            if (parameters.ContainsKey("value"))
            {
                // The unboxing cast needs a boxed float. "value" is removed so it is sent only as
                // the value to sum, not repeated as a parameter.
                eventValue = (float)parameters["value"];
                parameters.Remove("value");
            }
            else
            {
                withoutValue = true;
            }

            if (withoutValue)
            {
                // With no "value", a null value to sum is logged, so the event carries parameters
                // only.
                FB.LogAppEvent(eventName, null, parameters);
            }
            else
            {
                FB.LogAppEvent(eventName, eventValue, parameters);
            }
        }
    }
}
