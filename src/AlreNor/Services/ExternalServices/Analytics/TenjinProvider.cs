/*
 * Unity component that forwards events to Tenjin. The SDK instance is fetched and connected in
 * Start and again whenever the app resumes. Only an event name and an optional value reach the
 * SDK.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public class TenjinProvider : MonoBehaviour, IAnalyticsProvider
    {
        public BaseTenjin TenjinInstance;

        private static readonly string API_KEY = "YOUR_TENJIN_API_KEY";

        public TenjinProvider()
        {
        }

        /// <summary>GET:Indicates whether this instance is ready.</summary>
        /// <value>
        /// <c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool IsReady
        {
            get
            {
                // Always reports ready, without checking TenjinInstance.
                return true;
            }
        }

        /// <summary>
        /// Runs from Unity's lifecycle rather than from Init, so the component must be active in a
        /// scene for TenjinInstance to be set.
        /// </summary>
        void Start()
        {
            // Get the Tenjin instance
            this.TenjinInstance = Tenjin.getInstance(API_KEY);

            // Create a list of opt in parameters
            List<string> optInParams = new List<string>()
            {
                "ip_address",
                "advertising_id",
                "developer_device_id",
                "limit_ad_tracking",
                "referrer",
                "iad",
                "os_version",
                "build_id",
                "device",
                "platform",
                "os_version_release",
                "connection_type",
                "timezone"
            };

            this.TenjinInstance.OptInParams(optInParams);

            // Let Tenjin know that the app started
            this.TenjinInstance.Connect();
        }

        /// <summary>
        /// Explicit and empty, because setup happens in Start. It can be called only through the
        /// interface.
        /// </summary>
        void IAnalyticsProvider.Init()
        {
        }

        #region IAnalyticsProvider implementation

        public void SendEvent(string key, Dictionary<string, object> parameters = null)
        {
            if (parameters != null && parameters.ContainsKey("value"))
            {
                // Only "value" is forwarded, converted to a string; all other parameters are
                // dropped.
                this.TenjinInstance.SendEvent(key, parameters["value"].ToString());
            }
            else
            {
                this.TenjinInstance.SendEvent(key);
            }
        }

        #endregion

        private void OnApplicationPause(bool pause)
        {
            // On resume (pause false) the instance is fetched again and Connect is called, so each
            // return to the foreground reconnects. Pausing does nothing.
            if (!pause)
            {
                this.TenjinInstance = Tenjin.getInstance(API_KEY);
                this.TenjinInstance.Connect();
            }
        }
    }
}
