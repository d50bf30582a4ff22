using AlreNor.Services.ExternalServices.Analytics;
using RSG;

namespace AlreNor.Services.ExternalServices.Ads
{
	/// <summary>
	/// What an ad mediation adapter offers AdsCenter. Loads and shows answer through promises that
	/// the SDK's callbacks settle later.
	/// </summary>
	public interface IAdsProvider
	{
		bool IsInterstitialReady { get; }
		bool IsRewardedReady { get; }

		bool IsSDKInitialized();

		void Init(string appleId, string androidId);

		void DisplayBanner();
		void RefreshAds();
		void HideBanner();

		IPromise<bool> LoadInterstitial(bool fromExpo = false, int nbRepeat = 1);
		IPromise<bool> DisplayInterstitial();

		IPromise<bool> LoadRewarded(bool fromExpo = false, int nbRepeat = 1);

		/// <summary>
		/// Resolves with the reward token, or with null when the ad gave no reward.
		/// </summary>
		IPromise<string> DisplayRewarded();

		IPromise<bool> ShowGDPRPopUp(bool force);
		void SetGDPRConsent(GDPREvents.CONSENT_TYPE type);
		GDPREvents.CONSENT_TYPE GetGDPRConsent();
		bool CanShowPopUp();
	}
}
