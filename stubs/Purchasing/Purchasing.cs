// Stand-in for Unity IAP (UnityEngine.Purchasing): a local billing store over the game's catalog, Resources/IAPProductCatalog.json.
// Test-facing switch: StandardPurchasingModule.TestPays, false by default and again after EngineHost.Reset.
//   false: a purchase answers IStoreListener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled); nothing is paid.
//   true (set only by a test's own call): a purchase is paid: ProcessPurchase gets the product with a transactionID and receipt.
// Restore (IAppleExtensions.RestoreTransactions) sends ProcessPurchase for each non-consumable paid since the last Reset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also has ProductType.Subscription; a catalog "type" of 2 reads here as an
    /// undefined ProductType, which RestoreTransactions treats as non-consumable because it only
    /// skips Consumable.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction }

    public enum InitializationFailureReason { NoProductsAvailable = 1 }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>Test-facing: true makes purchases pay; false (default) answers UserCancelled.</summary>
        public static bool TestPays;

        /// <summary>Product id -> transaction id of what was paid since the last EngineHost.Reset.</summary>
        internal static readonly Dictionary<string, string> paid = new Dictionary<string, string>();

        static StandardPurchasingModule()
        {
            EngineHost.OnReset += () =>
            {
                TestPays = false;
                paid.Clear();
            };
        }

        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; }
        public ProductType type { get; }
    }

    public class ConfigurationBuilder
    {
        public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored here, while in Unity IAP the module picks the store
        /// that the configuration is built for.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    [Serializable]
    public class LocalizedProductDescription
    {
        [SerializeField] internal string title, description;
    }

    [Serializable]
    public class Price
    {
        [SerializeField] internal double num;
    }

    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public LocalizedProductDescription defaultDescription = new LocalizedProductDescription();
        public Price googlePrice = new Price();
    }

    /// <summary>Unity's catalog form: {"products":[{"id", "type" (0-1), "defaultDescription":{"title","description"}, "googlePrice":{"num"}}]}.</summary>
    [Serializable]
    public class ProductCatalog
    {
        [SerializeField] private List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts => products;

        /// <summary>Reads Resources/IAPProductCatalog.json beside the program; empty when there is none.</summary>
        public static ProductCatalog LoadDefaultCatalog()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "IAPProductCatalog.json");
            return File.Exists(path) ? JsonUtility.FromJson<ProductCatalog>(File.ReadAllText(path)) : new ProductCatalog();
        }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            foreach (var item in catalog.allProducts) builder.AddProduct(item.id, item.type);
        }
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
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }

        public Product[] all { get; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        /// <summary>Sends ProcessPurchase for each non-consumable paid, then calls callback(true).</summary>
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: OnInitialized with the builder's products (priced in USD from the catalog), or OnInitializeFailed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var catalog = ProductCatalog.LoadDefaultCatalog().allProducts;
            var products = builder.products.Select(d =>
            {
                var item = catalog.FirstOrDefault(i => i.id == d.id) ?? new ProductCatalogItem();
                var price = (decimal)item.googlePrice.num;
                return new Product
                {
                    definition = d,
                    availableToPurchase = item.id != null,
                    metadata = new ProductMetadata
                    {
                        localizedTitle = item.defaultDescription.title ?? d.id,
                        localizedDescription = item.defaultDescription.description ?? string.Empty,
                        isoCurrencyCode = "USD",
                        localizedPrice = price,
                        localizedPriceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture),
                    },
                };
            }).ToArray();
            if (products.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var store = new LocalStore(listener, new ProductCollection(products));
            // Unity IAP calls OnInitialized later, once the store has answered, so code that
            // relies on this call having run before Initialize returns will behave differently in
            // the engine.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store the stand-in answers from: it pays only when StandardPurchasingModule.TestPays is set.</summary>
    internal class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static int transactionCount;
        private readonly IStoreListener listener;

        public LocalStore(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product, string payload)
        {
            if (product == null || !product.availableToPurchase)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
            }
            else if (!StandardPurchasingModule.TestPays)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
            }
            else
            {
                var transactionId = "T" + (++transactionCount).ToString(CultureInfo.InvariantCulture);
                StandardPurchasingModule.paid[product.definition.id] = transactionId;
                Deliver(product, transactionId);
            }
        }

        public void InitiatePurchase(Product product) => InitiatePurchase(product, string.Empty);

        public T GetExtension<T>() where T : IStoreExtension => this is T extension ? extension : default;

        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (var product in products.all)
            {
                if (product.definition.type != ProductType.Consumable && StandardPurchasingModule.paid.TryGetValue(product.definition.id, out var id))
                    Deliver(product, id);
            }
            callback?.Invoke(true);
        }

        private void Deliver(Product product, string transactionId)
        {
            product.transactionID = transactionId;
            product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + product.definition.id + "\"}";
            // The PurchaseProcessingResult returned is ignored, so Pending ends the purchase just
            // as Complete does; in Unity IAP a Pending purchase stays open until
            // ConfirmPendingPurchase is called.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
