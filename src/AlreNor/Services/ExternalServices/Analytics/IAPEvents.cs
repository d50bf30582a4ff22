/*
 * Reports a no-ads purchase to all five analytics providers as a single "buy no ads" event with no
 * parameter dictionary.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public class IAPEvents
    {
        public IAPEvents()
        {
        }

        public static void BuyNoAds()
        {
            AnalyticsCenter.SendEvent("buy no ads", AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        }
    }
}
