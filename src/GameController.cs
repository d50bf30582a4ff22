using System.Collections.Generic;
using UnityEngine;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Analytics;
using PatternSpawner;
using Statics;

/// <summary>
/// The start of the race scene. Start loads the save and the upgrade data, then initialises the
/// scene's controllers in the order their Init needs: ads first (it reads the stage and the A/B
/// group and sets CustomAdsManager.Instance, which the UI and coins use), the UI (caches the
/// camera and physics step), coins (sets the upgrade levels that colours, balls and patterns
/// read), colours, players, balls and patterns. A race runs from Play to EndGame; each physics
/// step in between drives the players and the props.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance;

    [SerializeField] private CustomAdsManager _customAdsManager;
    [SerializeField] private UiController _uiController;
    [SerializeField] private CoinsController _coinsController;
    [SerializeField] private ColorController _colorController;
    [SerializeField] private PlayerController[] _playerControllers;
    [SerializeField] private BallsController _ballsController;
    [SerializeField] private Spawner _spawner;
    [SerializeField] private StartBehaviour _startBehaviour;
    [SerializeField] private WinController _winController;

    [Header("Upgrades")]
    [SerializeField] private string _upgradesDataPath = UpgradeData.DefaultPath;
    // The same assets CoinsController holds, in SaveUpgradable's index order.
    [SerializeField] private Upgradable _wave;
    [SerializeField] private Upgradable _blob;
    [SerializeField] private Upgradable _fever;
    [SerializeField] private Upgradable _freeze;
    [SerializeField] private Upgradable _monet;
    [SerializeField] private Upgradable _marble;
    [SerializeField] private LeagueUpgradable _league;

    [Header("Popups")]
    // Popups that must be closed before the first race starts (welcome back, daily reward).
    [SerializeField] private GameObject[] _popUpGameObjects = new GameObject[0];

    private SaveManager _saveManager;

    private bool _started;
    private bool _raceRunning;
    private bool _firstRaceLaunched;
    private bool _isVip;
    private double _welcomeBackGain;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _saveManager = DataSaveModule.Load<SaveManager>();
        UpgradeData.LoadInto(_upgradesDataPath, _wave, _blob, _fever, _freeze, _monet, _marble, _league);

        int stage = _saveManager.CurrentStage;

        _customAdsManager.Init();
        _uiController.Init(stage);
        _coinsController.Init(_saveManager.UpgradablesLevels, _saveManager.Coins, _saveManager.TotalCoins);
        _colorController.Init(stage, _saveManager.ColorChosen);
        for (int i = 0; i < _playerControllers.Length; i++)
        {
            _playerControllers[i].Init();
        }
        _ballsController.SpawnBalls();
        _spawner.Init();

        _started = true;

        bool welcomeBack = OfferWelcomeBack();

        // The VIP state as known now (cached flag, or the store check if it already answered);
        // a later answer comes through ActivateVip.
        _isVip = _customAdsManager.HasNoAds;
        if (_isVip)
        {
            _customAdsManager.ShowDailyReward();
        }

        // After a welcome back, its popup opens the VIP popup when closed
        // (UiController.OpenWIPAfterWelcomeback). Otherwise the VIP popup is offered from stage 1
        // on; closing it, or not showing it, starts the first race unless a popup is waiting.
        if (!welcomeBack)
        {
            _uiController.ShowVIP(!_isVip && stage > 0);
        }
    }

    /// <summary>
    /// The time since the saved time stamp gives races and coins. The plain gain is credited now;
    /// DoubleWelcomeBack raises it to the seven-fold gain the button shows.
    /// </summary>
    private bool OfferWelcomeBack()
    {
        double timeStamp = _saveManager.TimeStamp;
        if (timeStamp <= 0)
        {
            return false;
        }

        double timePassedInSeconds = (DataCache.GetTimeStamp() - timeStamp) / 1000d;
        int nbRaces = _coinsController.GetNbRaces(timePassedInSeconds);
        if (nbRaces <= 0)
        {
            return false;
        }

        _welcomeBackGain = _coinsController.GetWelcomeBackCoins(nbRaces);
        _uiController.SetWelcomeBack(_welcomeBackGain, nbRaces);
        _coinsController.AddCoins(_welcomeBackGain);
        StartCoroutine(_uiController.CheckIfRewardedReady(REWARDED_TYPE.WELCOME_BACK));
        return true;
    }

    private void FixedUpdate()
    {
        if (!_raceRunning)
        {
            return;
        }
        _ballsController.FixedUpdateBallController();
        _spawner.PatternsFixedUpdate();
    }

    public bool WillPopUp()
    {
        for (int i = 0; i < _popUpGameObjects.Length; i++)
        {
            if (_popUpGameObjects[i].activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts the race readied by Start or EndGame: opens the start door and sets the players'
    /// marbles going.
    /// </summary>
    public void Play()
    {
        _firstRaceLaunched = true;
        _raceRunning = true;

        _uiController.SetTransitionGameObjectActive(false, _customAdsManager.HasNoAds);
        _winController.NewRace();
        _startBehaviour.Play();
        _ballsController.Play();

        OldGameEvents.StartGame(GAME_TYPE.STAGE, GetCurrentStage());
    }

    /// <summary>
    /// Called once the race's gain is credited (CoinsController.LaunchEndGame). Every race moves
    /// on to the next stage, whatever the place.
    /// </summary>
    public void EndGame(int place, float gain)
    {
        _raceRunning = false;

        int stage = GetCurrentStage();
        // A race has no death item; the event still wants a string.
        OldGameEvents.EndGame(GAME_TYPE.STAGE, COMPLETION_STATUS.COMPLETE, gain, place == 1, string.Empty, stage);
        _saveManager.CurrentStage = stage + 1;

        // Readies the next race: new patterns, closed door, players waiting, balls at the start.
        _spawner.ResetPattern();
        _spawner.NextStage();
        _startBehaviour.Reset();
        for (int i = 0; i < _playerControllers.Length; i++)
        {
            _playerControllers[i].Init();
        }
        _ballsController.SpawnBalls();
        _uiController.SetClosestTransform(null);
        _uiController.UpdateCurrentRace();
        OnBoarding(stage + 1);

        _customAdsManager.InterstitialThenNextStage();
    }

    /// <summary>
    /// Reveals in this session what UiController.Init hides below a stage: reaching stage 1
    /// shows the first three skills, the money, league, VIP and settings entries; stage 2 shows
    /// Freeze, the marble window and the bonuses.
    /// </summary>
    private void OnBoarding(int stage)
    {
        switch (stage)
        {
            case 1:
                _uiController.SetNewSkillOnBoarding(0);
                _uiController.UnlockSkill(0);
                _uiController.UnlockSkill(1);
                _uiController.UnlockSkill(2);
                _uiController.SetOnBoarding(1);
                _uiController.SetOnBoarding(3);
                break;
            case 2:
                _uiController.SetNewSkillOnBoarding(3);
                _uiController.UnlockSkill(3);
                _uiController.SetOnBoarding(2);
                break;
        }
    }

    public void MarbleAdded()
    {
        _ballsController.AddNewMarble();
        // A marble bought during a race joins it straight away; between races every ball is put
        // back at the start.
        if (_raceRunning)
        {
            _ballsController.Play();
        }
        else
        {
            _ballsController.SpawnBalls();
        }
    }

    public void DoubleRaceEarnings()
    {
        _coinsController.DoubleRaceEarnings();
    }

    /// <summary>
    /// Gives the seven-fold gain the welcome-back button shows (rounded up as it is shown); the
    /// plain gain was credited when it was offered. Only once per welcome back.
    /// </summary>
    public void DoubleWelcomeBack()
    {
        if (_welcomeBackGain <= 0)
        {
            return;
        }

        double gain = _welcomeBackGain * 7d;
        if (gain % 1d > 0d) gain += 1 - (gain % 1d);

        _coinsController.AddCoins(gain - _welcomeBackGain, true);
        _uiController.WelcomeBackRewardedClicked(gain);
        _welcomeBackGain = 0;
    }

    /// <summary>
    /// The no-ads subscription was confirmed or has ended. Confirmed before the first race, it
    /// closes the VIP popup and starts the race unless a popup is waiting.
    /// </summary>
    public void ActivateVip(bool isVip)
    {
        _isVip = isVip;
        _coinsController.SetVIP(isVip);
        _uiController.SetVIP(isVip);

        // During Start the rest is done once the controllers are ready.
        if (!_started || !isVip)
        {
            return;
        }

        _customAdsManager.ShowDailyReward();
        if (!_firstRaceLaunched)
        {
            _uiController.ShowVIP(false);
        }
    }

    public int GetCurrentStage()
    {
        return _saveManager.CurrentStage;
    }

    public int GetABTestGroup()
    {
        return _saveManager.AbTestAds;
    }

    public void SetABTestGroup(int index)
    {
        _saveManager.AbTestAds = index;
    }

    public int GetPlayerPrefPremiumMoney()
    {
        return _saveManager.PremiumMoney;
    }

    public void SetPlayerPrefPremiumMoney(int premiumMoney)
    {
        _saveManager.PremiumMoney = premiumMoney;
    }

    public void SaveCoins(double coins)
    {
        _saveManager.Coins = coins;
    }

    public void SaveTotalCoins(double totalCoins)
    {
        _saveManager.TotalCoins = totalCoins;
    }

    /// <summary>
    /// Index order: wave, blob, fever, freeze, monet, marble, league. The whole list is written
    /// from the assets' levels, so a first save holds all seven.
    /// </summary>
    public void SaveUpgradable(int index, int level)
    {
        List<int> levels = new List<int>
        {
            _wave.Level, _blob.Level, _fever.Level, _freeze.Level, _monet.Level, _marble.Level, _league.Level
        };
        levels[index] = level;
        _saveManager.UpgradablesLevels = levels;
    }

    /// <summary>
    /// Keeps the chosen colour and the time the player left, for the next welcome back.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            SaveBeforeLeaving();
        }
    }

    private void OnApplicationQuit()
    {
        SaveBeforeLeaving();
    }

    private void SaveBeforeLeaving()
    {
        if (_saveManager == null)
        {
            return;
        }
        _saveManager.ColorChosen = _colorController.GetColorChosen();
        _saveManager.TimeStamp = DataCache.GetTimeStamp();
    }
}
