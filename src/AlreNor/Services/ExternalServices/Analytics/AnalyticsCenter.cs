/*
 * Sends analytics events to several providers through a lazily created singleton. Every SendEvent
 * overload ends in the four-argument one, which stores the value in the parameters and starts a
 * coroutine. The coroutine creates the instance if needed, waits until every provider is ready,
 * then sends a copy of the parameters to each provider whose flag is in the mask. The default mask
 * leaves out Tenjin. Purchases reach Tenjin directly through SendTransaction, which defers itself
 * until Tenjin's instance exists. CommonEventName supplies shared event names that convert to
 * strings.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using AlreNor.Tools.Unity;

namespace AlreNor.Services.ExternalServices.Analytics
{
    /// <summary>
    /// The private constructor means only these static instances exist. The implicit string
    /// conversion lets them go straight into SendEvent, so CommonEventName.StartGame is sent as
    /// "START_GAME".
    /// </summary>
    public sealed class CommonEventName
    {
        string _eventName;
        private CommonEventName(string eventName)
        {
            _eventName = eventName;
        }

        public static implicit operator string(CommonEventName name)
        {
            return name._eventName;
        }

        public static CommonEventName StartGame = new CommonEventName("START_GAME");
        public static CommonEventName EndGame = new CommonEventName("END_GAME");

        public static CommonEventName ShowInterstitial = new CommonEventName("SHOW_INTERSTITIAL");
        public static CommonEventName ShowRewarded = new CommonEventName("SHOW_REWARDED");

        public static CommonEventName BuyProduct = new CommonEventName("BUY_PRODUCT");
        public static CommonEventName InAppTransactionLaunched = new CommonEventName("IAP_LAUNCHED");
        public static CommonEventName InAppTransactionSucceeded = new CommonEventName("IAP_SUCCEEDED");
        public static CommonEventName InAppTransactionFailed = new CommonEventName("IAP_FAILED");

        public static CommonEventName EarnedExperience = new CommonEventName("EARNED_EXPERIENCE");
        public static CommonEventName EarnedResources = new CommonEventName("EARNED_RESOURCES");
        public static CommonEventName SpentResources = new CommonEventName("SPENT_RESOURCES");
    }
    public class AnalyticsCenter
    {
        /// <summary>
        /// Created by Init on the first send or transaction.
        /// </summary>
        private static AnalyticsCenter _instance;

        /// <summary>
        /// Each provider has its own bit so masks combine. ALL is 63 and the default mask ALL &amp;
        /// ~TENJIN is 59. WEB_GL and ANSWERS have bits but no registered provider, so those bits
        /// select nothing.
        /// </summary>
        [Flags] public enum PROVIDERS
        {
            NONE = 0,
            ALL = UNITY | FACEBOOK | TENJIN | WEB_GL | ANSWERS | GAME_ANALYTICS,
            UNITY = 1 << 0,
            FACEBOOK = 1 << 1,
            TENJIN = 1 << 2,
            WEB_GL = 1 << 3,
            ANSWERS = 1 << 4,
            GAME_ANALYTICS = 1 << 5
        }

        Dictionary<PROVIDERS, IAnalyticsProvider> _providers;

        /// <summary>
        /// Kept apart from the dictionary so SendTransaction can reach TenjinInstance directly.
        /// </summary>
        TenjinProvider tenjinProvider = null;

        #region Singleton

        private AnalyticsCenter()
        {
            DefineProviders();
        }

        static void Init()
        {
            _instance = new AnalyticsCenter();
        }

        #endregion

        #region Manage reporting

        /// <summary>
        /// Registers four providers and initializes each one. Tenjin is a component, so it gets its
        /// own GameObject that survives scene loads.
        /// </summary>
        protected virtual void DefineProviders()
        {
            _providers = new Dictionary<PROVIDERS, IAnalyticsProvider>();

            _providers.Add(PROVIDERS.UNITY, new UnityAnalytics());
            _providers.Add(PROVIDERS.FACEBOOK, new FacebookAnalytics());
            GameObject tenjinObject = new GameObject("Tenjin");
            tenjinProvider = tenjinObject.AddComponent<TenjinProvider>();
            _providers.Add(PROVIDERS.TENJIN, tenjinProvider);
            GameObject.DontDestroyOnLoad(tenjinObject);
            _providers.Add(PROVIDERS.GAME_ANALYTICS, new GameAnalyticsProvider());

            foreach (var p in _providers.Values)
            {
                p.Init();
            }
        }

        public static void SendShowPage(string page)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "Page", page }
            };

            // This goes through the dictionary overload, so with no "value" key the event value is
            // 1.
            SendEvent("SHOW_PAGE", parameters);
        }

        /// <summary>
        /// Tenjin gets the purchase directly with a null transaction ID, and is left out of the
        /// default mask so it does not also get the generic IAP event. A transaction sent before any
        /// event creates the instance creates it, and waits for Tenjin's Start.
        /// </summary>
        public static void SendTransaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId = null, string receipt = null, string signature = null, PROVIDERS providersMask = PROVIDERS.ALL & ~PROVIDERS.TENJIN)
        {
            if (_instance == null)
            {
                Init();
            }
            // Until Tenjin has an instance, the whole call is queued again through
            // MainThreadExecutor.ExecuteInUpdate and nothing is sent yet.
            if (_instance.tenjinProvider.TenjinInstance == null)
            {
                MainThreadExecutor.ExecuteInUpdate(() => SendTransaction(productId, currencyCode, quantity, unitPrice, transactionId, receipt, signature, providersMask));
                return;
            }
            _instance.tenjinProvider.TenjinInstance.Transaction(productId, currencyCode, quantity, unitPrice, null, receipt, signature);

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "ID", productId },
                { "CurrencyCode", currencyCode }
            };

            // The generic IAP event goes to the providers in the mask, which by default excludes
            // Tenjin.
            SendEvent("IAP", parameters, providersMask);
        }

        public static void SendEvent(string key, PROVIDERS providersMask = PROVIDERS.ALL & ~PROVIDERS.TENJIN)
        {
            SendEvent(key, 1, null, providersMask);
        }

        public static void SendEvent(string key, float value, PROVIDERS providersMask = PROVIDERS.ALL & ~PROVIDERS.TENJIN)
        {
            SendEvent(key, value, null, providersMask);
        }

        public static void SendEvent(string key, Dictionary<string, object> parameters, PROVIDERS providersMask = PROVIDERS.ALL & ~PROVIDERS.TENJIN)
        {
            // A "value" entry becomes the event value, so {"value": 5} sends 5f and a missing key
            // sends 1. An entry that Convert.ToSingle cannot convert throws here.
            SendEvent(key, parameters != null && parameters.TryGetValue("value", out object value) ? Convert.ToSingle(value) : 1, parameters, providersMask);
        }

        public static void SendEvent(string key, float value, Dictionary<string, object> parameters, PROVIDERS providersMask = PROVIDERS.ALL & ~PROVIDERS.TENJIN)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }

            // Writes the value into the caller's dictionary itself; the overload without a value
            // passes on a "value" the caller already put there.
            parameters["value"] = value;

			// Sending runs in a coroutine, so callers return at once and providers receive the
			// event later.
			MainThreadExecutor.ExecuteCoroutine(WaitForInstance(key, parameters, providersMask));
        }

        /// <summary>
        /// Waits one frame after creating the instance, then polls every 0.05 s until every
        /// provider reports IsReady, including ones the mask leaves out. A provider that never
        /// becomes ready holds the event back indefinitely.
        /// </summary>
        static IEnumerator WaitForInstance(string key, Dictionary<string, object> parameters, PROVIDERS providersMask = PROVIDERS.ALL)
        {
            while (true)
            {
                if (_instance == null)
                {
                    Init();
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                bool isReady = true;

                foreach (var p in _instance._providers.Values)
                {
                    if (p.IsReady == false)
                    {
                        isReady = false;
                    }
                }

                if (isReady == true)
                {
                    break;
                }

                yield return new WaitForSeconds(0.05f);
            }

            if (parameters == null)
            {
                parameters = new Dictionary<string, object>();
            }

            foreach (var provider in _instance._providers)
            {
                // With the default mask 59, Tenjin's bit 4 gives 0 and it is skipped.
                if ((providersMask & provider.Key) == 0) { continue; }

                // Each provider receives its own copy of the parameters, so changes made by one
                // provider do not reach the others.
                provider.Value.SendEvent(key, new Dictionary<string, object>(parameters));
            }

        }

        #endregion
    }
}
