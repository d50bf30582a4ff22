/*
 * Reports a shown popup to all five providers as one "show popup" event. Its "name" and "location"
 * parameters say which popup was shown and where.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class PopupEvents
    {
        public static void ShowRatingPopUp(string location)
        {
            // The rating popup is reported under the name "rating".
            ShowPopup("rating", location);
        }

        public static void ShowPopup(string name, string location)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>
            {
                { "name", name },
                { "location", location }
            };
            AnalyticsCenter.SendEvent("show popup", dict, AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        }
    }
}
