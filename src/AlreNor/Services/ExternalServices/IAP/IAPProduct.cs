/*
 * Describes one store item and registers it with a Unity Purchasing ConfigurationBuilder;
 * IAPManager's init calls AddToBuilder once for each item before purchasing starts.
 */
using System;
using UnityEngine.Purchasing;

namespace AlreNor.Services.ExternalServices.IAP
{
	public class IAPProduct
	{
		private readonly ProductType type;
		public readonly string bundleId;
		private string appleSubscription = String.Empty;
		private string androidSubscription = String.Empty;

		public IAPProduct (string bundleId, ProductType type)
		{
			this.bundleId = bundleId;
			this.type = type;
		}

		public void SetSubscription (string appleSubscription, string androidSubscription)
		{
			this.appleSubscription = appleSubscription;
			this.androidSubscription = androidSubscription;
		}

		public ConfigurationBuilder AddToBuilder (ConfigurationBuilder builder)
		{
			// Subscriptions register separate App Store and Google Play IDs under the shared
			// bundleId, set by SetSubscription before this call; other types use bundleId on every
			// store.
			if (type == ProductType.Subscription) {
				builder.AddProduct (bundleId, type, new IDs {
					{appleSubscription, AppleAppStore.Name},
					{androidSubscription, GooglePlay.Name},
				});
			} else {
				builder.AddProduct (bundleId, type);
			}

			return builder;
		}
	}
}
