/*
 * Each method turns one ad moment into an analytics event: it picks the event name, puts any
 * detail in a string-keyed dictionary and hands both to AnalyticsCenter.SendEvent with the
 * Providers set. AdsCenter calls AdsInitialization with FAILED when its provider throws on start,
 * and ShowInterstitial just before an end-game interstitial is displayed. When a rewarded ad is
 * asked for, it calls ShowRewarded and then, if none is ready, RewardedFailed.
 */
using System.Collections.Generic;
using AlreNor.Services.ExternalServices.Analytics;

namespace AlreNor.Services.ExternalServices.Ads
{
	/// <summary>
	/// Ad analytics events, sent through AnalyticsCenter to the same providers as the other popup
	/// and GDPR events.
	/// </summary>
	public static class AdsEvents
	{
		/// <summary>
		/// The flags are joined with |, so one send reaches all five providers; changing this set
		/// changes every ads event at once.
		/// </summary>
		const AnalyticsCenter.PROVIDERS Providers = AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS;

		public static void AdsInitialization(INIT_STATE state)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>
			{
				{ "state", state.ToString() }
			};
			AnalyticsCenter.SendEvent("ads initialization", dict, Providers);
		}

		public static void InterstitialRequestAds()
		{
			AnalyticsCenter.SendEvent("interstitial request", Providers);
		}

		/// <summary>
		/// nbRepeat goes out as the event value.
		/// </summary>
		public static void InterstitialLoadingRetry(int nbRepeat)
		{
			AnalyticsCenter.SendEvent("interstitial loading retry", nbRepeat, Providers);
		}

		public static void InterstitialFailed(string error)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>
			{
				{ "error", error }
			};
			AnalyticsCenter.SendEvent("interstitial failed", dict, Providers);
		}

		public static void ShowInterstitial()
		{
			// The name comes from the shared CommonEventName, unlike the literal names of the
			// failure and retry events.
			AnalyticsCenter.SendEvent(CommonEventName.ShowInterstitial, Providers);
		}

		public static void ShowRewarded(AD_LOCATION location)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>
			{
				{ "location", location.ToString() }
			};
			AnalyticsCenter.SendEvent(CommonEventName.ShowRewarded, dict, Providers);
		}

		public static void RewardedFailed(string error)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>
			{
				{ "error", error }
			};
			AnalyticsCenter.SendEvent("rewarded failed", dict, Providers);
		}
	}
}
