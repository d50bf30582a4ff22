/*
 * Wraps the IronSource SDK behind IAdsProvider and turns its callback events into promises that
 * callers wait on for banner loads, interstitial loads and shows, and rewarded shows. Init hooks
 * handlers onto the static IronSourceEvents events, and those handlers are what settle the
 * promises, so Init has to run before any load or display call. Each promise field tracks one
 * request at a time: a repeat call while it is pending gets the same promise back. Interstitial
 * and rewarded shows set Time.timeScale to 0 before showing. GDPR consent is passed to the SDK and
 * also cached in DataCache as an index into consentTypes.
 */
using System;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools;
using UnityEngine;
using RSG;
using AlreNor.Services.DevTools.EventListener;

namespace AlreNor.Services.ExternalServices.Ads
{
	public class IronSourceProvider : IAdsProvider
	{
		string GDPRConsentKey = "GDPRConsent";

		/// <summary>
		/// Set as the last step of Init, after every handler is registered, and read back by
		/// IsSDKInitialized.
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// Created by DisplayBanner and settled by the banner loaded or failed handlers; HideBanner
		/// waits on it while it is pending.
		/// </summary>
		private Promise<bool> bannerLoadingPrm;
		/// <summary>
		/// Settles true when the interstitial closes and false when showing it fails; it is never
		/// rejected.
		/// </summary>
		private Promise<bool> interstitialPromise;
		/// <summary>
		/// Settles true on the ready event and false on a load failure, so callers check the value
		/// rather than catching.
		/// </summary>
		private Promise<bool> interstitialLoadingPromise;

		/// <summary>
		/// Settles with rewardToken when the video closes, which stays null if no reward event
		/// came, or with null when showing fails.
		/// </summary>
		private Promise<string> rewardedShowPromise;
		private Promise<bool> rewardedLoadingPromise;
		/// <summary>
		/// Cleared by every DisplayRewarded, so a reward from an earlier video cannot carry over
		/// into the next result.
		/// </summary>
		private string rewardToken = null;

		/// <summary>
		/// The order fixes the cached consent index: UNKNOWN is 0, ACCEPTED 1 and DENIED 2.
		/// Reordering it changes what values already stored mean.
		/// </summary>
		private GDPREvents.CONSENT_TYPE[] consentTypes = new GDPREvents.CONSENT_TYPE[]{GDPREvents.CONSENT_TYPE.UNKNOWN, GDPREvents.CONSENT_TYPE.ACCEPTED, GDPREvents.CONSENT_TYPE.DENIED};

		public bool IsInterstitialReady { get { return IronSource.Agent.isInterstitialReady(); } }
		public bool IsRewardedReady { get { return IronSource.Agent.isRewardedVideoAvailable(); } }

		public bool IsSDKInitialized()
		{
			return initialized;
		}

		/// <summary>
		/// A null androidId throws before the SDK is initialized or any handler is registered.
		/// </summary>
		public void Init(string appleId, string androidId)
		{
			if (androidId == null)
			{
				throw new Exception("Missing ID for your platform");
			}

			IronSource.Agent.init (androidId, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);

			// The IronSourceEvents component forwards SDK callbacks to the static events below;
			// DontDestroyOnLoad keeps its object alive across scene loads.
			GameObject eventsObj = new GameObject ("IronSourceEvents");
			GameObject.DontDestroyOnLoad (eventsObj.AddComponent<IronSourceEvents>());

			//Add Rewarded Video Listeners
			IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
			// Handlers are added with +=, so a second Init would register a second set and every
			// event would run each handler twice.
			IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
			IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
			IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
			IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
			IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
			IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;

			//Add Interstitial Events
			IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
			IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
			IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
			IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
			IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
			IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
			IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;

			//Add Banner Listeners
			IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
			IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
			IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
			IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
			IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
			IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

			IronSource.Agent.shouldTrackNetworkState (true);

			// Initialization is reported to AdsEvents before initialized is set to true.
			AdsEvents.AdsInitialization(INIT_STATE.DONE);

			initialized = true;
		}

		public void DisplayBanner()
		{
			// Display banner on bottom of screen
			IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);

			// Each call replaces the promise, so an earlier pending banner promise is no longer
			// settled by the handlers.
			bannerLoadingPrm = new Promise<bool> ();
		}

		public void RefreshAds()
		{
			HideBanner();
			DisplayBanner();
		}

		public void HideBanner()
		{
			// While a load is pending, the hide waits until that load resolves or rejects, so a
			// banner that arrives after the request is still hidden. Otherwise it hides at once.
			if (bannerLoadingPrm != null && bannerLoadingPrm.CurState == PromiseState.Pending)
			{
				bannerLoadingPrm.Then ((res) => {
					IronSource.Agent.hideBanner();
				}).Catch ((err) => {
					IronSource.Agent.hideBanner ();
				});
			}
			else
			{
				IronSource.Agent.hideBanner();
			}
		}

		#region BANNERS

		//Invoked once the banner has loaded
		void BannerAdLoadedEvent()
		{
			Debug.Log ("IS : Banner loaded");
			// Resolve and Reject throw if the promise is already settled, so a second load
			// callback for the same promise, as when the banner reloads, is not passed on.
			if (bannerLoadingPrm.CurState == PromiseState.Pending)
				bannerLoadingPrm.Resolve (true);
		}
		//Invoked when the banner loading process has failed.
		void BannerAdLoadFailedEvent(IronSourceError error)
		{
			// The SDK error is only logged here; the rejection carries a generic exception.
			Debug.Log ("IS : Banner loaded failed " + error.ToString());
			if (bannerLoadingPrm.CurState == PromiseState.Pending)
				bannerLoadingPrm.Reject (new Exception("Failed loading banner"));
		}
		// Invoked when end user clicks on the banner ad
		void BannerAdClickedEvent()
		{
			Debug.Log ("IS : Banner Clicked");
		}
		//Notifies the presentation of a full screen content following user click
		void BannerAdScreenPresentedEvent()
		{
			Debug.Log ("IS : Banner Fullscreen after click");
		}
		//Notifies the presented screen has been dismissed
		void BannerAdScreenDismissedEvent()
		{
			Debug.Log ("IS : Banner Fullscreen after click closed");
		}
		//Invoked when the user leaves the app
		void BannerAdLeftApplicationEvent()
		{
			Debug.Log ("IS : Banner Left App");
		}

		#endregion

		#region INTERSTITIALS

		/// <summary>
		/// A pending request returns the same promise, and an ad that is already ready returns a
		/// new resolved promise with no request. Otherwise it opens a new promise, reports the
		/// attempt and asks the SDK to load. For example, fromExpo true with nbRepeat 3 reports
		/// InterstitialLoadingRetry(3), and fromExpo false reports InterstitialRequestAds.
		/// </summary>
		public IPromise<bool> LoadInterstitial(bool fromExpo = false, int nbRepeat = 1)
		{
			if (interstitialLoadingPromise != null && interstitialLoadingPromise.CurState == PromiseState.Pending)
			{
				return interstitialLoadingPromise;
			}

			if (IsInterstitialReady) {
				return Promise<bool>.Resolved (true);
			}

			interstitialLoadingPromise = new Promise<bool> ();

			if (fromExpo) {
				AdsEvents.InterstitialLoadingRetry (nbRepeat);
			} else {
				AdsEvents.InterstitialRequestAds ();
			}

			IronSource.Agent.loadInterstitial ();

			return interstitialLoadingPromise;
		}

		/// <summary>
		/// Overlapping calls share one pending promise. The game is paused through timeScale before
		/// the SDK is asked to show the ad.
		/// </summary>
		public IPromise<bool> DisplayInterstitial()
		{
			Debug.Log ("IS : Call Display");
			if (interstitialPromise != null && interstitialPromise.CurState == PromiseState.Pending)
			{
				return interstitialPromise;
			}

			interstitialPromise = new Promise<bool> ();

			Debug.Log ("IS : Start Display");
			Time.timeScale = 0;
			IronSource.Agent.showInterstitial ();

			return interstitialPromise;
		}

		/// <summary>
		/// The failure goes to AdsEvents, and any pending load promise resolves false rather than
		/// rejecting.
		/// </summary>
		void InterstitialAdLoadFailedEvent(IronSourceError error)
		{
			Debug.Log ("IS : Inter Loaded failed " + error);
			AdsEvents.InterstitialFailed (error.ToString());
			if (interstitialLoadingPromise != null && interstitialLoadingPromise.CurState == PromiseState.Pending) {
				interstitialLoadingPromise.Resolve (false);
			}
		}

		void InterstitialAdReadyEvent()
		{
			Debug.Log ("IS : Inter Ready");
			if (interstitialLoadingPromise != null && interstitialLoadingPromise.CurState == PromiseState.Pending)
			{
				interstitialLoadingPromise.Resolve(true);
			}
		}

		void InterstitialAdShowSucceededEvent()
		{
			Debug.Log ("IS : Inter Shown");
		}

		void InterstitialAdShowFailedEvent(IronSourceError error)
		{
			Debug.Log ("IS : Inter Failed " + error);
			AdsEvents.InterstitialFailed (error.ToString());

            if (interstitialPromise != null && interstitialPromise.CurState == PromiseState.Pending)
            {
                interstitialPromise.Resolve(false);
            }


            // After a failed show it asks AdsCenter to load another interstitial.
            AdsCenter.Instance.LoadInterstitial();
        }

		//Invoked when end user clicked on the interstitial ad
		void InterstitialAdClickedEvent()
		{
			Debug.Log ("IS : Inter Clicked");
		}

		void InterstitialAdClosedEvent()
		{
			Debug.Log ("IS : Inter Closed");

			if (interstitialPromise != null && interstitialPromise.CurState == PromiseState.Pending)
			{
				interstitialPromise.Resolve (true);
			}

			// Once the ad closes, the show promise resolves true and the next interstitial is
			// requested through AdsCenter.
			AdsCenter.Instance.LoadInterstitial();
		}

		void InterstitialAdOpenedEvent()
		{
		}

        #endregion

        #region NON INTERACT

        /// <summary>
        /// Unlike LoadInterstitial, no load is requested here. The new promise is settled only by
        /// RewardedVideoAvailabilityChangedEvent, with the availability the SDK reports.
        /// </summary>
        public IPromise<bool> LoadRewarded(bool fromExpo = false, int nbRepeat = 1)
        {
			if (rewardedLoadingPromise != null && rewardedLoadingPromise.CurState == PromiseState.Pending)
			{
				return rewardedLoadingPromise;
			}

			if (IsRewardedReady) {
				return Promise<bool>.Resolved (true);
			}

			rewardedLoadingPromise = new Promise<bool> ();

			return rewardedLoadingPromise;
		}

        /// <summary>
        /// Overlapping calls share one pending promise. The result is "token" if the reward event
        /// fired before the close was handled, and null otherwise.
        /// </summary>
        public IPromise<string> DisplayRewarded()
        {
			if (rewardedShowPromise != null && rewardedShowPromise.CurState == PromiseState.Pending)
			{
				return rewardedShowPromise;
			}

			rewardedShowPromise = new Promise<string> ();
			rewardToken = null;

			Time.timeScale = 0;
			IronSource.Agent.showRewardedVideo ();

			return rewardedShowPromise;
		}

		void RewardedVideoAvailabilityChangedEvent(bool available)
		{
			if (rewardedLoadingPromise != null && rewardedLoadingPromise.CurState == PromiseState.Pending)
			{
				// The reported availability becomes the load result, so false means the SDK
				// reported no video.
				rewardedLoadingPromise.Resolve(available);
			}
		}

		void RewardedVideoAdClosedEvent()
		{
			Debug.Log ("IRONSOURCE : REWARDED AD CLOSED");

			// Resolution is delayed by 0.3 s so that a reward callback arriving just after the
			// close can still set rewardToken. The delay is real-time, so it still runs while
			// timeScale is 0.
			Sequence.Create ().AddRealTimeDelay(0.3f).AddAction (() =>
			{
				if (rewardedShowPromise == null || rewardedShowPromise.CurState != PromiseState.Pending)
				{
					return;
				}

				rewardedShowPromise.Resolve (rewardToken);
			}).Run ();
		}


		void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
		{
			Debug.Log ("IRONSOURCE : REWARDED AD REWARDED");
			// Every reward sets this same fixed string; placement is not read.
			rewardToken = "token";
			// IronSourceRewardedVideo has been viewed and the user should be rewarded
		}

		void RewardedVideoAdShowFailedEvent(IronSourceError error)
		{
			Debug.Log ("IRONSOURCE : REWARDED AD SHOW FAILED");
			AdsEvents.RewardedFailed (error.ToString());
			// It resolves with null, the same result as a video that ended without a reward.
			rewardedShowPromise.Resolve (null);
		}

		void RewardedVideoAdOpenedEvent()
		{
			Debug.Log ("IRONSOURCE : REWARDED AD OPENED");
			// IronSourceRewardedVideo has been opened
		}

		void RewardedVideoAdStartedEvent()
		{
			Debug.Log ("IRONSOURCE : REWARDED AD STARTED");

			// Publishes Notif_Rewarded_Started through EventListenerCenter so subscribers learn
			// the video has begun.
			EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Started, true);
			// IronSourceRewardedVideo has been started

		}

		void RewardedVideoAdEndedEvent()
		{
			Debug.Log ("IRONSOURCE : REWARDED AD ENDED");
			// IronSourceRewardedVideo has fully finished
		}
		#endregion

		#region COMMERCIAL MODULES

		public IPromise<bool> ShowGDPRPopUp(bool force)
		{
			// No pop-up is shown; the promise is already resolved true.
			return Promise<bool>.Resolved(true);
		}

		public void SetGDPRConsent(GDPREvents.CONSENT_TYPE type)
		{
			// The SDK only gets a bool, so UNKNOWN and DENIED both send false. The cache keeps the
			// index, so for example DENIED is stored as 2.
			IronSource.Agent.setConsent(type == GDPREvents.CONSENT_TYPE.ACCEPTED);
			DataCache.CacheValue(GDPRConsentKey, Array.IndexOf(consentTypes,type));

		}


		public GDPREvents.CONSENT_TYPE GetGDPRConsent()
		{
			// With nothing cached, the default 0 maps to UNKNOWN.
			return consentTypes[(int)DataCache.GetValue(GDPRConsentKey, 0)];
		}

		public bool CanShowPopUp()
		{
			GDPREvents.CONSENT_TYPE consent = GetGDPRConsent();

			// The pop-up is allowed only while consent is UNKNOWN, which includes the case where
			// nothing is cached.
			return consent == GDPREvents.CONSENT_TYPE.UNKNOWN;
		}

		#endregion
	}
}
