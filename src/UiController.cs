/*
 * Drives the race game's on-screen interface: it shows and hides panels as stages and onboarding
 * steps unlock features, and it refreshes upgrade, league, coin and premium-currency displays. It
 * also steers the 2D camera toward the lowest racer, runs tutorial pauses by changing the time
 * scale, and starts coroutines that wait for a rewarded ad before enabling reward buttons. Init
 * must run first, because it caches the camera singleton and the physics timestep that later calls
 * rely on. Most methods only update widgets. A few also call back into GameController,
 * CoinsController or the ads and analytics singletons, for example to add league coins, remove
 * upgrade markers, show interstitials or start play.
 */
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;

public class UiController : MonoBehaviour
{
     /// <summary>
     /// Fraction of the league bar's per-call step that UpdateLeagueBar adds each frame. At 0.001
     /// the bar needs 1000 frames to cover any step, whatever its size.
     /// </summary>
     [Header("League")]
     [SerializeField] private float _sliderSpeed = 0.001f;

     /// <summary>
     /// Parameter payload for every analytics event sent here. Init puts a single "value" entry of
     /// 1f into it.
     /// </summary>
     Dictionary<string, System.Object> _unitDict = new Dictionary<string, System.Object>();



     /// <summary>
     /// Sets up the UI for the given stage. Stage 0 hides every skill, upgrade, window and bonus
     /// widget. Stage 1 hides only the freeze skill, the marble window and the two bonus widgets.
     /// Stage 2 and any other value hide nothing. Because Dictionary.Add throws on a duplicate key,
     /// this method may run only once per instance.
     /// </summary>
     public void Init(int currentStage)
     {
          _unitDict.Add("value", 1f);

          switch (currentStage)
          {
               case 0:
                    _dashButton.gameObject.SetActive(false);
                    _blobButton.gameObject.SetActive(false);
                    _feverButton.gameObject.SetActive(false);
                    _freezeButton.gameObject.SetActive(false);
                    _dashUpgrade.SetActive(false);
                    _blobUpgrade.SetActive(false);
                    _feverUpgrade.SetActive(false);
                    _freezeUpgrade.SetActive(false);
                    _moneyWindow.SetActive(false);
                    _marbleWindow.SetActive(false);
                    _leagueWindow.SetActive(false);
                    _bonusMoneyGameObject.SetActive(false);
                    _bonusCooldownGameObject.SetActive(false);
                    _vipButtonGameObject.SetActive(false);
                    _settingsGameObject.SetActive(false);
                    break;
               case 1:
                    _freezeButton.gameObject.SetActive(false);
                    _freezeUpgrade.SetActive(false);
                    _marbleWindow.SetActive(false);
                    _bonusMoneyGameObject.SetActive(false);
                    _bonusCooldownGameObject.SetActive(false);
                    break;
               case 2:

                    break;
               default:

                    break;
          }
          // The camera singleton is cached here. UpdateProgressBar uses it, so it needs Init to
          // have run before it is called.
          _proCamera2D = ProCamera2D.Instance;
          GamePanel();
          UpdateCurrentRace();
          // Keeps the normal physics step, so that CloseTuto can restore it after SetTutoWithIndex
          // has shrunk it for slow motion.
          _fixedDeltaTime = Time.fixedDeltaTime;

          _whiteFrameInitPos = _whiteframeTransform.position;
     }

     public void GamePanel()
     {
          _gamePanel.SetActive(true);
     }
     /// <summary>
     /// Despite its name, this method chooses which racer the camera follows. The camera tracks the
     /// racer with the lowest y, and a different racer takes over only when it is more than 0.3
     /// below the recorded y. For example, with _closestPosY at -10, a racer at -10.2 is ignored,
     /// while one at -10.4 replaces the target.
     /// </summary>
     public void UpdateProgressBar(Transform playerTransform)
     {

          var dist = Vector3.Distance(playerTransform.position, _finishTransform.position);
          if (_closestPlayer != playerTransform)
          {

               // The 0.3 margin stops two racers at nearly the same height from swapping the
               // camera target every frame.
               if (playerTransform.position.y < _closestPosY - 0.3f)
               {
                    _closestPlayer = playerTransform;
                    _proCamera2D.RemoveAllCameraTargets();
                    _proCamera2D.AddCameraTarget(_closestPlayer);
                    _closestPosY = _closestPlayer.position.y;
               }

          }
          else if (playerTransform.position.y < _closestPosY && _closestPlayer == playerTransform)
          {
               _closestPosY = _closestPlayer.position.y;
          }



     }
     public void UpdateCoins(double coins)
     {
          _textCurrentCoins.text = DoubleStringify.Stringify(coins);
     }
     public void UpdateTotalCoins(double totalCoins)
     {
          _textTotalCoins.text = DoubleStringify.Stringify(totalCoins) + " $";
     }

     /// <summary>
     /// Shows or hides the stage transition. If hasNoAds is true, it also hides the cross-promo and
     /// moves the white frame to the position of its VIP anchor. If hasNoAds is false, both are
     /// left as they are.
     /// </summary>
     public void SetTransitionGameObjectActive(bool active, bool hasNoAds)
     {
          _transitionStageGameObject.SetActive(active);
          if (hasNoAds)
          {
               _crossPromoGameObject.SetActive(false);
               _whiteframeTransform.position = _whiteframeTransformWhenVIP.position;
          }
     }
        
     /// <summary>
     /// Sets the tracked racer without changing the camera's targets. It resets the recorded depth
     /// to 0, so another racer must go below -0.3 before it can take over. The tracked racer itself
     /// only updates the depth once it goes below 0.
     /// </summary>
     public void SetClosestTransform(Transform transf)
     {
          _closestPlayer = transf;
          _closestPosY = 0;
     }
     /// <summary>
     /// Fills in the welcome-back popup with the offline gain and the number of races. The button
     /// shows seven times the gain, rounded up to a whole number.
     /// </summary>
     public void SetWelcomeBack(double gain, int nbRace)
     {
          _welcomeBackGameObject.SetActive(true);
          _buttonDoubleWelcomeBack.gameObject.SetActive(true);
          _textWbRace.text = nbRace.ToString();
          _textWbGain.text = DoubleStringify.Stringify(gain) + "  $";

          gain = gain * 7;
          // Rounds up any fractional part. For example, a gain of 2.5 becomes 17.5 after
          // multiplying by 7, and then 18.
          if (gain % 1d > 0d) gain += 1 - (gain % 1d);

          _textButtonWbGain.text = DoubleStringify.Stringify(gain) + "  $";
          // Non-VIP players see the VIP image at 20% opacity, which marks that feature as locked.
          if (!_isVIP)
          {
               var col = Color.white;
               col.a = 0.2f;
               _welcomeBackVIPImage.color = col;
          }
          else
          {
               _welcomeBackVIPImage.color = Color.white;
          }
     }

     /// <summary>
     /// Resets the end-screen earnings to 0 and back to white, which undoes the yellow that
     /// SetTextEarned applies to a doubled reward. It also starts waiting for a rewarded ad to
     /// enable the double-earnings button.
     /// </summary>
     public void SetEndGame(string text)
     {
          StartCoroutine(CheckIfRewardedReady(REWARDED_TYPE.ENDGAME));
          SetTextEarned(0);
          _textTsRank.text = text;
          _textTsEarned.color = Color.white;
     }
     /// <summary>
     /// Coroutine that animates the league slider from currentProgress/maxProgress to
     /// (currentProgress+addProgress)/maxProgress. For example, with current 50, add 25 and max
     /// 100, the bar starts at 0.5 with a step of 0.25. Each frame it adds 0.25 × _sliderSpeed
     /// until it reaches 0.75, and then it snaps to exactly 0.75.
     /// </summary>
     public IEnumerator UpdateLeagueBar(double currentProgress, double addProgress, double maxProgress)
     {
          // Rebind resets the slider animator, so the trigger set after the wait starts its
          // animation from the beginning.
          _leagueSliderAnimator.Rebind();

          yield return StaticWaitForSeconds.wfs1;
          _leagueSliderAnimator.SetTrigger("Trigger");

          float progress = (float)(currentProgress / maxProgress);
          // A bar that is already full waits a second time before the loop. The loop then exits at
          // once because progress is not below 1.
          if (progress >= 1f) yield return StaticWaitForSeconds.wfs1;


          float step = (float)(addProgress / maxProgress);
          float goal = (float)((currentProgress + addProgress) / maxProgress);

          _leagueSlider.value = progress;
          // The loop stops at the goal or at 1, whichever comes first. If addProgress is zero or
          // negative, the goal is not above the start and the loop body never runs.
          while (progress < goal && progress < 1f)
          {
               progress += step * _sliderSpeed;
               _leagueSlider.value = progress;
               yield return null;
          }
          // Snapping to the goal corrects any overshoot from the last increment. A goal above 1 is
          // left to the slider's own value range.
          _leagueSlider.value = goal;

          _leagueSliderAnimator.SetTrigger("Stop");

          // The next-league button is unlocked only when the animated value has reached 1. This
          // does not happen on stage 1.
          if (_gameController.GetCurrentStage() != 1 && progress >= 1f)
          {
               UnlockLeagueButton();
          }

     }

     public void UnlockLeagueButton()
     {
          _buttonNextLeagueGameObject.SetActive(true);
     }
     /// <summary>
     /// Asks CoinsController to upgrade the league, then empties the bar for the new league's
     /// progress.
     /// </summary>
     public void ClickedOnUpgradeLeague()
     {
          _coinsController.UpgradeLeague();
          _leagueSlider.value = 0;
     }

     public void SetLeagueWindowActive()
     {
          _leagueWindow.SetActive(true);
     }
     /// <summary>
     /// Coroutine shared by the four rewarded-ad offers. It shows a loading indicator for the given
     /// type and polls AdsCenter until a rewarded ad is ready, with no time limit. It then swaps
     /// the indicator back for the button. The premium double-earnings button is switched on for
     /// every type, not only for ENDGAME.
     /// </summary>
     public IEnumerator CheckIfRewardedReady(REWARDED_TYPE type)
     {

          AdsCenter adsCenter = AdsCenter.Instance;

          _buttonDoubleRaceEarningsPremium.gameObject.SetActive(true);

          float timer = 0;



          // The ENDGAME and WELCOME_BACK types hide their ad button while loading, so it cannot be
          // pressed before an ad exists. The MONEY and COOLDOWN types only toggle their loading
          // widget.
          switch (type)
          {
               case REWARDED_TYPE.ENDGAME:
                    _buttonDoubleRaceEarnings.gameObject.SetActive(false);
                    _loadingDoubleRaceEarnings.SetActive(true);
                    break;
               case REWARDED_TYPE.WELCOME_BACK:
                    _buttonDoubleWelcomeBack.gameObject.SetActive(false);
                    _loadingDoubleWelcomeBack.SetActive(true);
                    break;
               case REWARDED_TYPE.MONEY:
                    _loadingBonusMoney.SetActive(true);
                    break;
               case REWARDED_TYPE.COOLDOWN:
                    _loadingBonusCooldown.SetActive(true);
                    break;
          }

          while (!adsCenter.IsRewardedReady)
          {
               // In this loop timer is counted but never read. Only readiness ends the wait.
               timer += 0.05f;
               yield return StaticWaitForSeconds.wfs0_05;
          }

          switch (type)
          {
               case REWARDED_TYPE.ENDGAME:
                    _buttonDoubleRaceEarnings.gameObject.SetActive(true);
                    _loadingDoubleRaceEarnings.SetActive(false);
                    break;
               case REWARDED_TYPE.WELCOME_BACK:
                    _buttonDoubleWelcomeBack.gameObject.SetActive(true);
                    _loadingDoubleWelcomeBack.SetActive(false);
                    break;
               case REWARDED_TYPE.MONEY:
                    _loadingBonusMoney.SetActive(false);
                    break;
               case REWARDED_TYPE.COOLDOWN:
                    _loadingBonusCooldown.SetActive(false);
                    break;
          }


     }
     /// <summary>
     /// Sends the event "moneybonusclicked:1", because the interpolated value is the literal 1, to
     /// five analytics providers. It then waits for a rewarded ad for the money bonus.
     /// </summary>
     public void OpenMoneyBonus()
     {
          AnalyticsCenter.SendEvent($"moneybonusclicked:{1}",
                                                   _unitDict,
                                                   AnalyticsCenter.PROVIDERS.UNITY |
                                                   AnalyticsCenter.PROVIDERS.FACEBOOK |
                                                   AnalyticsCenter.PROVIDERS.WEB_GL |
                                                   AnalyticsCenter.PROVIDERS.ANSWERS |
                                                   AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);



          StartCoroutine(CheckIfRewardedReady(REWARDED_TYPE.MONEY));
     }
     /// <summary>
     /// Works the same way as OpenMoneyBonus, but with the cooldown event name and the COOLDOWN
     /// loading widget.
     /// </summary>
     public void OpenCoolDownBonus()
     {
          AnalyticsCenter.SendEvent($"cooldownbonusclicked:{1}",
                                                   _unitDict,
                                                   AnalyticsCenter.PROVIDERS.UNITY |
                                                   AnalyticsCenter.PROVIDERS.FACEBOOK |
                                                   AnalyticsCenter.PROVIDERS.WEB_GL |
                                                   AnalyticsCenter.PROVIDERS.ANSWERS |
                                                   AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
          StartCoroutine(CheckIfRewardedReady(REWARDED_TYPE.COOLDOWN));
     }

     /// <summary>
     /// Logs the welcome-back click and then tries to play the rewarded ad within a time limit.
     /// </summary>
     public void ClickOnCollectWelcomeBack()
     {
          AnalyticsCenter.SendEvent($"welcomebackrewardedclicked:{1}",
                                                   _unitDict,
                                                   AnalyticsCenter.PROVIDERS.UNITY |
                                                   AnalyticsCenter.PROVIDERS.FACEBOOK |
                                                   AnalyticsCenter.PROVIDERS.WEB_GL |
                                                   AnalyticsCenter.PROVIDERS.ANSWERS |
                                                   AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);

          StartCoroutine(CheckIfWelcomeBackReady());
     }
     /// <summary>
     /// Unlike CheckIfRewardedReady, this wait gives up. The timer grows by 0.05 per wait, so about
     /// 120 polls pass before it reaches 6. If an ad became ready in time, it is played through
     /// CustomAdsManager. Otherwise the double button is shown again so the player can retry.
     /// </summary>
     public IEnumerator CheckIfWelcomeBackReady()
     {

          AdsCenter adsCenter = AdsCenter.Instance;

          float timer = 0;

          _loadingDoubleWelcomeBack.SetActive(true);


          while (!adsCenter.IsRewardedReady && timer < 6f)
          {
               timer += 0.05f;
               yield return StaticWaitForSeconds.wfs0_05;
          }

          // The ad counts as ready in time only if the timer is still below 6. An ad that becomes
          // ready on the same poll where the timer reaches 6 is treated as a timeout.
          if (timer < 6f)
          {
               CustomAdsManager.Instance.RewardedWelcomeBack();
          }
          else
          {
               _buttonDoubleWelcomeBack.gameObject.SetActive(true);
          }

          _loadingDoubleWelcomeBack.SetActive(false);
     }
     public void SetTextEarnLeague(string text)
     {
          _textEarnLeague.text = text;
     }
     public void SetTextEarnMoney(string text)
     {
          _textEarnMoney.text = text;
     }
     public void SetTextEarnRank(string text)
     {
          _textEarnRank.text = text;
     }

     public void SetTextCooldown(string text)
     {
          _textTsCooldown.text = text;
     }
     /// <summary>
     /// Refreshes the six upgrade entries. Each one gets its "available" badge, its button's
     /// interactable state and its cost colour: white when affordable, and white at 65% opacity
     /// when not. Availability comes from the coinsController argument, but marker removal always
     /// goes through the _coinsController field. The skill upgrades pass index 0 (wave), 1 (blob),
     /// 2 (fever) or 3 (freeze) to RemoveCarteKiwi, and the money upgrade passes 4. The marble
     /// upgrade removes nothing.
     /// </summary>
     public void CheckIfAvailable(CoinsController coinsController)
     {
          Color col = Color.white;
          col.a = 0.65f;

          bool isAv = coinsController.CheckIfMonetAvailable();

          // The money and marble entries also toggle an extra feedback object. The four skill
          // entries do not have one.
          _availableMonet.SetActive(isAv);
          _monetFeedBack.SetActive(isAv);
          _buttonUpgradeMonet.interactable = isAv;
          if (isAv)
          {
               _textCostMonet.color = Color.white;
               _coinsController.RemoveCarteKiwi(4);
          }
          else
          {
               _textCostMonet.color = col;
          }

          isAv = coinsController.CheckIfMarbleAvailable();

          _availableMarble.SetActive(isAv);
          _marbleFeedBack.SetActive(isAv);
          _buttonUpgradeMarble.interactable = isAv;
          if (isAv)
          {
               _textCostMarble.color = Color.white;
          }
          else
          {
               _textCostMarble.color = col;
          }

          isAv = coinsController.CheckIfWaveAvailable();

          _availableWave.SetActive(isAv);
          _buttonUpgradeWave.interactable = isAv;
          if (isAv)
          {
               _textCostWave.color = Color.white;
               _coinsController.RemoveCarteKiwi(0);

          }
          else
          {
               _textCostWave.color = col;
          }

          isAv = coinsController.CheckIfBlobAvailable();

          _availableBlob.SetActive(isAv);
          _buttonUpgradeBlob.interactable = isAv;
          if (isAv)
          {
               _textCostBlob.color = Color.white;
               _coinsController.RemoveCarteKiwi(1);
          }
          else
          {
               _textCostBlob.color = col;
          }

          isAv = coinsController.CheckIfFeverAvailable();

          _availableFever.SetActive(isAv);
          _buttonUpgradeFever.interactable = isAv;
          if (isAv)
          {
               _textCostFever.color = Color.white;
               _coinsController.RemoveCarteKiwi(2);
          }
          else
          {
               _textCostFever.color = col;
          }

          isAv = coinsController.CheckIfFreezeAvailable();

          _availableFreeze.SetActive(isAv);
          _buttonUpgradeFreeze.interactable = isAv;
          if (isAv)
          {
               _textCostFreeze.color = Color.white;
               _coinsController.RemoveCarteKiwi(3);
          }
          else
          {
               _textCostFreeze.color = col;
          }
     }

     /// <summary>
     /// Shows the wave upgrade's bonus percentage and level. The cost text reads "MAX" once Level
     /// reaches LevelMax, and otherwise shows the formatted cost. Every upgrade display refresh
     /// then goes through CheckIfInterstitial.
     /// </summary>
     public void UpdateWave(Upgradable upgradable)
     {
          _textBonusWave.text = "+ " + upgradable.GetPreviousValue() + " %";
          _textLevelWave.text = "Level " + upgradable.Level;
          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostWave.text = "MAX";
          }
          else _textCostWave.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost());
          CheckIfInterstitial();
     }

     /// <summary>
     /// Same layout as UpdateWave, but for the blob upgrade's texts.
     /// </summary>
     public void UpdateBlob(Upgradable upgradable)
     {
          _textBonusBlob.text = "+ " + upgradable.GetPreviousValue() + " %";
          _textLevelBlob.text = "Level " + upgradable.Level;
          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostBlob.text = "MAX";
          }
          else _textCostBlob.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost());
          CheckIfInterstitial();
     }

     /// <summary>
     /// Same layout as UpdateWave, but for the fever upgrade's texts.
     /// </summary>
     public void UpdateFever(Upgradable upgradable)
     {
          _textBonusFever.text = "+ " + upgradable.GetPreviousValue() + " %";
          _textLevelFever.text = "Level " + upgradable.Level;
          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostFever.text = "MAX";
          }
          else _textCostFever.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost());
          CheckIfInterstitial();
     }

     /// <summary>
     /// Same layout as UpdateWave, but for the freeze upgrade. The interstitial check is on the
     /// same line as the else branch, yet it runs in both cases.
     /// </summary>
     public void UpdateFreeze(Upgradable upgradable)
     {
          _textBonusFreeze.text = "+ " + upgradable.GetPreviousValue() + " %";
          _textLevelFreeze.text = "Level " + upgradable.Level;
          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostFreeze.text = "MAX";
          }
          else _textCostFreeze.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost()); CheckIfInterstitial();
     }

     /// <summary>
     /// The money upgrade has no level text, only its bonus and cost.
     /// </summary>
     public void UpdateMonet(Upgradable upgradable)
     {
          _textBonusMonet.text = "+ " + upgradable.GetPreviousValue() + " %";

          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostMonet.text = "MAX";
          }
          else _textCostMonet.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost());
          CheckIfInterstitial();
     }

     /// <summary>
     /// The marble bonus is shown as a count of extra marbles, one less than the previous value.
     /// For example, a value of 3 reads "+ 2 MARBLES".
     /// </summary>
     public void UpdateMarble(Upgradable upgradable)
     {
          _textBonusMarble.text = "+ " + (upgradable.GetPreviousValue() - 1) + " MARBLES";
          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostMarble.text = "MAX";
          }
          else _textCostMarble.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost());
          CheckIfInterstitial();
     }

     /// <summary>
     /// Shows an end-game interstitial on every upgrade display refresh, but only for players in
     /// A/B test group 2 who are past stage 1.
     /// </summary>
     public void CheckIfInterstitial()
     {
          if (_gameController.GetABTestGroup() == 2 && _gameController.GetCurrentStage() > 1)
          {
               CustomAdsManager.Instance.ShowEndGameInterstitial();
          }
     }
     /// <summary>
     /// Maps Level-1 from 0 to 15 onto five tiers (Bronze, Silver, Gold, Platinum, Diamond), each
     /// with three sub-ranks numbered 3, 2 and 1, and then Legend. For example, Level 5 gives index
     /// 4, which is "Silver 2". Levels outside 1 to 16 keep the default name "Bronze 3" and leave
     /// both sprites unchanged.
     /// </summary>
     public void UpdateLeague(Upgradable upgradable, int premiumGain = 0, bool init = false)
     {

          var leagueName = "Bronze 3";
          switch (upgradable.Level - 1)
          {
               case 0:
                    leagueName = "Bronze 3";
                    _imgCurrentLeague.sprite = _bronzeSprite;
                    _imgNewLeague.sprite = _bronzeSprite;
                    _textCurrentLeague.text = "3";
                    break;
               case 1:
                    leagueName = "Bronze 2";
                    _imgCurrentLeague.sprite = _bronzeSprite;
                    _imgNewLeague.sprite = _bronzeSprite;
                    _textCurrentLeague.text = "2";
                    break;
               case 2:
                    leagueName = "Bronze 1";
                    _imgCurrentLeague.sprite = _bronzeSprite;
                    _imgNewLeague.sprite = _bronzeSprite;
                    _textCurrentLeague.text = "1";
                    break;
               case 3:
                    leagueName = "Silver 3";
                    _imgCurrentLeague.sprite = _silverSprite;
                    _imgNewLeague.sprite = _silverSprite;
                    _textCurrentLeague.text = "3";
                    break;
               case 4:
                    leagueName = "Silver 2";
                    _imgCurrentLeague.sprite = _silverSprite;
                    _imgNewLeague.sprite = _silverSprite;
                    _textCurrentLeague.text = "2";
                    break;
               case 5:
                    leagueName = "Silver 1";
                    _imgCurrentLeague.sprite = _silverSprite;
                    _imgNewLeague.sprite = _silverSprite;
                    _textCurrentLeague.text = "1";
                    break;
               case 6:
                    leagueName = "Gold 3";
                    _imgCurrentLeague.sprite = _goldSprite;
                    _imgNewLeague.sprite = _goldSprite;
                    _textCurrentLeague.text = "3";
                    break;
               case 7:
                    leagueName = "Gold 2";
                    _imgCurrentLeague.sprite = _goldSprite;
                    _imgNewLeague.sprite = _goldSprite;
                    _textCurrentLeague.text = "2";
                    break;
               case 8:
                    leagueName = "Gold 1";
                    _imgCurrentLeague.sprite = _goldSprite;
                    _imgNewLeague.sprite = _goldSprite;
                    _textCurrentLeague.text = "1";
                    break;
               case 9:
                    leagueName = "Platinum 3";
                    _imgCurrentLeague.sprite = _platinumSprite;
                    _imgNewLeague.sprite = _platinumSprite;
                    _textCurrentLeague.text = "3";
                    break;
               case 10:
                    leagueName = "Platinum 2";
                    _imgCurrentLeague.sprite = _platinumSprite;
                    _imgNewLeague.sprite = _platinumSprite;
                    _textCurrentLeague.text = "2";
                    break;
               case 11:
                    leagueName = "Platinum 1";
                    _imgCurrentLeague.sprite = _platinumSprite;
                    _imgNewLeague.sprite = _platinumSprite;
                    _textCurrentLeague.text = "1";
                    break;
               case 12:
                    leagueName = "Diamond 3";
                    _imgCurrentLeague.sprite = _diamondSprite;
                    _imgNewLeague.sprite = _diamondSprite;
                    _textCurrentLeague.text = "3";
                    break;
               case 13:
                    leagueName = "Diamond 2";
                    _imgCurrentLeague.sprite = _diamondSprite;
                    _imgNewLeague.sprite = _diamondSprite;
                    _textCurrentLeague.text = "2";
                    break;
               case 14:
                    leagueName = "Diamond 1";
                    _imgCurrentLeague.sprite = _diamondSprite;
                    _imgNewLeague.sprite = _diamondSprite;
                    _textCurrentLeague.text = "1";
                    break;
               // Legend has no sub-rank, so _textCurrentLeague keeps whatever number it showed
               // before.
               case 15:
                    leagueName = "Legend";
                    _imgCurrentLeague.sprite = _legendSprite;
                    _imgNewLeague.sprite = _legendSprite;
                    break;

          }

          _textNewLeague.text = leagueName + " LEAGUE";

          _textGainPremiumleague.text = "+" + premiumGain;

          // The cost text uses >=, but the max-level panel swap below uses ==. A level above
          // LevelMax therefore shows "MAX" without swapping panels.
          if (upgradable.Level >= upgradable.LevelMax)
          {
               _textCostLeague.text = "MAX";
          }
          else _textCostLeague.text = "$ " + DoubleStringify.Stringify(upgradable.GetCost());

          if (upgradable.Level == upgradable.LevelMax)
          {
               _leagueNormalGameObject.SetActive(false);
               _leagueLvMAXGameObject.SetActive(true);
          }

          // A real promotion pays a tenth of GetCost() as coins, and half of that above level 8.
          // For example, a cost of 5000 pays 500, or 250 at level 9. Level 1 and calls with init
          // set to true show no reward and add nothing.
          if (upgradable.Level > 1 && !init)
          {
               _leagueChangeGameObject.SetActive(true);

               double gain = upgradable.GetCost() / 10f;
               if (upgradable.Level > 8) gain/=2;

               _textGainleague.text = "+ " + DoubleStringify.Stringify(gain) + " $";
               _coinsController.AddCoins(gain);
          }

     }

     /// <summary>
     /// Opens the new-skill popup. The index picks which animation the animator plays through its
     /// "Index" parameter.
     /// </summary>
     public void SetNewSkillOnBoarding(int index = 0)
     {
          _newSkillGameObject.SetActive(true);
          _newSkillAnimator.SetInteger("Index", index);
     }

     /// <summary>
     /// The coef is cast to float and set on the slider as it is. Values outside the slider's range
     /// are handled by the slider itself.
     /// </summary>
     public void SetLeagueSlider(double coef)
     {
          _leagueSlider.value = (float)(coef);
     }
     /// <summary>
     /// Reveals UI step by step during onboarding. Index 1 shows the VIP button, the money window
     /// and the settings. Index 2 shows the marble window and the bonus widgets. Index 3 shows the
     /// league window. Index 0 changes nothing.
     /// </summary>
     public void SetOnBoarding(int index = 0)
     {
          // Turning the start counter off and then on again makes it run its enable-time behaviour
          // again, for every index except 0.
          if (index != 0)
          {
               _startCounterGameObject.SetActive(false);
               _startCounterGameObject.SetActive(true);
          }
          switch (index)
          {
               case 0:


                    break;
               case 1:
                    _vipButtonGameObject.SetActive(true);
                    _moneyWindow.SetActive(true);
                    _settingsGameObject.SetActive(true);
                    CheckIfAvailable(_coinsController);
                    break;
               case 2:
                    _marbleWindow.SetActive(true);
                    CheckIfAvailable(_coinsController);
                    _bonusMoneyGameObject.SetActive(true);
                    _bonusCooldownGameObject.SetActive(true);
                    break;
               case 3:
                    _leagueWindow.SetActive(true);
                    break;
          }
     }

     /// <summary>
     /// Shows the use button and the upgrade panel for skill 0 (dash), 1 (blob), 2 (fever) or 3
     /// (freeze). It then refreshes availability so the new upgrade entry shows its correct state.
     /// Other indices only trigger the refresh.
     /// </summary>
     public void UnlockSkill(int index = 0)
     {
          switch (index)
          {
               case 0:
                    _dashButton.gameObject.SetActive(true);
                    _dashUpgrade.SetActive(true);
                    break;
               case 1:
                    _blobButton.gameObject.SetActive(true);
                    _blobUpgrade.SetActive(true);
                    break;
               case 2:
                    _feverButton.gameObject.SetActive(true);
                    _feverUpgrade.SetActive(true);
                    break;
               case 3:
                    _freezeButton.gameObject.SetActive(true);
                    _freezeUpgrade.SetActive(true);
                    break;
          }
          CheckIfAvailable(_coinsController);


     }

     /// <summary>
     /// Places the tutorial pointer over a target. Cases 3, 5 and any unknown index keep the
     /// near-pause time scale of 0.00001 and leave the physics step alone. Cases 0, 1, 2 and 4 run
     /// at a time scale of 0.05 instead.
     /// </summary>
     public void SetTutoWithIndex(int index = 0)
     {
          Time.timeScale = 0.00001f;

          Transform t = null;

          switch (index)
          {
               case 0:
                    Time.timeScale = 0.05f;
                    // Scaling the physics step with the time scale (0.05 × 0.02 = 0.001) keeps
                    // physics updates in step with slowed time, so motion stays smooth.
                    Time.fixedDeltaTime = Time.timeScale * 0.02f;
                    _textTuto.text = "USE  SKILL";
                    t = _dashTransf;
                    break;
               case 1:
                    Time.timeScale = 0.05f;
                    Time.fixedDeltaTime = Time.timeScale * 0.02f;
                    // Cases 1 and 2 set no text, so the pointer keeps whatever label the previous
                    // tutorial left.
                    t = _blobButton.transform;
                    break;
               case 2:
                    Time.timeScale = 0.05f;
                    Time.fixedDeltaTime = Time.timeScale * 0.02f;
                    t = _feverButton.transform;
                    break;
               case 3:
                    _textTuto.text = "UPGRADE  SKILL";
                    t = _dashUpgrade.transform;
                    break;

               case 4:
                    t = _freezeTransf;
                    _textTuto.text = "USE  SKILL";
                    Time.timeScale = 0.05f;
                    Time.fixedDeltaTime = Time.timeScale * 0.02f;
                    break;

               case 5:
                    t = _buttonUpgradeMarble.transform;
                    _textTuto.text = "ADD NEW MARBLE";
                    // Hides the league-change popup so the marble upgrade button it would cover
                    // can be pointed at.
                    _leagueChangeGameObject.SetActive(false);
                    break;


               default:
                    // An unknown index points at this controller's own transform, so t is never
                    // null when it is used below.
                    t = this.transform;
                    break;
          }

          _tutoTransform.position = t.position;
          _tutoTransform.gameObject.SetActive(true);
     }


     public void EnableDash(bool enable)
     {
          _dashButton.interactable = enable;
     }
     public void EnableFreeze(bool enable)
     {
          _freezeButton.interactable = enable;
     }
     public void SetEndGameTrigger()
     {
          _endgGameAnimator.SetTrigger("Trigger");
     }
     /// <summary>
     /// Coroutine for the skill tutorials. It disables all four skill buttons, then checks dash,
     /// blob and fever in turn after fixed waits. A tutorial appears only if something else has
     /// made that button interactable again during the wait, for example EnableDash for the dash
     /// button.
     /// </summary>
     public IEnumerator PrepareDash()
     {

          _dashButton.interactable = false;
          _blobButton.interactable = false;
          _freezeButton.interactable = false;
          _feverButton.interactable = false;

          yield return StaticWaitForSeconds.wfs3;
          yield return StaticWaitForSeconds.wfs3;

          yield return StaticWaitForSeconds.wfs1;

          if (_dashButton.IsInteractable())
          {
               SetTutoWithIndex(0);
          }

          yield return StaticWaitForSeconds.wfs3;
          yield return StaticWaitForSeconds.wfs3;

          if (_blobButton.IsInteractable())
          {
               SetTutoWithIndex(1);
          }

          yield return StaticWaitForSeconds.wfs3;
          yield return StaticWaitForSeconds.wfs3;
          yield return StaticWaitForSeconds.wfs0_5;

          if (_feverButton.IsInteractable())
          {
               SetTutoWithIndex(2);
          }
     }
     /// <summary>
     /// Same idea as PrepareDash, but only for freeze. Its tutorial also requires the league level
     /// to be below 2.
     /// </summary>
     public IEnumerator PrepareFreeze()
     {
          _freezeButton.interactable = false;

          yield return StaticWaitForSeconds.wfs3;
          yield return StaticWaitForSeconds.wfs3;

          if (_freezeButton.IsInteractable() && _league.Level < 2)
          {
               SetTutoWithIndex(4);
          }
     }
     /// <summary>
     /// Shows the doubled welcome-back gain in yellow and hides both double buttons, so the reward
     /// cannot be doubled twice.
     /// </summary>
     public void WelcomeBackRewardedClicked(double gain)
     {
          _buttonDoubleWelcomeBack.gameObject.SetActive(false);
          _buttonDoubleWelcomeBackPremium.gameObject.SetActive(false);
          _textWbGain.text = DoubleStringify.Stringify(gain) + "  $";
          _textWbGain.color = Color.yellow;
     }
     public void SetTextButtonEarned(double gain)
     {
          _textButtonTsEarned.text = DoubleStringify.Stringify(gain) + " $";
     }

     /// <summary>
     /// With isDouble set, the amount turns yellow and both double buttons are hidden. SetEndGame
     /// turns the colour back to white.
     /// </summary>
     public void SetTextEarned(double gain, bool isDouble = false)
     {
          _textTsEarned.text = DoubleStringify.Stringify(gain) + " $";
          if (isDouble)
          {
               _textTsEarned.color = Color.yellow;
               _buttonDoubleRaceEarnings.gameObject.SetActive(false);
               _buttonDoubleRaceEarningsPremium.gameObject.SetActive(false);
          }

     }

     /// <summary>
     /// Undoes SetTutoWithIndex by restoring normal time and the physics step that Init cached.
     /// </summary>
     public void CloseTuto()
     {
          Time.timeScale = 1f;
          Time.fixedDeltaTime = _fixedDeltaTime;
          _tutoTransform.gameObject.SetActive(false);
     }

     public void CloseLeague()
     {
          _leagueAnimator.SetTrigger("Trigger");
     }


     /// <summary>
     /// The stage is zero-based, so stage 0 reads "RACE 1".
     /// </summary>
     public void UpdateCurrentRace()
     {
          _textCurrentRace.text = "RACE " + (_gameController.GetCurrentStage() + 1);
     }

     /// <summary>
     /// When the VIP popup closes, play starts the first time that GameController reports no popup
     /// waiting. _gameLaunched keeps Play from being called twice by this instance.
     /// </summary>
     public void ShowVIP(bool active)
     {

          _vipPopupGameObject.SetActive(active);

          if (!active && !_gameLaunched && !_gameController.WillPopUp())
          {
               _gameLaunched = true;
               _gameController.Play();
          }
     }

     public void OpenWIPAfterWelcomeback()
     {
          _vipPopupGameObject.SetActive(true);
     }
     /// <summary>
     /// VIP players lose the buy button and the popup. The stored flag also changes the
     /// welcome-back image and the premium warnings.
     /// </summary>
     public void SetVIP(bool isVip)
     {
          _isVIP = isVip;
          _vipButtonGameObject.SetActive(!isVip);
          if (isVip)
          {
               _vipPopupGameObject.SetActive(false);
          }
     }

     /// <summary>
     /// Shows the premium balance and restarts its animation. The "not enough" images appear only
     /// for VIP players holding fewer than 3 units. For example, a VIP with 2 sees them, while a
     /// non-VIP with 0 does not.
     /// </summary>
     public void UpdatePremiumMoney()
     {
          int premium = _coinsController.GetPremiumMoney();
          _textPremiumMoney.text = premium.ToString();
          _premiumCurrencyAnimator.Rebind();

          if (premium < 3 && _isVIP)
          {
               for (int i = 0; i < _premiumNotEnoughs.Length; i++)
               {
                    _premiumNotEnoughs[i].enabled = true;
               }
          }
          else
          {
               for (int i = 0; i < _premiumNotEnoughs.Length; i++)
               {
                    _premiumNotEnoughs[i].enabled = false;
               }
          }
     }

     /// <summary>
     /// Reports the popup as displayed only if it is also active through all its parents, not just
     /// on its own.
     /// </summary>
     public bool IsVIPDisplay()
     {
          return _vipPopupGameObject.activeInHierarchy;
     }

     /// <summary>
     /// Shows the current level and the next one. The next level reads "LEVEL MAX" when level+1
     /// reaches LevelMax. For example, level 4 with a LevelMax of 5 shows "LEVEL 4" and then "LEVEL
     /// MAX".
     /// </summary>
     public void SetKiwiChosen(Upgradable upgradable)
     {
          int level = upgradable.Level;
          _textKiwiLevelBefore.text = "LEVEL " + level;

          if (level + 1 >= upgradable.LevelMax)
          {
               _textKiwiLevelAfter.text = "LEVEL MAX";
          }
          else _textKiwiLevelAfter.text = "LEVEL " + (level + 1);


     }


     [Header("Game")]

     [SerializeField] GameObject _gamePanel;
     [SerializeField] GameObject _settingsGameObject;
     [SerializeField] Transform _startTransform;
     [SerializeField] GameObject _startCounterGameObject;

     [Header("EndGame")]
     [SerializeField] Transform _finishTransform;
     [SerializeField] Text _textTotalCoins;
     [SerializeField] Text _textCurrentCoins;
     [SerializeField] Text _textCurrentRace;
     [SerializeField] Text _textTsRank;
     [SerializeField] Text _textTsEarned;
     [SerializeField] Text _textButtonTsEarned;
     [SerializeField] Text _textEarnLeague;
     [SerializeField] Text _textEarnMoney;
     [SerializeField] Text _textEarnRank;
     [SerializeField] Text _textTsCooldown;
     [SerializeField] Animator _endgGameAnimator;
     [SerializeField] GameObject _leagueChangeGameObject;
     [SerializeField] GameObject _transitionStageGameObject;
     /// <summary>
     /// SetTransitionGameObjectActive moves this frame onto the VIP anchor's position when ads are
     /// off.
     /// </summary>
     [SerializeField] RectTransform _whiteframeTransform;
     [SerializeField] RectTransform _whiteframeTransformWhenVIP;

     [Header("Premium")]
     [SerializeField] Text _textPremiumMoney;
     /// <summary>
     /// Warning images that UpdatePremiumMoney enables all together or disables all together.
     /// </summary>
     [SerializeField] Image[] _premiumNotEnoughs;
     [SerializeField] Animator _premiumCurrencyAnimator;
     [SerializeField] Button _buttonDoubleRaceEarningsPremium;
     [SerializeField] Button _buttonDoubleWelcomeBackPremium;
     [SerializeField] GameObject _vipPopupGameObject;
     [SerializeField] GameObject _vipButtonGameObject;

     [Header("WelcomeBack")]
     [SerializeField] Text _textWbRace;
     [SerializeField] Text _textWbGain;
     [SerializeField] Text _textButtonWbGain;
     [SerializeField] GameObject _welcomeBackGameObject;
     [SerializeField] Image _welcomeBackVIPImage;

     [SerializeField] Text _textNewLeague;
     [SerializeField] Text _textCurrentLeague;
     [SerializeField] Text _textGainleague;
     [SerializeField] Text _textGainPremiumleague;
     [SerializeField] Image _imgCurrentLeague;
     [SerializeField] Image _imgNewLeague;
     [SerializeField] Animator _leagueAnimator;
     [SerializeField] Animator _leagueSliderAnimator;

     [SerializeField] Slider _leagueSlider;
     [SerializeField] GameObject _leagueNormalGameObject;
     [SerializeField] GameObject _leagueLvMAXGameObject;
     [SerializeField] GameObject _buttonNextLeagueGameObject;



     [Header("Ads")]
     [SerializeField] Button _buttonDoubleWelcomeBack;
     [SerializeField] Button _buttonDoubleRaceEarnings;
     [SerializeField] GameObject _loadingDoubleWelcomeBack;
     [SerializeField] GameObject _loadingDoubleRaceEarnings;
     [SerializeField] GameObject _loadingBonusMoney;
     [SerializeField] GameObject _loadingBonusCooldown;
     [SerializeField] GameObject _crossPromoGameObject;

     [SerializeField] Text _textKiwiLevelBefore;
     [SerializeField] Text _textKiwiLevelAfter;


     [Header("Levels")]
     [SerializeField]
     Text _textLevelWave;
     [SerializeField]
     Text _textLevelBlob;
     [SerializeField]
     Text _textLevelFever;
     [SerializeField]
     Text _textLevelFreeze;

     [Header("Costs")]
     [SerializeField]
     Text _textCostWave;
     [SerializeField]
     Text _textCostBlob;
     [SerializeField]
     Text _textCostFever;
     [SerializeField]
     Text _textCostFreeze;
     [SerializeField]
     Text _textCostMonet;
     [SerializeField]
     Text _textCostMarble;
     [SerializeField]
     Text _textCostLeague;

     [Header("Bonus")]
     [SerializeField]
     Text _textBonusWave;
     [SerializeField]
     Text _textBonusBlob;
     [SerializeField]
     Text _textBonusFever;
     [SerializeField]
     Text _textBonusFreeze;
     [SerializeField]
     Text _textBonusMonet;
     [SerializeField]
     Text _textBonusMarble;

     [Header("Bonus")]
     [SerializeField]
     Button _buttonUpgradeWave;
     [SerializeField]
     Button _buttonUpgradeBlob;
     [SerializeField]
     Button _buttonUpgradeFever;
     [SerializeField]
     Button _buttonUpgradeFreeze;
     [SerializeField]
     Button _buttonUpgradeMonet;
     [SerializeField]
     Button _buttonUpgradeMarble;

     [Header("Availables")]
     [SerializeField]
     GameObject _availableOngletSpell;
     [SerializeField]
     GameObject _availableWave;
     [SerializeField]
     GameObject _availableBlob;
     [SerializeField]
     GameObject _availableFever;
     [SerializeField]
     GameObject _availableFreeze;
     [SerializeField]
     GameObject _availableMonet;
     [SerializeField]
     GameObject _availableMarble;
     [Header("Sprite")]
     [SerializeField]
     Sprite _bronzeSprite;
     [SerializeField]
     Sprite _silverSprite;
     [SerializeField]
     Sprite _goldSprite;
     [SerializeField]
     Sprite _platinumSprite;
     [SerializeField]
     Sprite _diamondSprite;
     [SerializeField]
     Sprite _legendSprite;

     [Header("Tutos")]
     [SerializeField]
     Text _textTuto;

     [SerializeField]
     GameObject _newSkillGameObject;
     [SerializeField]
     Animator _newSkillAnimator;
     [SerializeField]
     Transform _dashTransf;
     [SerializeField]
     Transform _feverTransf;
     [SerializeField]
     Transform _freezeTransf;

     [SerializeField]
     Button _dashButton;
     [SerializeField]
     Button _blobButton;
     [SerializeField]
     Button _feverButton;
     [SerializeField]
     Button _freezeButton;
     [SerializeField]
     GameObject _dashUpgrade;
     [SerializeField]
     GameObject _blobUpgrade;
     [SerializeField]
     GameObject _feverUpgrade;
     [SerializeField]
     GameObject _freezeUpgrade;
     [SerializeField]
     GameObject _moneyWindow;
     [SerializeField]
     GameObject _marbleWindow;
     [SerializeField]
     GameObject _leagueWindow;

     [SerializeField]
     GameObject _bonusMoneyGameObject;
     [SerializeField]
     GameObject _bonusCooldownGameObject;

     [SerializeField]
     GameObject _monetFeedBack;
     [SerializeField]
     GameObject _marbleFeedBack;

     /// <summary>
     /// Tutorial pointer, moved onto its target and shown by SetTutoWithIndex and hidden by
     /// CloseTuto.
     /// </summary>
     [SerializeField]
     Transform _tutoTransform;

     [Header("Other")]
     [SerializeField]
     GameController _gameController;
     [SerializeField]
     CoinsController _coinsController;
     /// <summary>
     /// Only its Level is read here, by PrepareFreeze to allow the freeze tutorial below level 2.
     /// </summary>
     [SerializeField]
     Upgradable _league;


     /// <summary>
     /// Physics step cached by Init. It stays 0 until Init runs, and CloseTuto writes it back to
     /// Time.fixedDeltaTime.
     /// </summary>
     private float _fixedDeltaTime;
     private float _currentProgress;

     /// <summary>
     /// The racer the camera is currently set to follow. Both UpdateProgressBar and
     /// SetClosestTransform replace it.
     /// </summary>
     private Transform _closestPlayer  = null;

     private Vector3 _whiteFrameInitPos;

     /// <summary>
     /// Lowest y recorded for the followed racer. A challenger must be more than 0.3 below it to
     /// take over.
     /// </summary>
     private float _closestPosY;

     private ProCamera2D _proCamera2D;


     /// <summary>
     /// Set only through SetVIP and false until then, so the UI treats the player as non-VIP by
     /// default.
     /// </summary>
     private bool _isVIP;

     /// <summary>
     /// Becomes true the first time ShowVIP starts play and is never reset, so Play runs at most
     /// once per instance.
     /// </summary>
     private bool _gameLaunched;

}
