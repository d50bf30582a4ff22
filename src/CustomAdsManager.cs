/*
 * Wraps the base ad manager with the game's reward flows: an interstitial between stages and
 * several rewarded ads. Each rewarded ad grants its reward and then pays extra coins for the
 * seconds the ad took. Every flow opens the ADS menu first and returns to GAME whether the ad is
 * seen, declined or fails. The rewarded flows share _alreadyClicked, so only one can be in
 * progress at a time. The A/B test group read from GameController decides whether interstitials
 * run (group 1 skips them) and which delays the ads service gets afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameSession.VIP;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using GameEvents = Statics.OldGameEvents;

public class CustomAdsManager : AdsManager
{
    [SerializeField] private GameController _gameController;
    [SerializeField] private SpellBehaviour _spellBehaviour;
    [SerializeField] private CoinsController _coinsController;

    [SerializeField] private GameObject _adsTimeGameObject;
    [SerializeField] private GameObject _dailyrewardPopupGameObject;

    [SerializeField] private Text _adsTimeTextCoins;

    public static CustomAdsManager Instance;
    /// <summary>
    /// Set when a rewarded flow starts and cleared in both its success and error callbacks. While
    /// it is true, further rewarded requests are ignored.
    /// </summary>
    private bool _alreadyClicked = false;
    /// <summary>
    /// Kiwi card index chosen through SetKiwiSelected. It decides both the ad location and which
    /// upgrade the reward applies.
    /// </summary>
    private int _kiwiSelected = 0;

    /// <summary>
    /// Delay range and game count sent to the ads service after a seen rewarded ad when the player
    /// is in A/B group 3.
    /// </summary>
    [SerializeField] private float _abTestMin = 90f;
    [SerializeField] private float _abTestMax = 95f;
    [SerializeField] private int _abTestNbGame = 4;

    public void Init()
    {
        int index = _gameController.GetABTestGroup();

        // Group 2 overwrites the inherited interstitial settings before base.Init is called, so
        // they are already in place when it runs.
        if (index == 2)
        {
            _adOnFirstGame = false;
            _minDelayBetweenInterstials = 60;
            _maxDelayBetweenInterstials = 65;
            _nbGamesBetweenInterstitials = 100;
        }
        base.Init();
        Instance = this;

        // Hides the banner while the console is open and shows it again when the console closes.
        // Events that arrive before the ads service is initialised are ignored.
        EventListenerCenter.Default.SubscribeUntilDestroy<bool>(ConsoleDisplayEvents.ConsoleStatusChangedNotification, gameObject, consoleEnabled =>
        {
            if (!AlreNor.Services.ExternalServices.Ads.AdsCenter.IsInitialized)
                return;
            if (consoleEnabled)
                AlreNor.Services.ExternalServices.Ads.AdsCenter.Instance.HideBanner();
            else
                AlreNor.Services.ExternalServices.Ads.AdsCenter.Instance.DisplayBanner();
        });
    }

    public IEnumerator AddAdsTimeCoins(double gain)
    {
        _adsTimeTextCoins.text = "+ " + DoubleStringify.Stringify(gain, 2);

        // Deactivating and then activating restarts the popup even if it is already showing, so
        // its OnEnable logic runs again for each reward.
        _adsTimeGameObject.SetActive(false);
        _adsTimeGameObject.SetActive(true);

        // Coins are credited only after the wait, once the popup has been shown.
        yield return StaticWaitForSeconds.wfs3;

        _coinsController.AddCoins(gain, true);
    }

    public void InterstitialThenNextStage()
    {
        double now = DataCache.GetTimeStamp();

        // ADS is opened before any early return, so even the skipped paths switch from ADS back to
        // GAME.
        GameEvents.OpenMenu("ADS");

        //  A/B Test Optimisation of interstitials at S3
        if (_gameController.GetABTestGroup() == 1) // No Interstitials at S3
        {
            GameEvents.OpenMenu("GAME");
            _gameController.Play();
            return;
        }

        if (!HasNoAds)
        {
            // Then next stage
            ShowEndGameInterstitial().Then(seen =>
            {
                if (seen)
                {
                    // The timestamp difference is treated as milliseconds and divided by 1000. An
                    // ad lasting 30,000 ms therefore asks GetAdsTimeCoins for 30 seconds of coins.
                    double elapsedMs = DataCache.GetTimeStamp() - now;
                    double adsTimeCoins = _coinsController.GetAdsTimeCoins(elapsedMs / 1000f);
                    StartCoroutine(AddAdsTimeCoins(adsTimeCoins));

                    // After a seen interstitial, group 3 sends this manager's own interstitial
                    // settings, whereas the rewarded flows send the _abTest values.
                    if (_gameController.GetABTestGroup() == 3)
                        ChangeInterstitialTimer(_minDelayBetweenInterstials, _maxDelayBetweenInterstials, _nbGamesBetweenInterstitials);
                }
                GameEvents.OpenMenu("GAME");
                _gameController.Play();

            }).Catch(e =>
            {
                Debug.LogError("Interstitial Error: " + e.Message);
                // An ad error still resumes play, so a failing ad does not stop the next stage
                // from starting.
                GameEvents.OpenMenu("GAME");
                _gameController.Play();
            });
        }
        else
        {
            GameEvents.OpenMenu("GAME");
            _gameController.Play();
        }
    }

    /// <summary>
    /// Sends the delays and game count straight to the shared ads service, separately from the
    /// fields in this class.
    /// </summary>
    public void ChangeInterstitialTimer(float min, float max, int nbGame)
    {
        AlreNor.Services.ExternalServices.Ads.AdsCenter.Instance.SetMinDelayBetweenInterstitial(min);
        AlreNor.Services.ExternalServices.Ads.AdsCenter.Instance.SetMaxDelayBetweenInterstitial(max);
        AlreNor.Services.ExternalServices.Ads.AdsCenter.Instance.SetNbOfGamesBetweenInterstitial(nbGame);
    }

    public void RewardedWelcomeBack()
    {
        // Stops repeated taps from starting a second rewarded ad while one is in progress.
        if (_alreadyClicked) return;
        _alreadyClicked = true;

        GameEvents.OpenMenu("ADS");

        double now = DataCache.GetTimeStamp();

        StartRewarded(AD_LOCATION.WELCOMEBACK).Then(seen =>
        {
            if (seen)
            {
                _gameController.DoubleWelcomeBack();

                double elapsedMs = DataCache.GetTimeStamp() - now;
                double adsTimeCoins = _coinsController.GetAdsTimeCoins(elapsedMs / 1000f);
                StartCoroutine(AddAdsTimeCoins(adsTimeCoins));

                if (_gameController.GetABTestGroup() == 3)
                    ChangeInterstitialTimer(_abTestMin, _abTestMax, _abTestNbGame);
            }
            else Debug.LogWarning("Rewarded WB not seen");

            // The guard is released only after the ad has finished or failed, in whichever
            // callback runs.
            _alreadyClicked = false;
            GameEvents.OpenMenu("GAME");
        }).Catch(e =>
        {
            Debug.LogError("Rewarded WB Error: " + e.Message);
            _alreadyClicked = false;
            GameEvents.OpenMenu("GAME");
        });
    }

    public void RewardedRaceEarnings()
    {
        if (_alreadyClicked) return;
        _alreadyClicked = true;

        GameEvents.OpenMenu("ADS");

        double now = DataCache.GetTimeStamp();

        // Same flow as RewardedWelcomeBack with the END_GAMES location; a seen ad doubles the race
        // earnings.
        StartRewarded(AD_LOCATION.END_GAMES).Then(seen =>
        {
            if (seen)
            {
                _gameController.DoubleRaceEarnings();

                double elapsedMs = DataCache.GetTimeStamp() - now;
                double adsTimeCoins = _coinsController.GetAdsTimeCoins(elapsedMs / 1000f);
                StartCoroutine(AddAdsTimeCoins(adsTimeCoins));

                if (_gameController.GetABTestGroup() == 3)
                    ChangeInterstitialTimer(_abTestMin, _abTestMax, _abTestNbGame);
            }
            else Debug.LogWarning("Rewarded RE not seen");

            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        }).Catch(e =>
        {
            Debug.LogError("Rewarded RE Error: " + e.Message);
            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        });
    }

    public void RewardedMoneyBuff()
    {
        if (_alreadyClicked)
            return;
        _alreadyClicked = true;

        GameEvents.OpenMenu("ADS");

        double now = DataCache.GetTimeStamp();

        // Same flow with the MONEY location; a seen ad activates the money buff on the spell
        // behaviour.
        StartRewarded(AD_LOCATION.MONEY).Then(seen =>
        {
            if (seen)
            {
                _spellBehaviour.ActiveMoneyBuff();

                double elapsedMs = DataCache.GetTimeStamp() - now;
                double adsTimeCoins = _coinsController.GetAdsTimeCoins(elapsedMs / 1000f);
                StartCoroutine(AddAdsTimeCoins(adsTimeCoins));

                if (_gameController.GetABTestGroup() == 3)
                    ChangeInterstitialTimer(_abTestMin, _abTestMax, _abTestNbGame);
            }
            else Debug.LogWarning("Rewarded MB not seen");

            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        }).Catch(e =>
        {
            Debug.LogError("Rewarded MB Error: " + e.Message);
            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        });
    }

    public void RewardedCooldownBuff()
    {
        if (_alreadyClicked)
            return;
        _alreadyClicked = true;

        GameEvents.OpenMenu("ADS");

        double now = DataCache.GetTimeStamp();

        // Same flow with the COOLDOWN location; a seen ad activates the cooldown buff.
        StartRewarded(AD_LOCATION.COOLDOWN).Then(seen =>
        {
            if (seen)
            {
                _spellBehaviour.ActiveCooldownBuff();

                double elapsedMs = DataCache.GetTimeStamp() - now;
                double adsTimeCoins = _coinsController.GetAdsTimeCoins(elapsedMs / 1000f);
                StartCoroutine(AddAdsTimeCoins(adsTimeCoins));

                if (_gameController.GetABTestGroup() == 3)
                    ChangeInterstitialTimer(_abTestMin, _abTestMax, _abTestNbGame);
            }
            else Debug.LogWarning("Rewarded CB not seen");

            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        }).Catch(e =>
        {
            Debug.LogError("Rewarded CB Error: " + e.Message);
            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        });
    }

    public void RewardedKiwiCard()
    {
        if (_alreadyClicked)
            return;
        _alreadyClicked = true;

        GameEvents.OpenMenu("ADS");

        double now = DataCache.GetTimeStamp();

        AD_LOCATION ad_location = AD_LOCATION.KIWI_MONET;

        // Indices 0 to 4 map to their own locations. Any other value keeps the KIWI_MONET default,
        // while UpgradeWithAds still receives the raw index.
        switch (_kiwiSelected)
        {
            case 0:
                ad_location = AD_LOCATION.KIWI_WAVE;
                break;
            case 1:
                ad_location = AD_LOCATION.KIWI_BLOB;
                break;
            case 2:
                ad_location = AD_LOCATION.KIWI_FEVER;
                break;
            case 3:
                ad_location = AD_LOCATION.KIWI_FREEZE;
                break;
            case 4:
                ad_location = AD_LOCATION.KIWI_MONET;
                break;
        }

        StartRewarded(ad_location).Then(seen =>
        {
            if (seen)
            {
                // _kiwiSelected is read here when the ad completes, not when it started. A
                // SetKiwiSelected call during the ad therefore changes which upgrade is granted.
                _coinsController.UpgradeWithAds(_kiwiSelected);

                double elapsedMs = DataCache.GetTimeStamp() - now;
                double adsTimeCoins = _coinsController.GetAdsTimeCoins(elapsedMs / 1000f);
                StartCoroutine(AddAdsTimeCoins(adsTimeCoins));

                if (_gameController.GetABTestGroup() == 3)
                    ChangeInterstitialTimer(_abTestMin, _abTestMax, _abTestNbGame);
            }
            else Debug.LogWarning("Rewarded KC not seen");

            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        }).Catch(e =>
        {
            Debug.LogError("Rewarded KC Error: " + e.Message);
            GameEvents.OpenMenu("GAME");
            _alreadyClicked = false;
        });
    }

    public void BuyPremiumKiwi()
    {
        _coinsController.BuyPremiumKiwi(_kiwiSelected);
    }

    public void BuyPremiumWelcomeBack()
    {
        _coinsController.BuyPremiumWelcomeBack();
    }

    public void SetKiwiSelected(int value)
    {
        // Keeps this index and the coins controller's chosen kiwi in step, so the ad location and
        // the premium purchase use the same card.
        _kiwiSelected = value;
        _coinsController.SetKiwiChosen(value);
    }

    public void SetABTest(int index)
    {
        _gameController.SetABTestGroup(index);

        // Only group 2 changes the ads service here, using the same values Init writes for that
        // group. Other groups leave the current timers as they are.
        if (index == 2)
            ChangeInterstitialTimer(60, 65, 100);
    }

    public bool ShowDailyReward()
    {
        // The daily premium reward is offered only to players with HasNoAds. For everyone else the
        // popup is left untouched and false is returned.
        if (HasNoAds)
        {
            bool canClaim = SimpleDailyReward.CanClaimToday();
            _dailyrewardPopupGameObject.SetActive(canClaim);
            return canClaim;
        }

        return false;
    }

    public void CollectDailyReward()
    {
        // Marks the day as claimed before paying out. Eligibility is not checked again here, only
        // in ShowDailyReward.
        SimpleDailyReward.MarkClaimed();
        _coinsController.CollectDailyPremiumMoney();
    }
}
