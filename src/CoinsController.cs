/*
 * Runs the game's economy: it holds spendable coins, a separate league-progress total and premium
 * currency, and turns race results, offline time and ad time into coin amounts. A purchase deducts
 * coins through AddCoins, raises the level of one of seven Upgradable assets, saves the new level
 * by index 0–6 through GameController, refreshes UiController and logs an analytics event. Init
 * loads saved values and seeds the analytics dictionaries, so it must run before anything else.
 * After a race, EndGameGain animates and stores the payout, DoubleRaceEarnings may multiply it,
 * and LaunchEndGame credits it. When an upgrade is out of reach, an ad-backed card may offer it
 * without cost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;


public class CoinsController : MonoBehaviour
{
    [SerializeField]
    private GameController _gameController;
    [SerializeField]
    private UiController _uiController;
    [SerializeField]
    private SpellBehaviour _spellBehaviour;

    [SerializeField]
    private int _premiumMoney;
    [SerializeField]
    private double _coins; //actual money
    /// <summary>
    /// Grows only with positive AddCoins sums while the league is below max; spending never lowers
    /// it, and UpgradeLeague resets it to 0.
    /// </summary>
    [SerializeField]
    private double _totalCoins; //money for leagues
    /// <summary>
    /// The order _wave, _blob, _fever, _freeze, _monet, _marble, _league gives the indices 0–6 used
    /// by Init's level list and SaveUpgradable; the first five also match the kiwi card indices.
    /// </summary>
    [SerializeField]
    private Upgradable _wave;
    [SerializeField]
    private Upgradable _blob;
    [SerializeField]
    private Upgradable _fever;
    [SerializeField]
    private Upgradable _freeze;
    [SerializeField]
    private Upgradable _monet;
    [SerializeField]
    private Upgradable _marble;
    [SerializeField]
    private Upgradable _league;

    /// <summary>
    /// One card per upgrade index 0–4; CheckAndEnableLowPriceKiwi only starts a new card when none
    /// of these is active in the hierarchy.
    /// </summary>
    [SerializeField]
    private GameObject[] _carteKiwis;
    [SerializeField]
    private GameObject _doubleEffectGameObject;
    /// <summary>
    /// Multiplier applied to the welcome-back payout when _isVIP is set.
    /// </summary>
    [SerializeField]
    private float _coefWbPremiumMoney = 2;
    /// <summary>
    /// Seconds counted as one race when GetNbRaces converts offline time into a race count.
    /// </summary>
    [SerializeField]
    private double _wbRaceTimeInSeconds = 35;
    /// <summary>
    /// Final scale applied to the welcome-back payout before rounding.
    /// </summary>
    [SerializeField]
    private double _wbCoef = 0.2f;

    /// <summary>
    /// Race payout left by EndGameGain, possibly multiplied by DoubleRaceEarnings, and credited by
    /// LaunchEndGame.
    /// </summary>
    private float _currentGain;
    private int _currentPlace;
    /// <summary>
    /// Set by DoubleRaceEarnings or SetActiveEffect and consumed once by LaunchRewardedEffect.
    /// </summary>
    private bool _activeEffect = false;
    private bool _isVIP;

    //Analytics-----------------
    private Dictionary<string, object> _unitDict = new Dictionary<string, object>();
    /// <summary>
    /// Shared by both premium events; its keys are seeded in Init and overwritten before each send.
    /// </summary>
    private Dictionary<string, object> _eventParams = new Dictionary<string, object>();
    //--------------------------



    public void Init(List<int> upgradableLevels, double coins, double totalCoins)
    {
        _coins = coins;
        _totalCoins = totalCoins;

        // Premium currency comes from GameController storage, not from the parameters.
        InitPremiumMoney();

        // Dictionary.Add throws on a duplicate key, so Init must be called only once per instance.
        _unitDict.Add("value", 1f);
        // An empty list keeps whatever levels the Upgradable assets already hold; a non-empty list
        // must have at least seven entries in save-index order, or indexing throws.
        if(upgradableLevels.Count > 0)
        {
            _wave.Level = upgradableLevels[0];
            _blob.Level = upgradableLevels[1];
            _fever.Level = upgradableLevels[2];
            _freeze.Level = upgradableLevels[3];
            _monet.Level = upgradableLevels[4];
            _marble.Level = upgradableLevels[5];
            _league.Level = upgradableLevels[6];
            
        }
        
        _uiController.UpdateWave(_wave);
        _uiController.UpdateBlob(_blob);
        _uiController.UpdateFever(_fever);
        _uiController.UpdateFreeze(_freeze);
        _uiController.UpdateMonet(_monet);
        _uiController.UpdateMarble(_marble);
        _uiController.UpdateLeague(_league, 0, true);
        
        _uiController.CheckIfAvailable(this);
        // Fraction of the league cost already collected, e.g. 150 collected against a cost of 300
        // gives 0.5.
        _uiController.SetLeagueSlider(totalCoins / _league.GetCost());
        _uiController.UpdateTotalCoins(_totalCoins);

        // Adding zero refreshes the coin display, saves both totals and rechecks availability
        // without moving the league bar.
        AddCoins(0);

        // Runs after the coins are set because the card choice compares upgrade costs with _coins.
        CheckAndEnableLowPriceKiwi();

        _eventParams.Add("location", string.Empty);
        _eventParams.Add("value", 0);

        // Covers a save in which the league threshold was already reached.
        if(_totalCoins >= _league.GetCost())
        {
            _uiController.UnlockLeagueButton();
        }

        _uiController.UpdatePremiumMoney();


    }

    /// <summary>
    /// Coroutine that shows the race result over about 5.5 seconds and leaves the final payout in
    /// _currentGain and the place in _currentPlace; it credits nothing itself.
    /// </summary>
    public IEnumerator EndGameGain(int place, int nbJoueur)
    {
        // Rank multiplier: 1st gives 10, 2nd–3rd give 5, 4th–5th give 3, 6th–10th give 2, anything
        // lower gives 1.
        int combo = 1;
        string rankString = "TH";
        if (place == 1)
        {
            combo = 10;
        }
        else if (place <= 3)
        {
            combo = 5;
        }
        else if (place <= 5)
        {
            combo = 3;
        }
        else if (place <= 10)
        {
            combo = 2;
        }

        // English ordinal suffix, with endings 11, 12 and 13 kept as TH: 21 gives 21ST, 112 gives
        // 112TH.
        if(place % 10 == 1 && place % 100 - 11 != 0)
        {
            rankString = "ST";
        }
        else if(place % 10 == 2 && place % 100 - 12 != 0)
        {
            rankString = "ND";
        }
        else if (place % 10 == 3 && place % 100 - 13 != 0)
        {
            rankString = "RD";
        }

        _uiController.SetEndGame(place + rankString);

        yield return StaticWaitForSeconds.wfs1_5;
        _uiController.SetTransitionGameObjectActive(true, CustomAdsManager.Instance.HasNoAds);
        // The base payout is the value of the league level already owned, doubled while the money
        // bonus runs.
        _currentGain = _league.GetPreviousValue();
        if(_spellBehaviour.IsBonusMoneyRunning())
        {
            _currentGain *= 2;
        }

        // Float division, so a monet value of 25 gives 1.25.
        float coefMoney = (100 + _monet.GetPreviousValue()) / 100;

        // Previews the payout with the 4× factor that DoubleRaceEarnings applies.
        _uiController.SetTextButtonEarned(_currentGain * coefMoney * combo * 4);

        _uiController.SetTextEarnLeague("+ " + DoubleStringify.Stringify(_currentGain, 2));

        _uiController.SetTextEarnMoney("x " + coefMoney);
        _uiController.SetTextEarnRank("x " + combo);
        // The cooldown text counts down from 5 to 1 alongside the animated total.
        _uiController.SetTextCooldown("5");

        yield return StaticWaitForSeconds.wfs0_5;
        _uiController.SetTextEarned(_currentGain, false);
        yield return StaticWaitForSeconds.wfs0_5;


        // Each multiplication is followed by rounding up to a whole number: base 10 with
        // coefficient 1.25 gives 12.5, which becomes 13, and combo 5 then gives 65.
        _currentGain *= coefMoney;
        if (_currentGain % 1 > 0)
        {
            _currentGain += (1 - (_currentGain % 1));
        }

        _uiController.SetTextCooldown("4");
        yield return StaticWaitForSeconds.wfs0_25;
        _uiController.SetTextEarned(_currentGain, false);
        yield return StaticWaitForSeconds.wfs0_75;


        _currentGain *= combo;
        if (_currentGain % 1 > 0)
        {
            _currentGain += (1 - (_currentGain % 1));
        }

        _uiController.SetTextEarned(_currentGain, false);
        // Kept for LaunchEndGame, which runs later.
        _currentPlace = place;
        _uiController.SetTextCooldown("3");
        yield return StaticWaitForSeconds.wfs1;
        _uiController.SetTextCooldown("2");
        yield return StaticWaitForSeconds.wfs1;
        _uiController.SetTextCooldown("1");      
    }

    /// <summary>
    /// Credits the stored payout, so it must follow EndGameGain; a multiplied payout also counts
    /// toward the league total.
    /// </summary>
    public void LaunchEndGame()
    {
        AddCoins(_currentGain);
        _gameController.EndGame(_currentPlace, _currentGain);
        _uiController.SetTextCooldown("1");
        // Plays the reward effect only if DoubleRaceEarnings or SetActiveEffect set the flag.
        LaunchRewardedEffect();
    }

    public int GetNbRaces(double timePassedInSeconds)
    {
        // The cast truncates: 100 seconds at 35 per race gives 2.
        return (int)(timePassedInSeconds / _wbRaceTimeInSeconds);
    }

    /// <summary>
    /// Offline payout: league value × monet coefficient × 1.5 × races × _wbCoef, then rounded up,
    /// then multiplied for VIP.
    /// </summary>
    public double GetWelcomeBackCoins(int nbRace)
    {
        double result = _league.GetPreviousValue();

        result *= (100 + _monet.GetPreviousValue()) / 100;

        result *= 1.5f;

        result *= nbRace;

        result *= _wbCoef;

        // Adds the missing fraction without checking for one first, so a whole result also gains
        // 1: 10 × 1 × 1.5 × 2 × 0.2 gives 6, which becomes 7.
        result += 1 - (result % 1);

        // Applied after rounding, so with the default coefficient of 2 the result stays whole.
        if (_isVIP)
        {
            result *= _coefWbPremiumMoney;
        }

        return result;
    }

    /// <summary>
    /// Coins for a span of seconds, counted as two races' worth per 30 seconds: league value 10,
    /// monet value 0 and 60 seconds give 10 × 1 × 2 × 2 = 40, then 41 after the final step.
    /// </summary>
    public double GetAdsTimeCoins(double secondPassed)
    {
        double result = _league.GetPreviousValue(); //coins by 2nd

        result *= (100 + _monet.GetPreviousValue()) / 100;
        result *= 2; //Place Moyenne
        result *= secondPassed / 30; //normalisation 30s

        if (_spellBehaviour.IsBonusMoneyRunning())
        {
            result *= 2;
        }

        // The same unconditional round-up as the welcome-back payout.
        result += 1 - (result % 1);
        return result;
    }

    /// <summary>
    /// Purchases pay by passing a negative sum; every call saves coins and the league total and
    /// refreshes button availability.
    /// </summary>
    public void AddCoins(double somme, bool fromAds = false)
    {
        _coins += somme;
        _uiController.UpdateCoins(_coins);
        _gameController.SaveCoins(_coins);
        // Only gains count toward the league, and none once the league is at max, so spending
        // never lowers league progress.
        if (somme > 0 && !_league.IsLevelMax())
        {
            // Ad rewards still add to the total but skip the animated bar.
            if (!fromAds)
            {
                // Receives the total before the addition so the bar can animate from the old value
                // to the new.
                StartCoroutine(_uiController.UpdateLeagueBar(_totalCoins, somme, _league.GetCost()));
            }
            _totalCoins += somme;
            _uiController.UpdateTotalCoins(_totalCoins);
        }
        _gameController.SaveTotalCoins(_totalCoins);
        _uiController.CheckIfAvailable(this);
    }

    /// <summary>
    /// Multiplies the stored race payout by 4 and flags the reward effect; it only has an effect
    /// between EndGameGain and LaunchEndGame.
    /// </summary>
    public void DoubleRaceEarnings()
    {
        _currentGain *= 4;
        _uiController.SetTextEarned(_currentGain,true);
        _activeEffect = true;
    }

    public void LaunchRewardedEffect()
    {
        if (_activeEffect)
        {
            // Turning the object off first restarts it even if it is still active from an earlier
            // play.
            _doubleEffectGameObject.SetActive(false);
            _doubleEffectGameObject.SetActive(true);
            _activeEffect = false;
        }
    }

    
    /// <summary>
    /// Starts at most one card per call, picked at random among upgrades 0–4 that are not maxed and
    /// cost more than the current coins; marble and league are never offered.
    /// </summary>
    public void CheckAndEnableLowPriceKiwi()
    {
        // No cards are offered before stage 3.
        if(_gameController.GetCurrentStage() < 3)
        {
            return;
        }

        bool shouldShowLowCostKiwi = true;
        // Any card already visible blocks a new one.
        for (int i = 0, n = _carteKiwis.Length; i < n; i++)
        {
            if (_carteKiwis[i].activeInHierarchy)
            {
                shouldShowLowCostKiwi = false;
            }
        }

        if (shouldShowLowCostKiwi)
        {
            List<int> listRandomIndex = new List<int>();

            if (!_wave.IsLevelMax() && _wave.GetCost() > _coins)
                listRandomIndex.Add(0);

            if (!_blob.IsLevelMax() && _blob.GetCost() > _coins)
                listRandomIndex.Add(1);

            if (!_fever.IsLevelMax() && _fever.GetCost() > _coins)
                listRandomIndex.Add(2);

            if (!_freeze.IsLevelMax() && _freeze.GetCost() > _coins)
                listRandomIndex.Add(3);

            if (!_monet.IsLevelMax() && _monet.GetCost() > _coins)
                listRandomIndex.Add(4);

            if (listRandomIndex.Count > 0)
            {
                // The int overload of Random.Range excludes its upper bound, so the pick is always
                // a valid list position.
                StartCoroutine(EnableCarteKiwi(listRandomIndex[UnityEngine.Random.Range(0, listRandomIndex.Count)]));
            }
        }
    }

    public void RemoveCarteKiwi(int index)
    {
        _carteKiwis[index].SetActive(false);
    }

    /// <summary>
    /// Shows the card one second later, once a rewarded ad is ready, polling every 0.05 s for about
    /// 6 s; if none becomes ready the card stays hidden.
    /// </summary>
    public IEnumerator EnableCarteKiwi(int index)
    {
        AdsCenter adsCenter = AdsCenter.Instance;

        yield return StaticWaitForSeconds.wfs1;

        float timer = 0;
        while (!adsCenter.IsRewardedReady && timer < 6)
        {
            // The timer counts polls rather than real time, so the limit is 120 polls.
            timer += 0.05f;
            yield return StaticWaitForSeconds.wfs0_05;
        }

        if (adsCenter.IsRewardedReady)
        {
            _carteKiwis[index].SetActive(true);

        }
    }

    
    /// <summary>
    /// Grants upgrade 0–4 without charge; the card is hidden first so the follow-up check can offer
    /// a new one.
    /// </summary>
    public void UpgradeWithAds(int index)
    {
        RemoveCarteKiwi(index);
        switch (index)
        {
            case 0:
                UpgradeWave(true);
                break;
            case 1:
                UpgradeBlob(true);
                break;
            case 2:
                UpgradeStar(true);
                break;
            case 3:
                UpgradeSlowTime(true);
                break;
            case 4:
                UpgradeMonet(true);
                break;
            default:
                break;
        }
        CheckAndEnableLowPriceKiwi();
    }

    /// <summary>
    /// The paid upgrades share one pattern: pay, raise the level, refresh, save by index, log, and
    /// start a card for the same index if the next level cannot be afforded.
    /// </summary>
    public void UpgradeWave(bool fromAds = false)
    {
        if (!fromAds)
        {
            // Charged before the level rises because GetCost returns the price of the next level,
            // read from the current one.
            AddCoins(-_wave.GetCost());
        }  
        _wave.Level += 1;
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateWave(_wave);
        // Index 0 matches the position Init reads this level from.
        _gameController.SaveUpgradable(0, _wave.Level);
        AnalyticsCenter.SendEvent("wave upgrade:" + _wave.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);

        _uiController.CloseTuto();

        // Ad-granted upgrades skip this because UpgradeWithAds rechecks cards itself.
        if(!_wave.IsLevelMax() && _coins < _wave.GetCost() && !fromAds)
        {
            StartCoroutine(EnableCarteKiwi(0));
        }
    }

    public void UpgradeBlob(bool fromAds = false)
    {
        if (!fromAds)
        {
            AddCoins(-_blob.GetCost());
        }
        _blob.Level += 1;
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateBlob(_blob);
        _gameController.SaveUpgradable(1, _blob.Level);

        AnalyticsCenter.SendEvent("blob upgrade:" + _blob.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        if (!_blob.IsLevelMax() && _coins < _blob.GetCost() && !fromAds)
        {
            StartCoroutine(EnableCarteKiwi(1));
        }
    }

    /// <summary>
    /// Buys the _fever upgrade, saved at index 2 and offered by card index 2.
    /// </summary>
    public void UpgradeStar(bool fromAds = false)
    {
        if (!fromAds)
        {
            AddCoins(-_fever.GetCost());
        }
        _fever.Level += 1;
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateFever(_fever);
        _gameController.SaveUpgradable(2, _fever.Level);
        AnalyticsCenter.SendEvent("fever upgrade:" + _fever.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        if (!_fever.IsLevelMax() && _coins < _fever.GetCost() && !fromAds)
        {
            StartCoroutine(EnableCarteKiwi(2));
        }
    }

    /// <summary>
    /// Buys the _freeze upgrade, saved at index 3 and offered by card index 3.
    /// </summary>
    public void UpgradeSlowTime(bool fromAds = false)
    {
        if (!fromAds)
        {
            AddCoins(-_freeze.GetCost());
        }
        _freeze.Level += 1;
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateFreeze(_freeze);
        _gameController.SaveUpgradable(3, _freeze.Level);
        AnalyticsCenter.SendEvent("freeze upgrade:" + _freeze.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        if (!_freeze.IsLevelMax() && _coins < _freeze.GetCost() && !fromAds)
        {
            StartCoroutine(EnableCarteKiwi(3));
        }

    }

    /// <summary>
    /// Buys _monet, whose owned value sets the coin coefficient used in every payout formula here.
    /// </summary>
    public void UpgradeMonet(bool fromAds = false)
    {
        if (!fromAds)
        {
            AddCoins(-_monet.GetCost());
        }
        _monet.Level += 1;
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateMonet(_monet);
        _gameController.SaveUpgradable(4, _monet.Level);
        AnalyticsCenter.SendEvent("monet upgrade:" + _monet.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
        if (!_monet.IsLevelMax() && _coins < _monet.GetCost() && !fromAds)
        {
            StartCoroutine(EnableCarteKiwi(4));
        }
    }

    /// <summary>
    /// Buys _marble with no ad path and no card; GameController is told a marble was added before
    /// the level is saved at index 5.
    /// </summary>
    public void UpgradeBalls()
    {
        AddCoins(-_marble.GetCost());
        _marble.Level += 1;
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateMarble(_marble);
        _gameController.MarbleAdded();
        _gameController.SaveUpgradable(5, _marble.Level);
        AnalyticsCenter.SendEvent("marble upgrade:" + _marble.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);

        _uiController.CloseTuto();
    }

    /// <summary>
    /// Paid from _totalCoins by resetting it to 0, not from _coins; anything collected above the
    /// cost is discarded.
    /// </summary>
    public void UpgradeLeague()
    {
        _totalCoins = 0;
        _uiController.UpdateTotalCoins(_totalCoins);
        _gameController.SaveTotalCoins(0);
        // The premium reward uses the level before the increment: upgrading from level 1 gives 3.
        int premiumGained = (_league.Level + 2);
        AddPremiumMoney(premiumGained);
        EventGainPremium(AD_LOCATION.LEAGUE, premiumGained);
        _league.Level += 1; 
        _uiController.CheckIfAvailable(this);
        _uiController.UpdateLeague(_league, premiumGained, false);
        
        _gameController.SaveUpgradable(6, _league.Level);

        AnalyticsCenter.SendEvent("league upgrade:" + _league.Level, _unitDict,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);

        // Checked after the increment, so the rating prompt appears on every league upgrade that
        // reaches level 3 or higher.
        if (_league.Level > 2)
        {
            CustomAdsManager.Instance.ShowRateNoPromise();
        }
    }

    /// <summary>
    /// Each availability check returns false at or past LevelMax, then compares the next level's
    /// cost with _coins; only the league check uses _totalCoins instead.
    /// </summary>
    public bool CheckIfWaveAvailable()
    {
        if (_wave.Level >= _wave.LevelMax)
            return false;
        return (_wave.GetCost() <= _coins);
    }

    public bool CheckIfBlobAvailable()
    {
        if (_blob.Level >= _blob.LevelMax)
            return false;
        return (_blob.GetCost() <= _coins);
    }

    public bool CheckIfFeverAvailable()
    {
        if (_fever.Level >= _fever.LevelMax)
            return false;
        return (_fever.GetCost() <= _coins);
    }

    public void SetActiveEffect()
    {
        _activeEffect = true;
    }

    /// <summary>
    /// Acts only at wave level 1 or lower: it calls EnableDash and EnableFreeze with false and
    /// shows tutorial step 3 when the wave upgrade is affordable.
    /// </summary>
    public void TutoDash()
    {
        if (_wave.Level > 1)
        {
            return;
        }
        _uiController.EnableDash(false);
        _uiController.EnableFreeze(false);
        if (_wave.GetCost() <= _coins)
        {
            _uiController.SetTutoWithIndex(3);
        }
    }

    public void TutoMarble()
    {
        // Shows tutorial step 5 whenever the marble upgrade is affordable, at any level.
        if (_marble.GetCost() <= _coins)
        {
            _uiController.SetTutoWithIndex(5);
        }
    }

    public bool CheckIfFreezeAvailable()
    {
        if (_freeze.Level >= _freeze.LevelMax)
            return false;
        return (_freeze.GetCost() <= _coins);
    }

    public bool CheckIfMonetAvailable()
    {
        if (_monet.Level >= _monet.LevelMax)
            return false;
        return (_monet.GetCost() <= _coins);
    }

    public bool CheckIfMarbleAvailable()
    {
        if (_marble.Level >= _marble.LevelMax)
            return false;
        return (_marble.GetCost() <= _coins);
    }

    public bool CheckIfLeagueAvailable()
    {
        if (_league.Level >= _league.LevelMax)
            return false;
        return (_league.GetCost() <= _totalCoins);
    }


    //Premium money manager

    public void InitPremiumMoney()
    {
        _premiumMoney = _gameController.GetPlayerPrefPremiumMoney();
    }

    /// <summary>
    /// Writes the location name and amount into the shared _eventParams before sending, so neither
    /// premium event carries values left by the other.
    /// </summary>
    public void EventBuyPremium(AD_LOCATION location, int value)
    {
        if (!string.IsNullOrEmpty(location.ToString()))
        {
            _eventParams["location"] = location.ToString();
            _eventParams["value"] = value;
        }
        else
        {
            return;
        }
        AnalyticsCenter.SendEvent("premiumSpent", _eventParams,
               AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
    }

    public void EventGainPremium(AD_LOCATION location, int value)
    {
        if (!string.IsNullOrEmpty(location.ToString()))
        {
            _eventParams["location"] = location.ToString();
            _eventParams["value"] = value;
        }
        else
        {
            return;
        }

        AnalyticsCenter.SendEvent("premiumGained", _eventParams,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
    }

    public void BuyPremiumKiwi(int index)
    {
        // Each premium purchase costs 3; with fewer, the method calls ShowVIP with the inverse of
        // the VIP flag and spends nothing.
        if (_premiumMoney < 3)
        {
            _uiController.ShowVIP(!_isVIP);
            return;
        }
        AddPremiumMoney(-3);
        // Reuses the ad path, which hides the card, upgrades for free and rechecks cards.
        UpgradeWithAds(index);
        // Also the location logged for an index outside 0–4.
        AD_LOCATION location = AD_LOCATION.KIWI_MONET;
        switch (index)
        {
            case 0://Wave
                location = AD_LOCATION.KIWI_WAVE;
                break;
            case 1://Blob
                location = AD_LOCATION.KIWI_BLOB;
                break;
            case 2://Fever
                location = AD_LOCATION.KIWI_FEVER;
                break;
            case 3://Freeze
                location = AD_LOCATION.KIWI_FREEZE;
                break;
            case 4://Monet
                location = AD_LOCATION.KIWI_MONET;
                break;
            default:
                break;
        }

        EventBuyPremium(location, 3);
    }

    public void BuyPremiumWelcomeBack()
    {
        if (_premiumMoney < 3)
        {
            _uiController.ShowVIP(!_isVIP);
            return;
        }
        AddPremiumMoney(-3);
        _gameController.DoubleWelcomeBack();
        EventBuyPremium(AD_LOCATION.WELCOMEBACK, 3);
    }

    public void BuyPremiumRaceEarnings()
    {
        if (_premiumMoney < 3)
        {
            _uiController.ShowVIP(!_isVIP);
            return;
        }
        AddPremiumMoney(-3);
        _gameController.DoubleRaceEarnings();
        EventBuyPremium(AD_LOCATION.END_GAMES, 3);
    }

    public void BuyPremiumBonusMoney()
    {
        if (_premiumMoney < 3)
        {
            _uiController.ShowVIP(!_isVIP);
            return;
        }
        AddPremiumMoney(-3);
        _spellBehaviour.ActiveMoneyBuff();
        EventBuyPremium(AD_LOCATION.MONEY, 3);
    }

    public void BuyPremiumBonusCooldown()
    {
        if (_premiumMoney < 3)
        {
            _uiController.ShowVIP(!_isVIP);
            return;
        }
        AddPremiumMoney(-3);
        _spellBehaviour.ActiveCooldownBuff();
        EventBuyPremium(AD_LOCATION.COOLDOWN, 3);
    }

    public void CollectDailyPremiumMoney()
    {
        // Adds a fixed 20 on each call.
        AddPremiumMoney(20);
        EventGainPremium(AD_LOCATION.SUBSCRIPTION, 20);
    }
    public void AddPremiumMoney(int value)
    {
        _premiumMoney += value;

        // Negative balances clamp at 0, so overspending loses the excess instead of leaving a
        // debt.
        if(_premiumMoney < 0)
        {
            _premiumMoney = 0;
        }

        _gameController.SetPlayerPrefPremiumMoney(_premiumMoney);
        _uiController.UpdatePremiumMoney();
    }

    public int GetPremiumMoney()
    {
        return _premiumMoney;
    }

    public void SetVIP(bool isVip)
    {
        // Read by the welcome-back multiplier and by the ShowVIP calls in the premium purchases.
        _isVIP = isVip;
    }
        
    public void SetKiwiChosen(int index)
    {
        // Uses the same 0–4 mapping as UpgradeWithAds; other values do nothing.
        switch(index){
            case 0:
                _uiController.SetKiwiChosen(_wave);
                break;
            case 1:
                _uiController.SetKiwiChosen(_blob);
                break;
            case 2:
                _uiController.SetKiwiChosen(_fever);
                break;
            case 3:
                _uiController.SetKiwiChosen(_freeze);
                break;
            case 4:
                _uiController.SetKiwiChosen(_monet);
                break;

            default:
                break;
        }

    }

   
}
