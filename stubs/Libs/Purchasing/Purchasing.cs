// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service, as a Google Play store.
// Initialize answers synchronously with the builder's products (OnInitializeFailed with
// NoProductsAvailable when there are none); prices come from StoreStandIn.Prices (product id ->
// localized price string, empty when absent). A purchase answers unpaid: OnPurchaseFailed with
// PaymentDeclined, unless a test's own code has set StoreStandIn.PayForTests; then ProcessPurchase
// gets the product with a Google-Play-shaped receipt, which the product keeps. No setting,
// environment variable or host command sets PayForTests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        /// <summary>Only a test's own call sets this; nothing else does.</summary>
        public static bool PayForTests = false;

        /// <summary>Product id -> localized price string (e.g. "$4.99"), as a run gives them.</summary>
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();
    }

    public enum ProductType
    {
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    /// <summary>Store name -> the product's id in that store.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                ids[store] = id;
            }
        }

        internal string For(string store)
        {
            string id;
            return ids.TryGetValue(store, out id) ? id : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            // This stub returns a new module on every call, whereas Unity IAP's
            // StandardPurchasingModule.Instance returns one shared module.
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all { get { return products; } }

        /// <summary>The product with this id or store-specific id, or null.</summary>
        public Product WithID(string id)
        {
            foreach (Product product in products)
            {
                if (product.definition.id == id || product.definition.storeSpecificId == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class ConfigurationBuilder
    {
        public readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module argument is ignored in this stub. Unity IAP's builder takes its store
            // configuration from the modules it is given.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return AddProduct(id, type, null);
        }

        /// <summary>The store-specific id is the Google Play one given in storeIDs, else the id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs != null ? storeIDs.For(GooglePlay.Name) : null;
            products.Add(new ProductDefinition
            {
                id = id,
                storeSpecificId = string.IsNullOrEmpty(storeId) ? id : storeId,
                type = type
            });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // Unity IAP answers Initialize asynchronously, after the store replies. This stub
            // calls the listener before Initialize returns, so code that follows the Initialize
            // call runs after OnInitialized or OnInitializeFailed has finished.
            if (builder.products.Count == 0)
            {
                Debug.Log("Store: no products to initialize");
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                string price;
                StoreStandIn.Prices.TryGetValue(definition.id, out price);
                price = price ?? "";
                // Title, description and currency code are left empty, and the decimal price is
                // parsed from the price string. Unity IAP fills all of these from the store's
                // product listing.
                products.Add(new Product
                {
                    definition = definition,
                    metadata = new ProductMetadata
                    {
                        localizedPriceString = price,
                        localizedPrice = ParsePrice(price),
                        localizedTitle = "",
                        localizedDescription = "",
                        isoCurrencyCode = ""
                    },
                    availableToPurchase = true
                });
            }
            StandInStore store = new StandInStore(listener, new ProductCollection(products.ToArray()));
            listener.OnInitialized(store, store);
        }

        /// <summary>The first number in a price string ("$4.99" -> 4.99, "4,99 €" -> 4.99), else 0.</summary>
        private static decimal ParsePrice(string price)
        {
            StringBuilder number = new StringBuilder();
            foreach (char c in price)
            {
                if (char.IsDigit(c) || ((c == '.' || c == ',') && number.Length > 0))
                {
                    number.Append(c == ',' ? '.' : c);
                }
                else if (number.Length > 0)
                {
                    break;
                }
            }
            decimal value;
            return decimal.TryParse(number.ToString().TrimEnd('.'), NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0m;
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider
    {
        private static int transactionCount;

        private readonly IStoreListener listener;

        public StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (!StoreStandIn.PayForTests)
            {
                Debug.Log("Store: purchase of " + product.definition.id + " not paid (PaymentDeclined)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            transactionCount++;
            product.transactionID = "GPA.STANDIN-" + transactionCount.ToString("D4");
            product.receipt = GooglePlayReceipt(product);
            Debug.Log("Store: purchase of " + product.definition.id + " paid, transaction " + product.transactionID);
            // The PurchaseProcessingResult returned by the listener is ignored. In Unity IAP, a
            // Pending result keeps the transaction open until ConfirmPendingPurchase, and this
            // stub's controller has no such member.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// {"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":\"{purchase}\",\"signature\":..}"};
        /// the signature is a hash of the purchase json.
        /// </summary>
        private static string GooglePlayReceipt(Product product)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            string purchase = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", product.transactionID },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", product.transactionID + "." + product.definition.storeSpecificId },
                { "autoRenewing", product.definition.type == ProductType.Subscription }
            }, options);
            string signature;
            using (SHA256 sha = SHA256.Create())
            {
                // Google Play signs the purchase json with RSA, using the app's licensing key. A
                // receipt validator that checks that signature, such as Unity IAP's
                // CrossPlatformValidator, rejects this hash.
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(purchase)));
            }
            string payload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "json", purchase },
                { "signature", signature }
            }, options);
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", product.transactionID },
                { "Payload", payload }
            }, options);
        }
    }

    public static class MiniJson
    {
        /// <summary>
        /// JSON text -> Dictionary&lt;string, object&gt; / List&lt;object&gt; / string / double / bool / null;
        /// null when the text is null or not JSON.
        /// </summary>
        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = Convert(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Convert(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    // Every number becomes a double here. Unity IAP's MiniJson returns a long for
                    // a number written without a decimal point, and a double only for one with a
                    // fraction, so a cast to long on a decoded value fails with this stub.
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
