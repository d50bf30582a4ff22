using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using UnityEngine;
using UnityEngine.Purchasing;

namespace AlreNor.Services.ExternalServices.IAP
{
	/// <summary>
	/// Single listener for Unity IAP. Store callbacks settle whichever init or purchase promise is
	/// current, and also broadcast notifications for purchases that no caller is waiting on.
	/// </summary>
	public class IAPManager : IStoreListener
	{
		public static IStoreController m_StoreController; // The Unity Purchasing system.
		public static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

		private static IAPManager instance;

		public static string ProductPurchasedNotification = "ProductPurchasedNotification";
		public static string ProductPurchaseFailNotification = "ProductPurchaseFailNotification";

		/// <summary>
		/// Only the most recent BuyProductID call's promise. A second call before the first settles
		/// replaces it, so only the newest caller hears the store's answer.
		/// </summary>
		private Promise<PurchaseProcessingResult> completePrm;
		private Promise<ConfigurationBuilder> initPrm;

		private ConfigurationBuilder builder;

		public static IAPManager Instance
		{
			get
			{
				if (instance == null)
					instance = new IAPManager();

				return instance;
			}
		}

		public static IPromise<ConfigurationBuilder> Init (List <IAPProduct> iapProducts)
		{
			// A pending or done init is shared; a failed one, or an instance the Instance getter
			// made without init, starts purchasing now.
			if (instance != null && instance.initPrm != null && instance.initPrm.CurState != PromiseState.Rejected)
				return instance.initPrm;

			if (instance == null)
				instance = new IAPManager ();
			// The promise must exist before InitializePurchasing, because OnInitialized and
			// OnInitializeFailed settle it.
			instance.initPrm = new Promise<ConfigurationBuilder> ();
			instance.InitializePurchasing (iapProducts);
			return instance.initPrm;
		}
		
		public IAPManager ()
		{
		}

		private void InitializePurchasing (List <IAPProduct> iapProducts)
		{
			// If we have already connected to Purchasing ...
			if (IsInitialized ()) {
				// ... we are done here.
				return;
			}

			// Create a builder, first passing in a suite of Unity provided stores.
			builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());

			foreach (IAPProduct product in iapProducts) {
				product.AddToBuilder (builder);
			}
			// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
			// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
			UnityPurchasing.Initialize (this, builder);
		}

		/// <summary>
		/// Both references are set together in OnInitialized, so checking both guards against a
		/// partial state.
		/// </summary>
		public bool IsInitialized ()
		{
			// Only say we are initialized if both the Purchasing references are set.
			return m_StoreController != null && m_StoreExtensionProvider != null;
		}

		public Promise<PurchaseProcessingResult> BuyProductID (string productId)
		{
			// Both failure branches reject synchronously, so the caller gets back a promise that
			// is already rejected.
			completePrm = new Promise<PurchaseProcessingResult>();

			if (IsInitialized ()) {
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID (productId);
				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase) {
					Debug.Log (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id));
					m_StoreController.InitiatePurchase (product);
				} else if (completePrm != null) {
					completePrm.Reject (new Exception ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase"));
				}
			}
			// Otherwise ...
			else if (completePrm != null) {
				// ... report the product look-up failure situation  
				completePrm.Reject (new Exception ("BuyProductID FAIL. Not initialized."));
			}

			return completePrm;
		}

		/// <summary>
		/// Always rejects on this platform, so callers must handle the rejection rather than wait.
		/// </summary>
		public IPromise<bool> RestorePurchases ()
		{
			return Promise<bool>.Rejected(new Exception("This plateform does not support the restore purchases."));
		}

		/// <summary>
		/// Returns null both when the store is not initialized and when the id is not among the
		/// store's products.
		/// </summary>
		public JSONObject GetLocalizedInfos (string productId)
		{
			if (m_StoreController == null) {
				Debug.LogWarning ("IAPManager is not initialized or failed to initialized.");
				return null;
			}

			foreach (Product product in m_StoreController.products.all) {
				if (product.definition.id == productId) {
					JSONObject result = new JSONObject ();
					result
						.Accumulate ("title", product.metadata.localizedTitle)
						.Accumulate ("description", product.metadata.localizedDescription)
						.Accumulate ("localizedPrice", (double)product.metadata.localizedPrice)
						.Accumulate ("localizedPriceString", product.metadata.localizedPriceString)
						.Accumulate ("isoCurrencyCode", product.metadata.isoCurrencyCode);

					return result;
				}
			}
		
			return null;
		}

		//
		// --- IStoreListener
		//
		void IStoreListener.OnInitialized (IStoreController controller, IExtensionProvider extensions)
		{
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			// Overall Purchasing system, configured with products for this application.
			Debug.Log ("OnInitialized: PASS");
			// Expose Controller.
			m_StoreController = controller;
			// Expose ExtensionProvider.
			m_StoreExtensionProvider = extensions;
			// Resolves with the builder that InitializePurchasing configured for this run.
			initPrm.Resolve (builder);
		}

		void IStoreListener.OnInitializeFailed (InitializationFailureReason error)
		{
			// There was a critical problem initializing Purchasing. Purchasing is not succesfully initialized. 
			// Examine the 'error' to determine the cause of the failure.
			if (initPrm != null)
				initPrm.Reject (new Exception ("OnInitializeFailed InitializationFailureReason:" + error));
			Debug.Log ("OnInitializeFailed InitializationFailureReason:" + error);
		}

		/// <summary>
		/// Order: analytics first, then the app notification, then the waiting promise. Returning
		/// Complete tells Unity IAP the transaction is finished, so it is not delivered again.
		/// </summary>
		PurchaseProcessingResult IStoreListener.ProcessPurchase (PurchaseEventArgs e)
		{
			Debug.Log (e.purchasedProduct == null);
			Debug.Log (e.purchasedProduct.definition.id);

			OnProcessPurchase (e);
			EventListenerCenter.Default.SetValueAndForceNotify (ProductPurchasedNotification, e.purchasedProduct);

			if (completePrm != null)
				completePrm.Resolve (PurchaseProcessingResult.Complete);

			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// Listeners are notified even when no BuyProductID promise is pending.
		/// </summary>
		void IStoreListener.OnPurchaseFailed (Product i, PurchaseFailureReason p)
		{
			EventListenerCenter.Default.SetValueAndForceNotify (ProductPurchaseFailNotification, i);

			if (completePrm != null)
				completePrm.Reject (new Exception (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", i.definition.storeSpecificId, p)));
		}

		/// <summary>
		/// Reads the unified receipt's Payload and TransactionID fields. Quantity is always
		/// reported as 1.
		/// </summary>
		public static void OnProcessPurchase (PurchaseEventArgs purchaseEventArgs)
		{
			string CurrencyCode = purchaseEventArgs.purchasedProduct.metadata.isoCurrencyCode;

			var unifiedReceipt = (Dictionary<string, object>)MiniJson.JsonDecode (purchaseEventArgs.purchasedProduct.receipt);
			if (unifiedReceipt != null) { 
				string Payload = (string)unifiedReceipt ["Payload"];

				string ProductId = purchaseEventArgs.purchasedProduct.definition.id;
				//https://docs.unity3d.com/Manual/UnityIAPPluginsIAPReceipts.html

				// The localized price string carries a currency symbol; the numeric price doesn't.
				double UnitPrice = (double)purchaseEventArgs.purchasedProduct.metadata.localizedPrice;

				// Only Google Play's payload is JSON; the App Store's and the fake store's are not.
				Dictionary<string, object> payloadDict = MiniJson.JsonDecode (Payload) as Dictionary<string, object>;
				// A payload that is not a JSON object is sent down the iOS path, with the unified
				// receipt's TransactionID.
				if (payloadDict == null) {
					CompletedIosPurchase (ProductId, CurrencyCode, 1, UnitPrice, unifiedReceipt ["TransactionID"] as string, Payload);
					return;
				}
				// The Google Play payload carries the purchase JSON and its signature as separate
				// fields.
				string receipt = (string)payloadDict ["json"];
				string signature = (string)payloadDict ["signature"];

				CompletedAndroidPurchase (ProductId, CurrencyCode, 1, UnitPrice, receipt, signature);
			}
		}

		/// <summary>
		/// Android sends no transaction id; the signature travels with the receipt so it can be
		/// verified.
		/// </summary>
		private static void CompletedAndroidPurchase (string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
		{
			AnalyticsCenter.SendTransaction (
				ProductId,
				CurrencyCode,
				Quantity,
				UnitPrice,
				null,
				Receipt,
				Signature,
				AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
		}

		/// <summary>
		/// iOS sends the transaction id and the raw payload, with no signature.
		/// </summary>
		private static void CompletedIosPurchase (string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
		{
			AnalyticsCenter.SendTransaction (
				ProductId,
				CurrencyCode,
				Quantity,
				UnitPrice,
				TransactionId,
				Receipt,
				null,
				AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
		}
	}
}
