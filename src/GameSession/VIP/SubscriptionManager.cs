using System;
using System.Collections.Generic;
using System.Text.Json;
using AlreNor.Services.ExternalServices.IAP;
using RSG;
using UnityEngine.Purchasing;

namespace GameSession.VIP
{
    /// <summary>
    /// Which store products the player holds a live subscription to, read from the receipts of the
    /// initialized store.
    /// </summary>
    public class SubscriptionManager
    {
        private static SubscriptionManager _instance;

        public static SubscriptionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SubscriptionManager();
                }
                return _instance;
            }
        }

        private Dictionary<string, bool> _subscriptions = new Dictionary<string, bool>();
        private bool _isInitialized;

        /// <summary>
        /// Reads every product's receipt once; forceRefresh reads them again, as after a purchase.
        /// Resolves with whether any product is subscribed, and rejects while the store is not
        /// initialized.
        /// </summary>
        public IPromise<bool> Init(bool forceRefresh)
        {
            if (_isInitialized && !forceRefresh)
            {
                return Promise<bool>.Resolved(_subscriptions.ContainsValue(true));
            }

            if (IAPManager.m_StoreController == null)
            {
                return Promise<bool>.Rejected(new Exception("SubscriptionManager: the store is not initialized."));
            }

            _subscriptions.Clear();
            foreach (Product product in IAPManager.m_StoreController.products.all)
            {
                _subscriptions[product.definition.id] = HasLiveReceipt(product.definition.storeSpecificId, product.receipt);
            }
            _isInitialized = true;

            return Promise<bool>.Resolved(_subscriptions.ContainsValue(true));
        }

        /// <summary>
        /// False for a product the store does not hold or before Init.
        /// </summary>
        public bool IsSubscribed(string bundle)
        {
            bool subscribed;
            return _subscriptions.TryGetValue(bundle, out subscribed) && subscribed;
        }

        /// <summary>
        /// A Google Play receipt: {"Store", "TransactionID", "Payload"}, the Payload a JSON text whose
        /// "json" is the purchase data text. Live when that purchase is for this product (its store's
        /// id) and in the purchased state (0). No receipt, another store's or an unreadable one
        /// counts as none.
        /// </summary>
        private static bool HasLiveReceipt(string storeSpecificId, string receipt)
        {
            if (string.IsNullOrEmpty(receipt))
            {
                return false;
            }

            try
            {
                using (JsonDocument receiptDoc = JsonDocument.Parse(receipt))
                {
                    JsonElement root = receiptDoc.RootElement;
                    JsonElement store, payload;
                    if (!root.TryGetProperty("Store", out store) || store.GetString() != "GooglePlay"
                        || !root.TryGetProperty("Payload", out payload))
                    {
                        return false;
                    }

                    using (JsonDocument payloadDoc = JsonDocument.Parse(payload.GetString()))
                    {
                        JsonElement purchaseJson;
                        if (!payloadDoc.RootElement.TryGetProperty("json", out purchaseJson))
                        {
                            return false;
                        }

                        using (JsonDocument purchaseDoc = JsonDocument.Parse(purchaseJson.GetString()))
                        {
                            JsonElement purchase = purchaseDoc.RootElement;
                            JsonElement id, state;
                            if (!purchase.TryGetProperty("productId", out id) || id.GetString() != storeSpecificId)
                            {
                                return false;
                            }
                            // Google Play leaves purchaseState out of some purchases; absent means
                            // purchased.
                            return !purchase.TryGetProperty("purchaseState", out state) || state.GetInt32() == 0;
                        }
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is ArgumentNullException || e is FormatException)
            {
                return false;
            }
        }
    }
}
