/*
 * Checks the records that the ads, notification and analytics layers leave in static collections
 * while a scene from RaceScene.Build runs in a HostSession. Those collections are the Unity
 * Analytics, Facebook, GameAnalytics and Tenjin event lists, pending notifications, debug logs and
 * opened URLs. Each test first empties them and resets OldGameEvents' retry counter, then starts a
 * session and drives it by clicks, console commands and frame advances. The restart test calls
 * ClearRecords a second time after Restart, so its asserts see only what the second run sends.
 */
using System.Linq;
using System.Reflection;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame.LocalNotification;
using Assets.SimpleAndroidNotifications;
using Assets.SimpleAndroidNotifications.Data;
using Facebook.Unity;
using GameAnalyticsSDK;
using Host;
using Shell.AlreNorSDK.Services.MetaGame.LocalNotifications;
using Statics;
using UnityEngine;
using Xunit;
using UA = UnityEngine.Analytics.Analytics;

namespace Tests
{
    /// <summary>GDPR, local notifications, analytics.</summary>
    public class GameServicesTests : TestBase
    {
        public GameServicesTests()
        {
            // xUnit builds a new instance for each test, so every test starts with empty records.
            ClearRecords();
        }

        public override void Dispose()
        {
            // The launch notification is static, so a value set by one test would reach the app
            // start of the next test and make it send a notifsession event.
            NotificationManager.LaunchNotification = null;
            base.Dispose();
        }

        // Records and OldGameEvents' counters outlive an app start.
        static void ClearRecords()
        {
            UA.Events.Clear();
            FB.LoggedEvents.Clear();
            GameAnalytics.Events.Clear();
            BaseTenjin.Events.Clear();
            NotificationManager.Pending.Clear();
            // Reflection reaches the private static counter, and null drops whatever this process
            // holds. After a restart, the retry decision then has to come from what the earlier
            // run left behind.
            typeof(OldGameEvents).GetField("numberOfRetry", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static HostSession Start()
        {
            HostSession session = new HostSession(RaceScene.Build());
            // The 0.2 s advance lets start-up work run before a test asserts, such as the
            // jailbreak status event.
            session.Advance(0.2f);
            return session;
        }

        [Theory]
        [InlineData("AcceptButton", GDPREvents.CONSENT_TYPE.ACCEPTED)]
        [InlineData("RejectButton", GDPREvents.CONSENT_TYPE.DENIED)]
        [InlineData("CloseButton", GDPREvents.CONSENT_TYPE.UNKNOWN)]
        public void GdprPopupFromSettingsStoresTheChoice(string button, GDPREvents.CONSENT_TYPE consent)
        {
            HostSession session = Start();
            session.Click("AdsManager", "showRGPDPopup");
            // Opening the popup from settings sends one show event tagged with location=settings.
            Assert.Contains("GDPR popup show {custom=True, location=settings, value=1}", UA.Events);

            // PrivacyButton is clicked before and after the choice, but only the first click opens
            // a page, as the Single check below shows.
            session.Execute("click PrivacyButton");
            session.Execute("click " + button);
            session.Execute("click PrivacyButton");
            // The 1.1 s advance gives any timed handling of the choice a chance to finish before
            // consent and logs are read.
            session.Advance(1.1f);

            Assert.Equal(consent, AdsCenter.Instance.GetGDPRConsent());
            // The IronSource line reports true only for ACCEPTED. DENIED and the Close button's
            // UNKNOWN both log false.
            Assert.Equal("[Log] IronSource: consent " + (consent == GDPREvents.CONSENT_TYPE.ACCEPTED), Debug.Logs.Last(l => l.Contains("IronSource: consent")));
            // The privacy page opens only while no choice is made.
            Assert.Equal("https://studio.example/#/privacy", Application.OpenedUrls.Single());
            // The popup is gone after any of the three buttons.
            Assert.Null(session.Scene.Find("AcceptButton"));
            // Close sends no consent event. Accept and Reject each send exactly one, carrying the
            // consent enum name.
            Assert.Equal(consent == GDPREvents.CONSENT_TYPE.UNKNOWN ? null : "GDPR popup consent {consent=" + consent + ", custom=True, location=settings, value=1}",
                UA.Events.SingleOrDefault(e => e.StartsWith("GDPR popup consent")));
        }

        [Fact]
        public void SettingsPrivacyAndTermsLinksOpen()
        {
            HostSession session = Start();
            session.Click("AdsManager", "ClickOnPrivacy");
            session.Click("AdsManager", "ClickOnTerm");
            // The two settings links open in click order, and their host differs from the popup's
            // privacy page.
            Assert.Equal(new[] { "https://games-studio.example/#/privacy", "https://games-studio.example/#/legal" }, Application.OpenedUrls);
        }

        [Fact]
        public void NotificationsScheduledWhenLeavingAndCancelledOnReturn()
        {
            HostSession session = Start();
            foreach (string leave in new[] { "pause", "focus false", "quit" })
            {
                session.Execute(leave);
                // Both may fire on one transition: no doubles.
                session.Execute("focus false");
                // Delays are in seconds: 86400 is one day for day1 and 259200 is three days for
                // day3. The second focus loss leaves exactly these two.
                Assert.Equal(new[] { "day1:86400", "day3:259200" },
                    NotificationManager.Pending.Select(n => n.CallbackData + ":" + n.Delay.TotalSeconds));
                // The return must match the leave: resume after a pause, focus true after a focus
                // loss or a quit.
                session.Execute(leave == "pause" ? "resume" : "focus true");
                Assert.Empty(NotificationManager.Pending);
            }
        }

        [Fact]
        public void TestNotifConsoleCommandAddsATenSecondNotification()
        {
            HostSession session = Start();
            // The console command only queues the test notification; it is scheduled with the
            // others on the pause that follows.
            session.Execute("console Notif/Send TestNotif");
            session.Execute("pause");
            // The test notification comes after the day1 and day3 entries, hence Last, with a 10 s
            // delay.
            Assert.Equal("10sec:10", NotificationManager.Pending.Select(n => n.CallbackData + ":" + n.Delay.TotalSeconds).Last());
        }

        /// <summary>
        /// A month counts as 30 days and a year as 365. For example, 7 Months is 7 × 30 × 86400 =
        /// 18,144,000 s.
        /// </summary>
        [Theory]
        [InlineData(LOCALNOTIFICATION_UNIT.Seconds, 7)]
        [InlineData(LOCALNOTIFICATION_UNIT.Minutes, 7 * 60)]
        [InlineData(LOCALNOTIFICATION_UNIT.Hours, 7 * 3600)]
        [InlineData(LOCALNOTIFICATION_UNIT.Days, 7 * 86400)]
        [InlineData(LOCALNOTIFICATION_UNIT.Months, 7 * 30 * 86400)]
        [InlineData(LOCALNOTIFICATION_UNIT.Years, 7 * 365 * 86400)]
        public void NotificationDelayByUnit(LOCALNOTIFICATION_UNIT unit, double seconds)
        {
            HostSession session = Start();
            LocalNotificationHandler handler = session.Scene.Get<LocalNotificationHandler>();
            // Clearing first removes the default day notifications, so Single sees only the one
            // added here.
            handler.clearAllNotifications();
            // The null callback data is scheduled as "default".
            handler.AddNotification(7, unit, "m", null);
            session.Execute("pause");
            Assert.Equal(seconds + ":default", NotificationManager.Pending.Select(n => n.Delay.TotalSeconds + ":" + n.CallbackData).Single());

            // Once notifications are disabled, a pause leaves nothing pending.
            handler.AreNotificationsEnabled = false;
            session.Execute("pause");
            Assert.Empty(NotificationManager.Pending);
        }

        [Theory]
        [InlineData("day3", true)]
        [InlineData(null, false)]
        public void OpeningFromANotificationSendsNotifsession(string data, bool sent)
        {
            // The launch notification has to be set before Start, because the app start reads it.
            NotificationManager.LaunchNotification = data == null ? null : new NotificationCallback { Id = 1, Data = data };
            Start();
            Assert.Equal(sent, UA.Events.Contains("notifsession {value=1}"));
        }

        [Fact]
        public void GameEventsFanOutToEveryProviderButTenjin()
        {
            HostSession session = Start();
            session.Click("CoinsController", "UpgradeWithAds", "0");
            // One frame lets the upgrade's events reach every provider.
            session.Frame();
            // Each provider formats the same event differently. Unity puts value and name in
            // parameters, Facebook puts the value after the name, and GameAnalytics joins the
            // parts with colons, value last.
            Assert.Contains("wave upgrade {value=1, name=2}", UA.Events);
            Assert.Contains("wave upgrade 1 {name=2}", FB.LoggedEvents);
            Assert.Contains("design:wave upgrade:2:1", GameAnalytics.Events);
            Assert.DoesNotContain(BaseTenjin.Events, e => e.Contains("wave upgrade"));

            // Facebook takes "value" out of its parameters only.
            AnalyticsCenter.SendEvent("shop:gem:10", 2.5f);
            Assert.Equal("shop {value=2.5, name=gem, key2=10}", UA.Events.Last());
            Assert.Equal("shop 2.5 {name=gem, key2=10}", FB.LoggedEvents.Last());
            Assert.Equal("design:shop:gem:10:2.5", GameAnalytics.Events.Last());
        }

        [Fact]
        public void StageCountersAndJailbreakCheckPersistAcrossRestart()
        {
            HostSession session = Start();
            // Exactly one jailbreak status is sent on the first start.
            Assert.Single(UA.Events, e => e.StartsWith("JailbreakStatus {Jailbroken=False"));
            // Skipping the end game completes stage 0, which logs both an attempt and a reached
            // event.
            session.Execute("anim EndGame SkipEndGame");
            session.Frame();
            Assert.Contains("stage attempt 1 {name=0}", FB.LoggedEvents);
            Assert.Contains("stage reached 1 {name=0}", FB.LoggedEvents);

            Restart();
            // Records are cleared after Restart, so the asserts below see only the second run.
            ClearRecords();
            Start();
            // Stage 0 was cleared last run: a retry now.
            OldGameEvents.EndGame(GAME_TYPE.STAGE, COMPLETION_STATUS.COMPLETE, 5f, false, "", 0);
            // A tick lets the end-game events dispatch.
            Engine.Tick();
            Assert.Contains("stage retry 1 {name=0}", FB.LoggedEvents);
            Assert.Contains("stage score {value=5, name=0}", UA.Events);
            // The second run sends Facebook neither a fresh attempt nor a jailbreak status.
            Assert.DoesNotContain(FB.LoggedEvents, e => e.StartsWith("stage attempt") || e.StartsWith("JailbreakStatus"));
        }

        [Fact]
        public void RatingNoAdsAndTransactionEvents()
        {
            // A transaction sent before any event.
            AnalyticsCenter.SendTransaction("vip", "USD", 1, 2.99);
            HostSession session = Start();
            session.Click("AdsManager", "ShowRatingPopup");
            // This buys the first bundle RaceScene offers.
            session.Click("AdsManager", "buyNoAds", RaceScene.NoAdsBundles[0]);
            session.Frame();
            Assert.Contains("show popup {name=rating, location=end game, value=1}", UA.Events);
            Assert.Contains("design:no ads clicked:1", GameAnalytics.Events);
            // Tenjin: the transaction, not the IAP event.
            Assert.Contains("IAP {ID=vip, CurrencyCode=USD, value=1}", UA.Events);
            // Tenjin gets exactly one vip record: the transaction's arguments joined by colons in
            // call order.
            Assert.Equal("transaction:vip:USD:1:2.99", BaseTenjin.Events.Single(e => e.Contains("vip")));
        }
    }
}
