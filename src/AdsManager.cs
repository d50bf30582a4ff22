/*
 * Sets up advertising and in-app purchases at startup and controls a persisted no-ads flag. Init
 * reads the cached flag and configures the consent popup. It then starts the ads service, freezing
 * game time behind a loading screen on early stages, and chains banner, rewarded and interstitial
 * loading. In parallel it registers each no-ads bundle as a subscription product and, once the
 * store and subscriptions are ready, keeps no-ads on only if the store confirms a subscription.
 * HasNoAds is the shared state that interstitial display, purchase checks, ActivateNoAds and
 * StopSubscription read or write, and the last two mirror it into the cache under _noAdsKey.
 */
using System.Collections.Generic;
using UnityEngine;
using GameSession.VIP;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.ExternalServices.IAP;
using AlreNor.Services.MetaGame.Rating;
using AlreNor.Services.Security;
using RSG;
using UnityEngine.Purchasing;
using AlreNor.Tools.Extensions;
using AlreNor.Services.DevTools.EventListener;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// This bound, the upper bound and the games count below are passed unchanged to AdsCenter.Init
    /// as its interstitial pacing settings.
    /// </summary>
    [SerializeField]
    protected int _minDelayBetweenInterstials = 20;

    [SerializeField]
    protected int _maxDelayBetweenInterstials = 40;

    [SerializeField]
    protected int _nbGamesBetweenInterstitials = 3;

    /// <summary>
    /// Also passed to AdsCenter.Init; false unless set in the inspector.
    /// </summary>
    [SerializeField]
    protected bool _adOnFirstGame;

    /// <summary>
    /// Loaded from the cache in Init, then narrowed by the store check, set by ActivateNoAds and
    /// cleared by StopSubscription; when true, ShowEndGameInterstitial skips the ad.
    /// </summary>
    public bool HasNoAds { get; protected set; }

    [SerializeField]
    private GameObject _loadingGameObject;

    [SerializeField]
    private GameObject _refObject;

    [Header("GRPDPopupPrefab")]
    [SerializeField]
    private GDPRPopup _popup;

    [SerializeField]
    private Transform _rgpdCanvas;

    /// <summary>
    /// Cache key for the persisted no-ads flag; OnSubscriptionEnded also writes it directly.
    /// </summary>
    [HideInInspector]
    public static string _noAdsKey = "DidBuyNoAds";

    /// <summary>
    /// Store product ids, each registered in Init as a subscription product; buying any of them
    /// turns no-ads on.
    /// </summary>
    public List<string> _noAdsBundles = new List<string>();

    [Header("Rate Popup")]
    [SerializeField]
    private string _rateTitle = "Do you enjoy Marble Trax ?";

    [SerializeField]
    private string _rateMessage = "Take a moment to rate the app on the store";

    internal void Init ()
    {
        // Runs first, but does its work only once per stored cache; see CheckJailbreak.
        CheckJailbreak ();

        // Starts from the cached flag, defaulting to false when nothing is stored; Init later
        // keeps it only if the store also reports a subscription.
        HasNoAds = DataCache.GetValue (_noAdsKey, new JSONBool (false));

        //Init Ads
        AdsCenter.SetCustomGDPR (_popup, _rgpdCanvas);

        // Before stage 1 the game is slowed almost to a standstill behind the loading screen; both
        // the success chain and the Catch below restore timeScale to 1 and hide the screen, so a
        // failure anywhere in the chain still unfreezes the game.
        if (GameController.Instance.GetCurrentStage () < 1)
        {
            Time.timeScale = 0.0001f;
            _loadingGameObject.SetActive (true);
        }

        AdsCenter.Init (_minDelayBetweenInterstials, _maxDelayBetweenInterstials,
                        _nbGamesBetweenInterstitials, _adOnFirstGame,
                        appKey : "YOUR_APP_KEY", userId : "YOUR_USER_ID")
                 .Then (() =>
                 {
                     Time.timeScale = 1f;
                     _loadingGameObject.SetActive (false);

                     Debug.Log ("HERE REWARDED");

                     AdsCenter.Instance.DisplayBanner ();

                     // Each step returns the next load promise, so the loads run one after
                     // another, rewarded first and then interstitial; a rejection at any step
                     // skips straight to the Catch.
                     return AdsCenter.Instance.LoadRewarded (false, 1);
                 }).Then ((res) =>
                 {
                     Debug.Log ("HERE INTER : Rewarded loaded : " + res);
                     return AdsCenter.Instance.LoadInterstitial ();
                 }).Then ((res) =>
                 {
                     Debug.Log ("Rewarded Loaded : " + res);
                 }).Catch ((error) =>
                 {
                     Debug.LogError ("INIT ERROR : " + error);
                     Time.timeScale = 1f;
                     _loadingGameObject.SetActive (false);
                 });

        //Init IAPS
        Debug.Log ("InAps: init..");
        List<IAPProduct> bundles = new List<IAPProduct> ();

        // Each bundle id serves as the product id and as both subscription arguments; an empty
        // list starts the purchase service with no products.
        for (int i = 0; i < _noAdsBundles.Count; i++)
        {
            IAPProduct product = new IAPProduct(_noAdsBundles[i], ProductType.Subscription);
            product.SetSubscription(_noAdsBundles [i], _noAdsBundles [i]);
            bundles.Add(product);
        }

        IAPManager.Init(bundles)
                .Then((result) =>
                {
                    Debug.Log(result);

                    // Subscriptions are queried only after the store has initialized, because
                    // IsSubscribed is read inside this callback.
                    return SubscriptionManager.Instance.Init(false)
                        .Then((b) =>
                        {
                            bool storeSubscribed = false;
                            for (int i = 0; i < _noAdsBundles.Count; i++)
                            {
                                if(SubscriptionManager.Instance.IsSubscribed(_noAdsBundles[i]))
                                {
                                    storeSubscribed = true;
                                }
                            }

                            // Example: a cached true with no bundle subscribed gives false; a
                            // cached false stays false even with a live subscription, which then
                            // only waits for a purchase event below.
                            HasNoAds = HasNoAds && storeSubscribed;

                            if (HasNoAds)
                            {
                                ActivateNoAds();
                            }
                            else
                            {
                                // Without no-ads, later purchases are watched, and only ids found
                                // in _noAdsBundles activate it.
                                EventListenerCenter
                                    .Subscribe<Product>(IAPManager.ProductPurchasedNotification,
                                                        _refObject, (product) =>
                                                        {
                                                            if (_noAdsBundles.Contains(product.definition.id))
                                                            {
                                                                ActivateNoAds();
                                                            }
                                                        });
                            }
                        });
                })
                .Catch((error) =>
                {
                    Debug.LogError("Inaps Init failed : " + error);
                });
    }

    /// <summary>
    /// Resolves false without showing anything when no-ads is on. Catch comes before Then, so an ad
    /// error becomes a resolved false and the timeScale reset still runs on both paths.
    /// </summary>
    public IPromise<bool> ShowEndGameInterstitial ()
    {
        if (HasNoAds)
        {
            return Promise<bool>.Resolved(false);
        }
        else
        {
            return AdsCenter.Instance.DisplayEndGameInterstitial()
                            .Catch(err =>
                            {
                                Debug.LogError("Interstitial Error : " + err);
                                return Promise<bool>.Resolved(false);
                            }).Then(result =>
                            {
                                Time.timeScale = 1f;
                                return result;
                            });
        }
    }

    /// <summary>
    /// A failed display is turned into a null token, so the result is true only when a non-null
    /// token came back; timeScale is reset either way.
    /// </summary>
    public IPromise<bool> StartRewarded (AD_LOCATION adLocation)
    {
        return AdsCenter.Instance.DisplayRewarded(adLocation)
                        .Catch (err =>
                        {
                            Debug.LogError("Rewarded Error : " + err);
                            return Promise<ActionToken>.Resolved(null);
                        })
                        .Then((token) =>
                        {
                            Time.timeScale = 1f;
                            return token != null;
                        });
    }

    public IPromise<bool> RestorePurchases()
    {
        return IAPManager.Instance.RestorePurchases();
    }

    public void BuyNoAdsNoPromise(string bundle)
    {
        buyNoAds(bundle);
    }

    /// <summary>
    /// Returns its own promise that resolves false on an incomplete purchase or an error and true
    /// after activation, so callers never see a rejection from the purchase path. The click event
    /// is sent before any check.
    /// </summary>
    public IPromise<bool> buyNoAds (string bundle)
    {
        AnalyticsCenter.SendEvent
            (
                "no ads clicked",
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL
        | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS
        );

        // Both conditions are needed: a cached flag alone does not block buying again unless the
        // store also confirms this bundle.
        if (HasNoAds && SubscriptionManager.Instance.IsSubscribed(bundle))
        {
            Debug.LogError("NoAds: Already purchased !");
            //Subscribed
            return Promise<bool>.Resolved (false);
        }

        var prm = new Promise<bool>();

        // Both handlers below hide the loading object again, so it is cleared on every outcome of
        // the purchase promise.
        _loadingGameObject.SetActive(true);

        IAPManager.Instance.BuyProductID(bundle)
                  .ThenInMainThread(result =>
                  {
                      _loadingGameObject.SetActive(false);

                      if (result != PurchaseProcessingResult.Complete)
                      {
                          prm.Resolve(false);
                          return;
                      }

                      Debug.Log("NoAds Bought !");

                      ActivateNoAds();

                      CustomAdsManager.Instance.ShowDailyReward();

                      AnalyticsCenter.SendEvent
                          (
                          "vipBought:" + bundle,
                              AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK |
                      AnalyticsCenter.PROVIDERS.WEB_GL
                      | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS
                      );

                      // Re-initializes subscription data with true after the purchase; its promise
                      // is not awaited.
                      SubscriptionManager.Instance.Init(true);

                      prm.Resolve(true);
                  })
                  .Catch(e =>
                  {
                      _loadingGameObject.SetActive(false);

                      Debug.LogError("NoAds Error: " + e.Message);
                      
                      prm.Resolve(false);
                  });
        
        return prm;
    }

    public void ShowRatingPopup ()
    {
        RatingPopUp.ShowRatePopUp(_rateTitle, _rateMessage, "end game");
    }

    /// <summary>
    /// Sets the flag, enables VIP in the game, persists true and hides the banner; it is called
    /// from the Init store check, the purchase listener and buyNoAds.
    /// </summary>
    private void ActivateNoAds()
    {
        HasNoAds = true;

        GameController.Instance.ActivateVip(true);

        DataCache.CacheValue(_noAdsKey, new JSONBool(true), -1L);
        AdsCenter.Instance.HideBanner();
    }

    /// <summary>
    /// Reverses ActivateNoAds for the flag, the cache and the VIP state, but leaves the banner as
    /// it is.
    /// </summary>
    public void StopSubscription()
    {
        DataCache.CacheValue(_noAdsKey, new JSONBool(false), -1L);
        HasNoAds = false;

        GameController.Instance.ActivateVip(false);
    }

    public void ShowRateNoPromise()
    {
        RatingPopUp.ShowRatePopUp (_rateTitle, _rateMessage, "upgrade league")
                   .Then (s => Debug.Log ("Rate popup shown: " + s))
                   .Catch (Debug.Log);
    }

    public void showRGPDPopup ()
    {
        AdsCenter.Instance.ShowGDPRPopUp(true, "settings");
    }

    public bool NoAdsActivated ()
    {
        return HasNoAds;
    }

    /// <summary>
    /// Clears only the cached flag directly and leaves the rest to
    /// CustomAdsManager.Instance.StopSubscription.
    /// </summary>
    public void OnSubscriptionEnded(string bundle)
    {
        DataCache.CacheValue(_noAdsKey, new JSONBool(false), -1L);
        Debug.LogWarning("Subscription Ended !");
        CustomAdsManager.Instance.StopSubscription ();
    }

    public void ClickOnPrivacy ()
    {
        Application.OpenURL("https://games-studio.example/#/privacy");
    }

    public void ClickOnTerm ()
    {
        Application.OpenURL("https://games-studio.example/#/legal");
    }

    /// <summary>
    /// Reports jailbreak and sandbox status to analytics once: the marker is cached before the
    /// event is sent, so later calls return early even if sending fails.
    /// </summary>
    void CheckJailbreak ()
    {
        var key = "JailbreakAlreadyChecked";

        if (DataCache.GetValue (key, new JSONBool (false)))
        {
            return;
        }

        DataCache.CacheValue(key, new JSONBool(true), -1L);

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties["Jailbroken"] = JailBreakDetector.IsJailBroken();
        properties["SandBox"] = JailBreakDetector.GetSandBoxType().ToString();

        Debug.Log("Jailbroken: " + properties["Jailbroken"]);
        Debug.Log("SandBox: " + properties["SandBox"]);

        AnalyticsCenter.SendEvent
            (
            "JailbreakStatus",
            properties,
            AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL
    | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS
    );
    }
}
