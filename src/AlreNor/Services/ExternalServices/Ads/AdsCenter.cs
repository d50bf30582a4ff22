using System;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.Security;
using RSG;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads
{
	/// <summary>
	/// The game's entry to ads: owns the provider, paces the end-game interstitials and turns a
	/// rewarded ad into an ActionToken.
	/// </summary>
	public class AdsCenter
	{
		/// <summary>
		/// Notified with true each time a rewarded ad becomes ready to show.
		/// </summary>
		public static string Notif_Rewarded_Loaded = "Notif_Rewarded_Loaded";
		/// <summary>
		/// Notified with true by the provider when a rewarded ad starts playing.
		/// </summary>
		public static string Notif_Rewarded_Started = "Notif_Rewarded_Started";

		private static AdsCenter _instance;

		private static GDPRPopup _customGDPRPopup;
		private static Transform _customGDPRCanvas;

		private IAdsProvider _provider;

		private float _minDelayBetweenInterstitial;
		private float _maxDelayBetweenInterstitial;
		private int _nbGamesBetweenInterstitial;
		private bool _adOnFirstGame;

		private int _gamesPlayed;
		private int _gamesSinceLastInterstitial;
		private float _lastAdTime;
		// Where the next delay falls in [min, max], drawn after each ad; kept as a fraction so the
		// Set* calls move the delay at once.
		private float _delayDraw;

		private IPromise<bool> _rewardedLoading;

		/// <summary>
		/// Set by Init, even when the provider fails to start; before Init there is no provider.
		/// </summary>
		public static AdsCenter Instance
		{
			get
			{
				if (_instance == null)
				{
					throw new ProviderNotSetupException();
				}
				return _instance;
			}
		}

		public static bool IsInitialized
		{
			get { return _instance != null && _instance._provider.IsSDKInitialized(); }
		}

		public bool IsRewardedReady
		{
			get { return _provider.IsRewardedReady; }
		}

		private AdsCenter(IAdsProvider provider, float min, float max, int nbGames, bool adOnFirstGame)
		{
			_provider = provider;
			_minDelayBetweenInterstitial = min;
			_maxDelayBetweenInterstitial = max;
			_nbGamesBetweenInterstitial = nbGames;
			_adOnFirstGame = adOnFirstGame;

			// The delay of the first interstitial counts from the start of the session.
			_lastAdTime = Time.unscaledTime;
			_delayDraw = UnityEngine.Random.Range(0f, 1f);
		}

		/// <summary>
		/// Starts the ad provider with the stored GDPR consent. The promise resolves once the
		/// provider is initialized and rejects if it fails to start; a second call resolves at once.
		/// The IronSource provider takes no user id, so userId is not passed on.
		/// </summary>
		public static IPromise Init(float min, float max, int nbGames, bool adOnFirstGame, string appKey, string userId)
		{
			if (_instance != null && _instance._provider.IsSDKInitialized())
			{
				return Promise.Resolved();
			}

			IronSourceProvider provider = new IronSourceProvider();
			_instance = new AdsCenter(provider, min, max, nbGames, adOnFirstGame);

			try
			{
				// A choice made in an earlier session reaches the SDK before it starts.
				GDPREvents.CONSENT_TYPE consent = provider.GetGDPRConsent();
				if (consent != GDPREvents.CONSENT_TYPE.UNKNOWN)
				{
					provider.SetGDPRConsent(consent);
				}

				// The same key serves both stores.
				provider.Init(appKey, appKey);
			}
			catch (Exception e)
			{
				AdsEvents.AdsInitialization(INIT_STATE.FAILED);
				return Promise.Rejected(e);
			}

			return Promise.Resolved();
		}

		/// <summary>
		/// The popup prefab ShowGDPRPopUp instantiates, and the canvas it goes under.
		/// </summary>
		public static void SetCustomGDPR(GDPRPopup popup, Transform canvas)
		{
			_customGDPRPopup = popup;
			_customGDPRCanvas = canvas;
		}

		#region BANNER

		public void DisplayBanner()
		{
			_provider.DisplayBanner();
		}

		public void HideBanner()
		{
			_provider.HideBanner();
		}

		#endregion

		#region INTERSTITIAL

		public IPromise<bool> LoadInterstitial()
		{
			return _provider.LoadInterstitial();
		}

		public void SetMinDelayBetweenInterstitial(float min)
		{
			_minDelayBetweenInterstitial = min;
		}

		public void SetMaxDelayBetweenInterstitial(float max)
		{
			_maxDelayBetweenInterstitial = max;
		}

		public void SetNbOfGamesBetweenInterstitial(int nbGames)
		{
			_nbGamesBetweenInterstitial = nbGames;
		}

		/// <summary>
		/// Counts one finished game, then shows an interstitial when the pacing allows it: on the
		/// first game only with adOnFirstGame, otherwise once nbGames games have ended since the last
		/// interstitial and the drawn delay in [min, max] seconds has passed since the last ad.
		/// Resolves true when an interstitial was shown to its end, false otherwise.
		/// </summary>
		public IPromise<bool> DisplayEndGameInterstitial()
		{
			_gamesPlayed++;
			_gamesSinceLastInterstitial++;

			if (!CanShowEndGameInterstitial())
			{
				return Promise<bool>.Resolved(false);
			}

			if (!_provider.IsInterstitialReady)
			{
				// The game counter is kept, so the next end game tries again.
				LoadInterstitial();
				return Promise<bool>.Resolved(false);
			}

			AdsEvents.ShowInterstitial();

			return _provider.DisplayInterstitial().Then(shown =>
			{
				if (shown)
				{
					_gamesSinceLastInterstitial = 0;
					AdShown();
				}
				return shown;
			});
		}

		private bool CanShowEndGameInterstitial()
		{
			if (_gamesPlayed == 1)
			{
				return _adOnFirstGame;
			}

			if (_gamesSinceLastInterstitial < _nbGamesBetweenInterstitial)
			{
				return false;
			}

			float delay = _minDelayBetweenInterstitial + (_maxDelayBetweenInterstitial - _minDelayBetweenInterstitial) * _delayDraw;
			return Time.unscaledTime - _lastAdTime >= delay;
		}

		/// <summary>
		/// Restarts the delay, with a new draw, after any ad that was shown.
		/// </summary>
		private void AdShown()
		{
			_lastAdTime = Time.unscaledTime;
			_delayDraw = UnityEngine.Random.Range(0f, 1f);
		}

		#endregion

		#region REWARDED

		/// <summary>
		/// Resolves with whether a rewarded ad is ready. Each time one becomes ready,
		/// Notif_Rewarded_Loaded is notified; a load that ends unavailable waits for the next
		/// availability in the background.
		/// </summary>
		public IPromise<bool> LoadRewarded(bool fromExpo = false, int nbRepeat = 1)
		{
			IPromise<bool> loading = _provider.LoadRewarded(fromExpo, nbRepeat);

			// Callers sharing one pending load get one notification.
			if (loading == _rewardedLoading)
			{
				return loading;
			}
			_rewardedLoading = loading;

			loading.Then(ready =>
			{
				if (ready)
				{
					EventListenerCenter.Default.SetValueAndForceNotify(Notif_Rewarded_Loaded, true);
				}
				else
				{
					LoadRewarded(true, nbRepeat + 1);
				}
			});

			return loading;
		}

		/// <summary>
		/// Reports the location and shows a rewarded ad. Resolves with a token when the ad
		/// rewarded the player, with null when it did not or none was ready.
		/// </summary>
		public IPromise<ActionToken> DisplayRewarded(AD_LOCATION location)
		{
			AdsEvents.ShowRewarded(location);

			if (!_provider.IsRewardedReady)
			{
				AdsEvents.RewardedFailed("No rewarded ad ready");
				LoadRewarded();
				return Promise<ActionToken>.Resolved(null);
			}

			return _provider.DisplayRewarded().Then(token =>
			{
				AdShown();
				// Waits for the next ad so its readiness is notified.
				LoadRewarded();

				if (token == null)
				{
					return null;
				}
				return new ActionToken(ACTION_ID.DISPLAY_REWARDED, token);
			});
		}

		#endregion

		#region GDPR

		/// <summary>
		/// Shows the custom popup under its canvas and returns its callback: true on accept, false on
		/// reject, rejected when closed. Without force, a consent already given answers at once.
		/// Without a custom popup the provider answers.
		/// </summary>
		public IPromise<bool> ShowGDPRPopUp(bool force, string location)
		{
			if (!force && !_provider.CanShowPopUp())
			{
				return Promise<bool>.Resolved(_provider.GetGDPRConsent() == GDPREvents.CONSENT_TYPE.ACCEPTED);
			}

			bool isCustom = _customGDPRPopup != null;
			GDPREvents.GDPRPopupShow(isCustom, location);

			if (!isCustom)
			{
				return _provider.ShowGDPRPopUp(force);
			}

			GDPRPopup popup = UnityEngine.Object.Instantiate(_customGDPRPopup, _customGDPRCanvas);
			IPromise<bool> callBack = popup.GetCallBack();

			// Reported on its own branch: closing the popup rejects the callback, which stays the
			// caller's to handle.
			callBack.Then(accepted =>
			{
				GDPREvents.GDPRStatusChanged(accepted ? GDPREvents.CONSENT_TYPE.ACCEPTED : GDPREvents.CONSENT_TYPE.DENIED, isCustom, location);
			}).Catch(e =>
			{
			});

			return callBack;
		}

		public void SetGDPRConsent(GDPREvents.CONSENT_TYPE type)
		{
			_provider.SetGDPRConsent(type);
		}

		public GDPREvents.CONSENT_TYPE GetGDPRConsent()
		{
			return _provider.GetGDPRConsent();
		}

		#endregion
	}
}
