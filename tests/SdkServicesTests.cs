using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.GameTools.FeedbackHaptic;
using AlreNor.Services.GamingCloud;
using AlreNor.Tools.Class;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    public class SdkServicesTests : TestBase
    {
        /// <summary>
        /// Three configs; GROUP is a 0-based index into them, so 1 picks "b" and 4 has no match.
        /// </summary>
        const string Configs = "\"CONFIGS\":[{\"a\":{}},{\"b\":{}},{\"c\":{}}]";

        /// <summary>Answers liveops/get with routeJson and settles GetMyConfig(key).</summary>
        (JSONObject config, Exception error) Ab(string key, string routeJson)
        {
            // Returns whatever settled at once; a promise still pending leaves both fields null.
            Server.SetRoute("liveops/get", routeJson);
            JSONObject config = null;
            Exception error = null;
            ABTesting.GetMyConfig(key).Then(c => { config = c; }).Catch(e => { error = e; });
            return (config, error);
        }

        [Fact]
        public void ABTesting_ForcedGroupIsKeptAndReported()
        {
            Assert.True(Ab("abJob", "{\"abJob\":{\"GROUP\":1," + Configs + "}}").config.Has("b"));
            // The request body carries only the key.
            Assert.Equal("{\"key\":\"abJob\"}", Server.Posted.Last().body);
            // The reply now forces no group and weights "a", yet "b" is kept: the first group is
            // stored per key.
            Assert.True(Ab("abJob", "{\"abJob\":{\"GROUP\":-1,\"RANDOM_CONFIGS\":[1,0,0]," + Configs + "}}").config.Has("b"));
            Assert.Equal(1, (int)DataCache.GetJSONObject("ABTestGroup")["abJob"]);
            // The analytics event is sent after a delay, not at once.
            Engine.Advance(0.3f);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.StartsWith("ABTEST_abJob_B"));
        }

        [Theory]
        [InlineData("abW1", "[0,1,0]", "b")]
        [InlineData("abW2", "[1,0,0]", "a")]
        [InlineData("abW3", "[0,0,1]", "c")]
        public void ABTesting_WeightedDrawNeverPicksZeroWeight(string key, string weights, string expected)
        {
            // Each case uses its own key, since a stored group would override the draw.
            Assert.True(Ab(key, "{\"" + key + "\":{\"RANDOM_CONFIGS\":" + weights + "," + Configs + "}}").config.Has(expected));
        }

        [Theory]
        [InlineData("abR1", "{}", "No data for ab abR1")]
        [InlineData("abR2", "{\"abR2\":5}", "No data for ab abR2")]
        [InlineData("abR3", "{\"abR3\":{\"GROUP\":0}}", "No configuration found for group 0")]
        [InlineData("abR4", "{\"abR4\":{\"GROUP\":4," + Configs + "}}", "No configuration found for group 4")]
        public void ABTesting_RejectsMissingData(string key, string route, string message)
        {
            // A missing key or a non-object value gives "No data"; a GROUP outside CONFIGS gives
            // "No configuration found".
            Assert.Equal(message, Ab(key, route).error.Message);
        }

        [Theory]
        [InlineData("unset", ERROR_STATUS.NETWORK_ERROR)]
        [InlineData("down", ERROR_STATUS.NETWORK_ERROR)]
        [InlineData("unknown", ERROR_STATUS.SERVER_ERROR)]
        [InlineData("[1]", ERROR_STATUS.UNKNOWN_ERROR)]
        public void RequestHandler_PostRejectsWithStatus(string server, ERROR_STATUS status)
        {
            // No URL and a stopped server both give NETWORK_ERROR; an unrouted path gives
            // SERVER_ERROR; a JSON array reply gives UNKNOWN_ERROR.
            if (server == "unset") WorkspaceSettings.ServerUrl = null;
            else if (server == "down") Server.Stop();
            else if (server != "unknown") Server.SetRoute("r", server);
            Exception error = null;
            RequestHandler.Post("r", new JSONObject()).Catch(e => { error = e; });
            Assert.Equal(status, Assert.IsType<AlreNorError>(error).Status);
        }

        [Theory]
        [InlineData(FeedbackHapticType.ImpactMedium, 0)]
        [InlineData(FeedbackHapticType.ImpactHeavy, 1)]
        [InlineData(FeedbackHapticType.NotificationSuccess, 1)]
        public void Haptics_HeavyAndUpVibrate(FeedbackHapticType type, int vibrations)
        {
            bool was = FeedbackHapticHandler.EnableForAndroid;
            FeedbackHapticHandler.EnableForAndroid = true;
            // The flag is static, so it is restored even if Trigger throws.
            try { FeedbackHapticHandler.Trigger(type); }
            finally { FeedbackHapticHandler.EnableForAndroid = was; }
            Assert.Equal(vibrations, Handheld.VibrateCount);
        }

        [Fact]
        public void BackOff_RetriesAfterGrowingDelaysThenGivesUp()
        {
            var calls = new List<int>();
            // Start delay 1 s, doubling each failure, at most 3 calls. Retries at t=1 s and
            // t=1.1+2=3.1 s; the third failure gives up.
            var backOff = new ExponentialBackOff(calls.Add, 1f, 2f, 3);
            backOff.Start();
            backOff.Failed();
            Engine.Advance(0.9f);
            Assert.Equal(new[] { 0 }, calls);
            Engine.Advance(0.2f);
            backOff.Failed();
            Engine.Advance(1.8f);
            Assert.Equal(new[] { 0, 1 }, calls);
            Engine.Advance(0.3f);
            Assert.Equal(new[] { 0, 1, 2 }, calls);
            backOff.Failed();
            Engine.Advance(5f);
            Assert.True(backOff.HasFailed);
            Assert.Equal(3, calls.Count);
            backOff.Succeded();
            // Success puts the delay back to the starting value.
            Assert.Equal(1f, backOff.CurrentDelay);
        }

        [Fact]
        public void BackOff_NewFailureOrResetDropsQueuedRetry()
        {
            var calls = new List<int>();
            var backOff = new ExponentialBackOff(calls.Add, 1f, 2f);
            backOff.Failed();
            // The second failure replaces the first queued retry, so one call comes at 2 s, with 2
            // as its argument.
            backOff.Failed();
            Engine.Advance(1.5f);
            Assert.Empty(calls);
            Engine.Advance(1f);
            Assert.Equal(new[] { 2 }, calls);
            backOff.Failed();
            // Reset also drops the retry queued by the failure just before.
            backOff.Reset();
            Engine.Advance(5f);
            Assert.Single(calls);
        }

        [Fact]
        public void ABannerThatLoadsAgainOnItsOwnIsTakenQuietly()
        {
            AdsCenter.Init(0f, 0f, 1, false, "app", "user");
            AdsCenter.Instance.DisplayBanner();
            Engine.Advance(0.1f);
            // Only logs written after this point are checked.
            int logs = Debug.Logs.Count;
            IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
            Engine.Advance(0.1f);
            Assert.DoesNotContain(Debug.Logs.Skip(logs), l => l.StartsWith("[Error]") || l.StartsWith("[Exception]"));
        }

        [Fact]
        public void RewardedLoader_FiresWhenRewardedLoads_UntilDestroyed()
        {
            var loader = new GameObject("loader").AddComponent<RewardedLoaderBehaviour>();
            int fired = 0;
            loader.RewardedReady.AddListener(() => fired++);
            AdsCenter.Init(0f, 0f, 1, false, "app", "user");
            AdsCenter.Instance.LoadRewarded();
            Engine.Advance(0.1f);
            Assert.Equal(1, fired);
            UnityEngine.Object.Destroy(loader.gameObject);
            // Destroy takes effect at the end of the frame.
            Engine.Tick();
            fired = 0;
            // A destroyed loader must have stopped listening, so a forced notify reaches nothing.
            EventListenerCenter.Default.SetValueAndForceNotify(AdsCenter.Notif_Rewarded_Loaded, true);
            Assert.Equal(0, fired);
        }
    }
}
