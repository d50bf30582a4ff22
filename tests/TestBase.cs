using System;
using System.Collections;
using System.IO;
using System.Reflection;
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.Purchasing;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true, MaxParallelThreads = 1)]

namespace Tests
{
    /// <summary>
    /// Each test gets a fresh engine, its own PlayerPrefs file and its own server stand-in on
    /// loopback, with the SDK pointed at it.
    /// </summary>
    public abstract class TestBase : IDisposable
    {
        protected readonly GameServerStandIn Server = new GameServerStandIn();
        protected readonly string PrefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

        protected TestBase()
        {
            NewProcess();
            PlayerPrefs.FilePath = PrefsPath;
            DataCache.ClearLists();
            Application.productName = "Marble Race";
            WorkspaceSettings.ServerUrl = Server.Start();
            StoreStandIn.PayForTests = false;
            IronSourceStandIn.Fill = true;
            IronSourceStandIn.Reward = true;
        }

        /// <summary>Forgets what is in memory, as a new start of the app would.</summary>
        protected void Restart()
        {
            NewProcess();
            DataCache.ClearLists();
            PlayerPrefs.Reset();
        }

        /// <summary>
        /// A new process starts with the engine empty and the SDK's statics that outlive a scene
        /// (the ads and store services and their stand-ins, the main-thread queue) as new.
        /// </summary>
        private static void NewProcess()
        {
            Engine.Reset();
            const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            typeof(AdsCenter).GetField("_instance", all).SetValue(null, null);
            typeof(AnalyticsCenter).GetField("_instance", all).SetValue(null, null);
            typeof(GameSession.VIP.SubscriptionManager).GetField("_instance", all).SetValue(null, null);
            typeof(IronSource).GetField("agent", all).SetValue(null, null);
            foreach (string field in new[] { "instance", "m_StoreController", "m_StoreExtensionProvider" })
            {
                typeof(AlreNor.Services.ExternalServices.IAP.IAPManager).GetField(field, all).SetValue(null, null);
            }
            foreach (FieldInfo field in typeof(IronSourceEvents).GetFields(all))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType)) field.SetValue(null, null);
                else if (field.GetValue(null) is ICollection) field.FieldType.GetMethod("Clear").Invoke(field.GetValue(null), null);
            }
            object queue = typeof(AlreNor.Tools.Unity.MainThreadExecutor).GetField("_actions", all).GetValue(null);
            queue.GetType().GetMethod("Clear").Invoke(queue, null);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            Server.Stop();
            if (File.Exists(PrefsPath)) File.Delete(PrefsPath);
        }
    }
}
