/*
 * Connects the Unity IAP store to the game's purchase interface. Load and restore calls initialize
 * the store on first use; calls that arrive while initialization is running are queued, and all of
 * them are released by OnInitialized or OnInitializeFailed. Purchase does not initialize the store
 * itself. It stores the caller's success and failure callbacks in fields and sets isPurchasing.
 * The store answers later through ProcessPurchase or OnPurchaseFailed, which invoke those
 * callbacks and then clear them. The controller and extension provider are static, so one
 * initialization serves every instance, while the queues and purchase state belong to each
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace HyperCasual.Store.Purchase.Adapters
{
    public class UnityIapPurchaseAdapter : IStoreListener, IPurchaseAdapter
    {
        #region NonPulbic Properties
        /// <summary>
        /// Shared by all instances. IsInitialized requires both of these to be non-null.
        /// </summary>
        private static IStoreController storeController;
        private static IExtensionProvider storeExtensionProvider;
#endregion

        #region Privates
        private bool isInitializing;
        /// <summary>
        /// The success and failure lists are always added to together and cleared together. When
        /// initialization ends, only one of the two lists is invoked.
        /// </summary>
        private List<Action> eventsOnSuccessInitialize = new List<Action>();
        private List<Action<PurchaseManager.Error>> eventsOnFailureInitialize = new List<Action<PurchaseManager.Error>>();
        private Action<ProductInfo> onSuccessPurchase;
        private Action<ProductInfo, PurchaseManager.Error> onFailurePurchase;

        /// <summary>
        /// True from InitiatePurchase until the store calls ProcessPurchase or OnPurchaseFailed.
        /// While it is true, Purchase refuses a second request.
        /// </summary>
        private bool isPurchasing;
#endregion

        #region Converter

        /// <summary>
        /// Full conversion that includes the transaction id, the receipt and the store's localized
        /// title, description, currency and price.
        /// </summary>
        private ProductInfo ToProductInfo(Product product)
            => new ProductInfo(
                product.definition.id, product.definition.type,
                product.transactionID, product.receipt,
                product.metadata.localizedTitle, product.metadata.localizedDescription,
                product.metadata.isoCurrencyCode, product.metadata.localizedPrice, product.metadata.localizedPriceString);

        /// <summary>
        /// Catalog-only conversion that carries just the id and the type. A null item gives null,
        /// so GetProductInfo returns null for an id that is not in the catalog.
        /// </summary>
        private ProductInfo ToProductInfo(ProductCatalogItem item)
        {
            if (item == null) return null;
            return new ProductInfo(item.id, item.type);
        }

        #endregion

        /// <summary>
        /// There are three paths. If the store is already initialized, onSuccess runs at once and
        /// synchronously. If initialization is in progress, both callbacks are queued. Otherwise
        /// the callbacks are queued and initialization starts.
        /// </summary>
        private void InitializePurchasing(Action onSuccess, Action<PurchaseManager.Error> onFailure)
        {
            if (IsInitialized())
            {
                onSuccess.Invoke();
                return;
            }

            if (isInitializing)
            {
                eventsOnSuccessInitialize.Add(onSuccess);
                eventsOnFailureInitialize.Add(onFailure);
                return;
            }


            // The flag is set before Initialize is called, so any call made before the store
            // answers is queued instead of starting a second initialization.
            isInitializing = true;
            eventsOnSuccessInitialize.Add(onSuccess);
            eventsOnFailureInitialize.Add(onFailure);

            var module = StandardPurchasingModule.Instance();
            var builder = ConfigurationBuilder.Instance(module);
            var catalog = ProductCatalog.LoadDefaultCatalog();

            // Fills the builder with the products of the default catalog before Unity IAP is
            // started with this object as its listener.
            IAPConfigurationHelper.PopulateConfigurationBuilder(ref builder, catalog);
            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            return (storeController != null && storeExtensionProvider != null);
        }

        #region Public API Methods

        /// <summary>
        /// Reads only the local catalog and never initializes the store, so the result has no
        /// price, receipt or transaction data.
        /// </summary>
        public ProductInfo GetProductInfo(string unityProductId)
        {
            var catalog = ProductCatalog.LoadDefaultCatalog();
            var id = catalog.allProducts
                            .Where(product => (product.id == unityProductId))
                            .FirstOrDefault();

            return ToProductInfo(id);
        }

        public void LoadProductInfo(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure)
        {
            InitializePurchasing(
                onSuccess: () =>
                {
                    var product = storeController.products.WithID(unityProductId);
                    var productInfo = ToProductInfo(product);

                    // A product the store lists but marks unavailable is reported as InvalidItem,
                    // together with its converted info.
                    if ((product == null) || !product.availableToPurchase)
                    {
                        onFailure.Invoke(productInfo, PurchaseManager.Error.InvalidItem);
                    }
                    else
                    {
                        onSuccess.Invoke(productInfo);
                    }
                },
                onFailure: (error) =>
                {
                    onFailure.Invoke(null, error);
                });
        }

        public void LoadProductsInfo(Action<ProductInfo[]> onSuccess, Action<PurchaseManager.Error> onFailure)
        {
            InitializePurchasing(
                onSuccess: () =>
                {
                    // Null and unavailable products are dropped. The array can be empty, and
                    // success is still reported in that case.
                    var productsInfo = storeController.products.all
                                                        .Where(product => ((product != null) && product.availableToPurchase))
                                                        .Select(product => ToProductInfo(product))
                                                        .ToArray();

                    onSuccess.Invoke(productsInfo);
                },
                onFailure: (error) =>
                {
                    onFailure.Invoke(error);
                });
        }

        /// <summary>
        /// Expects the store to be initialized already. The checks run in order: pending purchase,
        /// then product validity, then network. Any exception raised inside the try is reported as
        /// Unknown with null info.
        /// </summary>
        public void Purchase(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure)
        {
            // Fails with Processing and leaves the stored callbacks of the pending purchase
            // untouched, so that purchase still reports to its own caller.
            if (isPurchasing)
            {
                Debug.LogError("You must forbid users' input!");
                onFailure.Invoke(null, PurchaseManager.Error.Processing);
                return;
            }

            try
            {
                var product = storeController.products.WithID(unityProductId);
                var productInfo = ToProductInfo(product);

                if ((product == null) || !product.availableToPurchase)
                {
                    onFailure.Invoke(productInfo, PurchaseManager.Error.InvalidItem);
                    return;
                }

                if (!ApplicationStatusDetector.HasNetworkConnection())
                {
                    onFailure.Invoke(productInfo, PurchaseManager.Error.NetworkUnavailable);
                    return;
                }

                // Stored before InitiatePurchase so the store's answer can find the callbacks.
                // They are replaced on every accepted purchase.
                onSuccessPurchase = onSuccess;
                onFailurePurchase = onFailure;

                isPurchasing = true;
                // On Android an empty additional-data string is passed; other platforms use the
                // single-argument overload.
                if(Application.platform == RuntimePlatform.Android) {
                    var additionalData = string.Empty;
                    storeController.InitiatePurchase(product, additionalData);
                }else {
                    storeController.InitiatePurchase(product);
                }
            }
            catch (Exception)
            {
                // Undo all purchase information to avoid unexpected issues by later purchases.
                onSuccessPurchase = null;
                onFailurePurchase = null;
                onFailure.Invoke(null, PurchaseManager.Error.Unknown);
            }
        }

        /// <summary>
        /// Fails with NotSupported before initializing when PurchaseManager says the platform does
        /// not restore. Otherwise the restore goes through the Apple extension once the store is
        /// ready.
        /// </summary>
        public void RestorePurchases(Action onSuccess, Action<PurchaseManager.Error> onFailure)
        {
            if (!PurchaseManager.IsPlatformToRestore()) {
                onFailure.Invoke(PurchaseManager.Error.NotSupported);
                return;
            }

            // The restored purchases come back through ProcessPurchase before the callback.
            InitializePurchasing(
                onSuccess: () => storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
                {
                    // A false result from the store becomes StoreError.
                    if (result) onSuccess.Invoke();
                    else onFailure.Invoke(PurchaseManager.Error.StoreError);
                }),
                onFailure: onFailure);
        }

        #endregion

        #region Unity Store Events

        /// <summary>
        /// Clears the flag and stores the controller first, so a queued callback that calls back
        /// into this adapter finds it initialized and runs right away. Both queues are emptied
        /// afterwards.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            isInitializing = false;
            storeController = controller;
            storeExtensionProvider = extensions;
            foreach (var onSuccess in eventsOnSuccessInitialize) onSuccess.Invoke();

            eventsOnSuccessInitialize.Clear();
            eventsOnFailureInitialize.Clear();
        }

        /// <summary>
        /// Every queued caller gets FailedToInitalize, whatever the reason given. Clearing the flag
        /// and the queues lets the next call try initialization again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            isInitializing = false;
            foreach (var onFailure in eventsOnFailureInitialize) onFailure.Invoke(PurchaseManager.Error.FailedToInitalize);

            eventsOnSuccessInitialize.Clear();
            eventsOnFailureInitialize.Clear();
        }

        /// <summary>
        /// The store can also call this for restored purchases, when no callbacks are set; the
        /// null-conditional calls allow for that. Complete is returned only after the product has
        /// been registered. Every other path returns Pending, which in Unity IAP keeps the
        /// transaction open so it is delivered again later.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            isPurchasing = false;
            var product = args.purchasedProduct;

            if (product.definition.id == null)
            {
                onFailurePurchase?.Invoke(null, PurchaseManager.Error.InvalidItem);
                onSuccessPurchase = null;
                onFailurePurchase = null;
                return PurchaseProcessingResult.Pending;
            }

            var productInfo = ToProductInfo(product);
            try
            {
                // If registration throws, the caller gets Unknown and the transaction stays
                // Pending.
                SettingsObject<PurchaseManager>.Instance.RegisterPurchasedProduct(productInfo);

                onSuccessPurchase?.Invoke(productInfo);
                onSuccessPurchase = null;
                onFailurePurchase = null;
                return PurchaseProcessingResult.Complete;
            }

            catch (Exception)
            {
                onFailurePurchase?.Invoke(productInfo, PurchaseManager.Error.Unknown);
                onSuccessPurchase = null;
                onFailurePurchase = null;
                return PurchaseProcessingResult.Pending;
            }
        }

        /// <summary>
        /// Maps the store's failure reason to a game error, for example UserCancelled to
        /// UserCancelled and PaymentDeclined to StoreError. The callbacks are cleared even when
        /// none were set.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            isPurchasing = false;

            if (onFailurePurchase != null)
            {
                var productInfo = ToProductInfo(product);
                switch (failureReason)
                {
                    // Purchasing being unavailable on the device is reported as a device settings
                    // problem, not as a store error.
                    case PurchaseFailureReason.PurchasingUnavailable:
                        onFailurePurchase.Invoke(productInfo, PurchaseManager.Error.DeviceSettingsUnavailable);
                        break;

                    case PurchaseFailureReason.ExistingPurchasePending:
                    case PurchaseFailureReason.SignatureInvalid:
                    case PurchaseFailureReason.PaymentDeclined:
                    case PurchaseFailureReason.DuplicateTransaction:
                        onFailurePurchase.Invoke(productInfo, PurchaseManager.Error.StoreError);
                        break;

                    case PurchaseFailureReason.UserCancelled:
                        onFailurePurchase.Invoke(productInfo, PurchaseManager.Error.UserCancelled);
                        break;

                    case PurchaseFailureReason.ProductUnavailable:
                        onFailurePurchase.Invoke(productInfo, PurchaseManager.Error.InvalidItem);
                        break;

                    default:
                        onFailurePurchase.Invoke(productInfo, PurchaseManager.Error.Unknown);
                        break;
                }
            }

            onSuccessPurchase = null;
            onFailurePurchase = null;
        }

#endregion
    }
}
