/*
 * Tests the economy through the built race scene: spending coins and premium on upgrades, league
 * promotion and its rewards, rewarded and interstitial ads per A/B group, the no-ads purchase with
 * its daily reward, and rating requests. Every test calls Start first. Start edits the loaded save
 * (stage, coins, premium, group, levels), builds the scene, runs one frame and keeps the session,
 * coins controller and ads manager in fields for the helpers. Clicks go through the session by
 * component type and method name, and the tests expect a non-interactable button to ignore them.
 * Private state and UI objects are read by field name through SceneFiller. Restart followed by
 * loading the save checks what was persisted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.IAP;
using GameAnalyticsSDK;
using Host;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Coins, league, premium, ads, A/B groups, VIP, rating; through the race scene.</summary>
    public class GameEconomyTests : TestBase
    {
        /// <summary>
        /// Set by Start. Every test calls Start before using these or the helpers below, which
        /// would otherwise read null.
        /// </summary>
        RaceScene Scene;
        HostSession S;
        CoinsController C;
        CustomAdsManager A;

        // A saved game (stage 2 by default: the VIP popup shows, no race runs), then the scene's first frame.
        void Start(int stage = 2, double coins = 0, int premium = 0, int group = 0, int league = 1, double total = 0, int level = 1)
        {
            // The loaded save is changed before the scene is built, so the scene starts from these
            // values.
            SaveManager s = DataSaveModule.Load<SaveManager>();
            s.CurrentStage = stage; s.Coins = coins; s.PremiumMoney = premium; s.AbTestAds = group; s.TotalCoins = total;
            // Slot order matches the InlineData of UpgradeToLastLevelReadsMax: wave, blob, fever,
            // freeze, monet and marble take the level, then the league sits at index 6.
            s.UpgradablesLevels = new List<int> { level, level, level, level, level, level, league };
            Scene = RaceScene.Build();
            S = new HostSession(Scene);
            // One frame so the scene's start-up has run, and its texts and popups are set, before
            // any test reads them.
            S.Frame();
            C = Scene.Get<CoinsController>();
            A = Scene.Get<CustomAdsManager>();
        }

        // Long waits in frames of half a second and physics steps as long (the race is not watched).
        void Wait(float seconds)
        {
            // Frames and physics steps both become 0.5 s, so long spans take few steps; for
            // example Wait(41) takes about 82 steps instead of 2460 at 60 fps.
            Engine.FrameTime = Time.fixedDeltaTime = 0.5f;
            try { S.Advance(seconds); }
            finally { Engine.FrameTime = 1f / 60; Time.fixedDeltaTime = 0.02f; }
        }

        /// <summary>
        /// Reads a member by its name, such as the underscore-named fields the tests pass.
        /// </summary>
        static object F(object o, string f) => SceneFiller.Get(o, f);
        UiController U => Scene.Get<UiController>();
        object Ui(string f) => F(U, f);
        /// <summary>
        /// T casts to Text and On casts to GameObject, so each throws InvalidCastException if the
        /// named field holds another type.
        /// </summary>
        string T(string f) => ((Text)Ui(f)).text;
        bool On(string f) => ((GameObject)Ui(f)).activeSelf;
        /// <summary>
        /// Coins are a double, so int literals such as 60 in the asserts are compared as doubles.
        /// </summary>
        double Coins => (double)F(C, "_coins");

        [Fact]
        public void UpgradeWithCoins()
        {
            Start(coins: 100);
            // Wave at level 1 costs 40 here: 100 coins leave 60, and the next cost of 100 is more
            // than 60, so the button is expected to become non-interactable.
            S.Click("CoinsController", "UpgradeWave");
            Assert.Equal(60, Coins);
            Assert.Equal(2, Scene.Upgrades["wave"].Level);
            Assert.Equal("Level 2", T("_textLevelWave"));
            Assert.Equal("$ 100", T("_textCostWave"));
            Assert.Equal("+ 10 %", T("_textBonusWave"));
            Assert.False(((Button)Ui("_buttonUpgradeWave")).interactable);
            // The greyed-out button refuses the touch.
            S.Click("CoinsController", "UpgradeWave");
            Assert.Equal(60, Coins);
            // The first kiwi card is expected to be active 1.2 s after the upgrade.
            GameObject card = ((GameObject[])F(C, "_carteKiwis"))[0];
            Wait(1.2f);
            Assert.True(card.activeSelf);
            // Index 0 is the wave slot; reading level 2 after Restart shows that the upgrade was
            // saved, not just held in memory.
            Restart();
            Assert.Equal(2, DataSaveModule.Load<SaveManager>().UpgradablesLevels[0]);
        }

        [Theory]
        [InlineData("UpgradeWave", "wave", 0)]
        [InlineData("UpgradeBlob", "blob", 1)]
        [InlineData("UpgradeStar", "fever", 2)]
        [InlineData("UpgradeSlowTime", "freeze", 3)]
        [InlineData("UpgradeMonet", "monet", 4)]
        [InlineData("UpgradeBalls", "marble", 5)]
        public void UpgradeToLastLevelReadsMax(string method, string name, int index)
        {
            // Marble starts at 4 and the others at 9, so one click must reach their LevelMax (5
            // and 10 if a click adds one level).
            Start(coins: 100000, level: name == "marble" ? 4 : 9);
            Upgradable u = Scene.Upgrades[name];
            // The cost is read before the click, because afterwards the level is max and the label
            // reads MAX.
            float cost = u.GetCost();
            S.Click("CoinsController", method);
            Assert.Equal(100000 - cost, Coins);
            Assert.Equal(u.LevelMax, u.Level);
            // Builds field and method names from the upgrade name, for example fever gives
            // _textCostFever and CheckIfFeverAvailable, not the Star used in the clicked method.
            string label = "_textCost" + char.ToUpper(name[0]) + name.Substring(1);
            Assert.Equal("MAX", T(label));
            // Called by reflection because the method name changes per row; at max level it is
            // expected to be false even with coins left.
            Assert.False((bool)C.GetType().GetMethod("CheckIf" + char.ToUpper(name[0]) + name.Substring(1) + "Available").Invoke(C, null));
            Assert.Equal(u.LevelMax, DataSaveModule.Load<SaveManager>().UpgradablesLevels[index]);
        }

        [Fact]
        public void LeagueBarThenUpgrade()
        {
            // The total starts at 150 with no next-league button; 100 more gives 250 and shows it,
            // so the threshold lies above 150 and at most 250.
            Start(total: 150);
            Assert.False(On("_buttonNextLeagueGameObject"));
            SceneFiller.Set(U, "_sliderSpeed", 0.1f);
            C.AddCoins(100);
            // One and a half seconds lets the totals text reach 250 and the button appear before
            // they are read.
            S.Advance(1.5f);
            Assert.Equal("250 $", T("_textTotalCoins"));
            Assert.True(On("_buttonNextLeagueGameObject"));
            // Promotion from league 1 to 2 is expected to give 3 premium and a +40 reward (100
            // coins become 140), and to put the league bar back at 0.
            S.Click("UiController", "ClickedOnUpgradeLeague");
            Assert.Equal(3, C.GetPremiumMoney());
            Assert.Equal(2, Scene.Upgrades["league"].Level);
            Assert.Equal("Bronze 2 LEAGUE", T("_textNewLeague"));
            Assert.Equal("+3", T("_textGainPremiumleague"));
            Assert.Equal("+ 40 $", T("_textGainleague"));
            Assert.Equal(140, Coins);
            Assert.Equal("$ 400", T("_textCostLeague"));
            Assert.Equal(0f, ((Slider)Ui("_leagueSlider")).value);
            // Bronze 2 keeps the very same bronze sprite object, checked by reference.
            Assert.Same(Ui("_bronzeSprite"), ((Image)Ui("_imgNewLeague")).sprite);
        }

        // The cash reward is a tenth of the next cost, halved above level 8; the max level shows its panel.
        [Theory]
        [InlineData(7, "Gold 2", 500)]
        [InlineData(8, "Gold 1", 350)]
        [InlineData(15, "Legend", 2800)]
        public void LeagueRewardPerLevel(int from, string name, double gain)
        {
            Start(league: from);
            // The button is unlocked directly instead of through earned totals, so any starting
            // league can be promoted.
            U.UnlockLeagueButton();
            S.Click("UiController", "ClickedOnUpgradeLeague");
            // Premium and coins both start at 0, so premium ends as the old league plus 2 (9 from
            // league 7) and Coins holds only the reward.
            Assert.Equal(from + 2, C.GetPremiumMoney());
            Assert.Equal(name + " LEAGUE", T("_textNewLeague"));
            Assert.Equal(gain, Coins);
            Assert.Equal(from == 15, On("_leagueLvMAXGameObject"));
            // At league 15 the cost label reads MAX; otherwise it shows the new league's cost
            // formatted by DoubleStringify.
            Assert.Equal(from == 15 ? "MAX" : "$ " + DoubleStringify.Stringify(Scene.Upgrades["league"].GetCost()), T("_textCostLeague"));
        }

        [Fact]
        public void PremiumBuysForThree()
        {
            // Five purchases at 3 premium each take 15 of the 16, leaving the 1 read by the last
            // assert.
            Start(premium: 16);
            // Gains of 10 make each result visible: the race gain is expected to end at 40 and the
            // welcome-back coins at 60.
            SceneFiller.Set(C, "_currentGain", 10f);
            SceneFiller.Set(GameController.Instance, "_welcomeBackGain", 10d);
            S.Click("CoinsController", "BuyPremiumRaceEarnings");
            S.Click("CustomAdsManager", "BuyPremiumWelcomeBack");
            // The argument picks kiwi 1, the blob slot, which is expected to rise to level 2.
            S.Click("CoinsController", "BuyPremiumKiwi", "1");
            S.Click("CoinsController", "BuyPremiumBonusMoney");
            S.Click("CoinsController", "BuyPremiumBonusCooldown");
            Assert.Equal(40f, F(C, "_currentGain"));
            Assert.Equal(60, Coins);
            Assert.Equal(2, Scene.Upgrades["blob"].Level);
            Assert.True(Scene.Get<SpellBehaviour>().IsBonusMoneyRunning() && Scene.Get<SpellBehaviour>().IsBonusCooldownRunning());
            Assert.Equal("1", T("_textPremiumMoney"));
        }

        [Theory]
        [InlineData("CustomAdsManager", "BuyPremiumKiwi")]
        [InlineData("CustomAdsManager", "BuyPremiumWelcomeBack")]
        [InlineData("CoinsController", "BuyPremiumRaceEarnings")]
        [InlineData("CoinsController", "BuyPremiumBonusMoney")]
        [InlineData("CoinsController", "BuyPremiumBonusCooldown")]
        public void PremiumShortOfThreeOpensVip(string type, string method)
        {
            // Two premium is one short of the price of 3, so each purchase is expected to open the
            // VIP popup and change nothing else.
            Start(premium: 2);
            GameObject vip = (GameObject)Ui("_vipPopupGameObject");
            // Start at stage 2 shows the popup, so it is hidden first; being active afterwards
            // shows that the click opened it.
            vip.SetActive(false);
            S.Click(type, method);
            Assert.True(vip.activeSelf);
            Assert.Equal(2, C.GetPremiumMoney());
            Assert.Equal(1, Scene.Upgrades["wave"].Level);
            Assert.False(Scene.Get<SpellBehaviour>().IsBonusMoneyRunning() || Scene.Get<SpellBehaviour>().IsBonusCooldownRunning());
        }

        [Theory]
        [InlineData("RewardedRaceEarnings")]
        [InlineData("RewardedWelcomeBack")]
        [InlineData("RewardedMoneyBuff")]
        [InlineData("RewardedCooldownBuff")]
        [InlineData("RewardedKiwiCard")]
        public void RewardedAdGivesItsReward(string m)
        {
            Start();
            SceneFiller.Set(C, "_currentGain", 10f);
            SceneFiller.Set(GameController.Instance, "_welcomeBackGain", 10d);
            // Kiwi 2 is fever, so the kiwi-card reward shows as fever reaching level 2 while every
            // other row leaves it at 1.
            A.SetKiwiSelected(2);
            // The count of ads shown so far, so that Skip(shown) sees only the ads of this test.
            int shown = IronSourceStandIn.Shown.Count;
            S.Click("CustomAdsManager", m);
            // One at a time: ignored while the first is pending.
            S.Click("CustomAdsManager", "RewardedRaceEarnings");
            Wait(1);
            // Exactly one rewarded entry, so the second click above did not show a second ad.
            Assert.Equal("rewarded", Assert.Single(IronSourceStandIn.Shown.Skip(shown)));
            SpellBehaviour spell = Scene.Get<SpellBehaviour>();
            Assert.Equal(m == "RewardedRaceEarnings" ? 40f : 10f, F(C, "_currentGain"));
            Assert.Equal(m == "RewardedMoneyBuff", spell.IsBonusMoneyRunning());
            Assert.Equal(m == "RewardedCooldownBuff", spell.IsBonusCooldownRunning());
            Assert.Equal(m == "RewardedKiwiCard" ? 2 : 1, Scene.Upgrades["fever"].Level);
            double before = Coins;
            // Only the welcome-back reward turns its 10 into 60 coins; every other row leaves
            // coins at 0 until the race pays.
            Assert.Equal(m == "RewardedWelcomeBack" ? 60 : 0, before);
            // Three more seconds of play are expected to add coins whichever reward was taken.
            Wait(3);
            Assert.True(Coins > before);
        }

        [Fact]
        public void LoadingUntilRewardedReady()
        {
            // No rewarded ad is available from the start, so the end screen shows the loading
            // object instead of the double-earnings button.
            IronSourceStandIn.Fill = false;
            Start();
            U.SetEndGame("1ST");
            Wait(1);
            Button button = (Button)Ui("_buttonDoubleRaceEarnings");
            Assert.True(On("_loadingDoubleRaceEarnings"));
            Assert.False(button.gameObject.activeSelf);
            // Marks a rewarded ad available on the agent; 0.1 s later the open end screen is
            // expected to swap the loading object for the button.
            SceneFiller.Set(IronSource.Agent, "rewardedAvailable", true);
            Wait(0.1f);
            Assert.False(On("_loadingDoubleRaceEarnings"));
            Assert.True(button.gameObject.activeSelf);
        }

        [Fact]
        public void ConsoleSetsAbTestGroup()
        {
            Start(group: 2);
            // Execute returns true for a handled command; the group goes from 2 to 3, and the
            // check after Restart shows that the change was saved.
            Assert.True(S.Execute("console Debug/ABTestAds index=3"));
            Assert.Equal(3, GameController.Instance.GetABTestGroup());
            Restart();
            Assert.Equal(3, DataSaveModule.Load<SaveManager>().AbTestAds);
        }

        // Three end games, the last 41 s after a rewarded ad: the base pacing (every 3 games, 20-40 s)
        // shows one; group 1 none at all, group 2 every 100 games, group 3 after a rewarded ad every 4.
        [Theory]
        [InlineData(0, 1)]
        [InlineData(1, 0)]
        [InlineData(2, 0)]
        [InlineData(3, 0)]
        public void InterstitialPacingPerGroup(int group, int expected)
        {
            Start(group: group);
            int events = GameAnalytics.Events.Count;
            // A rewarded ad just before the end games; waiting 1 s lets it finish before the shown
            // ads are counted.
            S.Click("CustomAdsManager", "RewardedMoneyBuff");
            Wait(1);
            int shown = IronSourceStandIn.Shown.Count;
            A.InterstitialThenNextStage();
            A.InterstitialThenNextStage();
            // Two end games in a row, then a third after 41 s: only group 0 is expected to show an
            // interstitial.
            Wait(41);
            A.InterstitialThenNextStage();
            Wait(1);
            Assert.Equal(expected, IronSourceStandIn.Shown.Skip(shown).Count(x => x == "interstitial"));
            // Every ADS menu is followed by the GAME menu again.
            List<string> menus = GameAnalytics.Events.Skip(events).Where(e => e.StartsWith("design:menu open:")).ToList();
            // Only the counts of ADS and GAME menu events are compared, not their order.
            Assert.Equal(menus.Count(e => e.Contains(":ADS:")), menus.Count(e => e.Contains(":GAME:")));
        }

        [Fact]
        public void NoAdsStoreAnswersUnpaid()
        {
            // The price is set before Start, so the labels filled at start-up and on the next
            // frame read $2.99.
            StoreStandIn.Prices[RaceScene.NoAdsBundles[0]] = "$2.99";
            // A cached true value under the no-ads key still leaves HasNoAds false after Start.
            AlreNor.Services.DevTools.Cache.DataCache.CacheValue(AdsManager._noAdsKey, new AlreNor.Libs.JSON.JSONBool(true), -1L);
            Start();
            Assert.False(A.HasNoAds);
            // A new object with both custom price setters: the first writes string1 before the
            // price into its Text, the second the price before string2 into its text mesh; the
            // next frame runs them.
            GameObject custom = new GameObject("Custom");
            custom.AddComponent<Text>();
            InAppPurchasePriceTextSetterCustom setter = custom.AddComponent<InAppPurchasePriceTextSetterCustom>();
            setter.inAppBundle = RaceScene.NoAdsBundles[0];
            setter.string1 = "Only ";
            InAppPurchasePriceTextSetterCustomCustom setter2 = custom.AddComponent<InAppPurchasePriceTextSetterCustomCustom>();
            setter2.textMeshPro = custom.AddComponent<TMPro.TextMeshProUGUI>();
            setter2.inAppBundle1 = RaceScene.NoAdsBundles[0];
            setter2.string2 = "!";
            S.Frame();
            Assert.Equal("$2.99", Scene.Find("VipPrice").GetComponent<Text>().text);
            Assert.Equal("Only $2.99", custom.GetComponent<Text>().text);
            Assert.Equal("$2.99!", setter2.textMeshPro.text);
            // Buying every no-ads bundle while the store does not pay leaves no-ads off and the
            // VIP button shown.
            foreach (string bundle in RaceScene.NoAdsBundles) A.BuyNoAdsNoPromise(bundle);
            Assert.False(A.HasNoAds);
            Assert.True(On("_vipButtonGameObject"));
            bool rejected = false;
            // The promise is expected to reject before RestorePurchases returns, since the flag is
            // checked right away.
            A.RestorePurchases().Catch(e => rejected = true);
            Assert.True(rejected);
        }

        [Fact]
        public void PaidVipThenSubscriptionEnds()
        {
            StoreStandIn.Prices[RaceScene.NoAdsBundles[1]] = "$4.99";
            Start(premium: 1);
            // From here the store pays, so the purchase completes and HasNoAds turns on.
            StoreStandIn.PayForTests = true;
            A.BuyNoAdsNoPromise(RaceScene.NoAdsBundles[1]);
            Assert.True(A.HasNoAds);
            Assert.EndsWith(":1:4.99:receipt:signed", BaseTenjin.Events.Last());
            // An App Store receipt, whose payload is not JSON, is reported too.
            Product vip = IAPManager.m_StoreController.products.WithID(RaceScene.NoAdsBundles[1]);
            // Product.receipt is set by reflection through its property; the reported event is
            // expected to end with the receipt and no signed marker.
            typeof(Product).GetProperty("receipt").SetValue(vip, "{\"Store\":\"AppleAppStore\",\"TransactionID\":\"7\",\"Payload\":\"MIIT\"}");
            // PurchaseEventArgs has no public constructor, so Activator calls the non-public one
            // that takes the product.
            IAPManager.OnProcessPurchase((PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { vip }, null));
            Assert.EndsWith(":1:4.99:receipt", BaseTenjin.Events.Last());
            // No interstitial for VIP, and the game menu is back.
            A.InterstitialThenNextStage();
            Wait(1);
            // With no-ads on, the end game goes straight back to the game menu, reported as
            // GAME:1.
            Assert.Equal("design:menu open:GAME:1", GameAnalytics.Events.Last(e => e.StartsWith("design:menu open")));
            Assert.False(On("_vipButtonGameObject") || On("_vipPopupGameObject"));
            // The daily reward popup is expected open for the VIP; collecting raises premium from
            // 1 to 21, and ShowDailyReward then returns false.
            GameObject daily = (GameObject)F(A, "_dailyrewardPopupGameObject");
            Assert.True(daily.activeSelf);
            A.CollectDailyReward();
            Assert.Equal(21, C.GetPremiumMoney());
            Assert.False(A.ShowDailyReward());
            // Ending the subscription turns no-ads off and brings the VIP button back.
            A.OnSubscriptionEnded(RaceScene.NoAdsBundles[1]);
            Assert.False(A.HasNoAds);
            Assert.True(On("_vipButtonGameObject"));
        }

        [Fact]
        public void RatingAfterLeagueThreeAndOnRequest()
        {
            Start();
            int n = RatingDialog.Requests.Count;
            // The first promotion, to league 2, asks for no rating; the second, to league 3, and
            // the explicit request each add one, giving n + 2.
            U.UnlockLeagueButton();
            S.Click("UiController", "ClickedOnUpgradeLeague");
            Assert.Equal(n, RatingDialog.Requests.Count);
            S.Click("UiController", "ClickedOnUpgradeLeague");
            S.Click("CustomAdsManager", "ShowRatingPopup");
            Assert.Equal(n + 2, RatingDialog.Requests.Count);
        }
    }
}
