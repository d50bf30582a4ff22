/*
 * Reports to all five analytics providers when the consent popup is shown and which consent the
 * user chose, each as a named event with a small parameter dictionary.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class GDPREvents
    {
        /// <summary>
        /// ToString of these members is what gets sent, so "ACCEPTED" or "DENIED" appears in the
        /// "consent" parameter.
        /// </summary>
        public enum CONSENT_TYPE
        {
            UNKNOWN,
            ACCEPTED,
            DENIED
        }

        public static void GDPRPopupShow(bool isCustom, string location)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
            {
                { "custom", isCustom },
                { "location", location }
            };
            // The event name has no colon, so providers that split keys on ':' send it unchanged.
            AnalyticsCenter.SendEvent("GDPR popup show", dict, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        }

        public static void GDPRStatusChanged(CONSENT_TYPE type, bool isCustom, string location)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
            {
                { "consent", type.ToString() },
                { "custom", isCustom },
                { "location", location }
            };
            AnalyticsCenter.SendEvent("GDPR popup consent", dict, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        }
    }
}
