/*
 * Settings singleton that serves store purchases by passing each call to a UnityIapPurchaseAdapter
 * made in Init, while it tracks every registered purchase button and saves owned non-consumable
 * ids in encrypted PlayerPrefs. Init must run before any adapter call or HasProduct, because it
 * loads the saved data and creates the adapter. Purchase and RestorePurchases disable all buttons
 * first, then wrap the caller's callbacks so the buttons are re-enabled and, after a success,
 * refreshed through UpdateButton. The last enabled or disabled setting is remembered so a button
 * that registers mid-purchase gets the same setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using HyperCasual.Store.Purchase.Adapters;


namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// Purchase manager.
    /// </summary>
    public class PurchaseManager : SettingsObject<PurchaseManager>, IInitializable, IPurchaseAdapter
    {
        /// <summary>
        /// Passed to the failure callbacks; RestorePurchases itself reports NotSupported and
        /// NetworkUnavailable before it reaches the adapter.
        /// </summary>
        public enum Error {
            Processing,
            FailedToInitalize,
            InvalidItem,
            NetworkUnavailable,
            NotSupported,
            DeviceSettingsUnavailable,
            StoreError,
            UserCancelled,
            Unknown
        }

        /// <summary>
        /// Serialized container for saved state; PurchasedProducts holds product ids with no
        /// duplicates, as RegisterPurchasedProduct ensures.
        /// </summary>
        [Serializable]
        private class PurchaseData {
            public List<string> PurchasedProducts = new List<string>();
        }

        /// <summary>
        /// Runtime-only state; NonSerialized keeps it out of the settings object's serialized data.
        /// </summary>
        [NonSerialized]
        private List<IPurchaseButton> buttons = new List<IPurchaseButton>();
        [NonSerialized]
        private PurchaseData data;
        /// <summary>
        /// Remembers the last setting sent to all buttons, so AddButton can give a late-registered
        /// button the same one.
        /// </summary>
        [NonSerialized]
        private bool isAvailableButton = true;

        /// <summary>
        /// Explicit interface member exposing the base IsInitialized flag through IInitializable.
        /// </summary>
        bool IInitializable.IsInitialized { get { return IsInitialized; } }

        /// <summary>
        /// In-App-Purchase Adapter.
        /// </summary>
        private IPurchaseAdapter adapter;

        private const string PurchaseDataKey = "PurchaseDataKey";

        #region IInitializable

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public void Init()
        {
            // Repeated calls do nothing, so the saved data is loaded and the adapter is created
            // once.
            if (IsInitialized) return;
            IsInitialized = true;

            LoadData();

            adapter = new UnityIapPurchaseAdapter();
        }

        #endregion

        #region Buttons

        /// <summary>
        /// Adds the purchase button.
        /// </summary>
        public void AddButton(IPurchaseButton button)
        {
            // A button registered twice is stored once, but it still receives the current
            // availability each time.
            if (!buttons.Contains(button)) {
                buttons.Add(button);
            }
            button.EnableButton(isAvailableButton);
        }

        /// <summary>
        /// Removes the purchase button.
        /// </summary>
        public bool RemoveButton(IPurchaseButton button)
        {
            // Returns false when the button was never registered.
            return buttons.Remove(button);
        }

        /// <summary>
        /// Makes each button re-run its own product lookup and ownership check.
        /// </summary>
        private void UpdateAllButtons()
        {
            foreach (IPurchaseButton button in buttons) {
                button.UpdateButton();
            }
        }

        private void EnableAllButtons()
        {
            isAvailableButton = true;
            foreach (IPurchaseButton button in buttons) {
                button.EnableButton(isAvailableButton);
            }
        }

        private void DisableAllButtons()
        {
            isAvailableButton = false;
            foreach (IPurchaseButton button in buttons) {
                button.EnableButton(isAvailableButton);
            }
        }

        #endregion

        #region IPurchaseAdapter

        /// <summary>
        /// Returns whether the specified Product is purchased or not.
        /// </summary>
        public bool HasProduct(string unityProductId)
        {
            // Reflects only ids loaded from PlayerPrefs or added through RegisterPurchasedProduct;
            // data is null until Init has run.
            return data.PurchasedProducts.Contains(unityProductId);
        }
        
        /// <summary>
        /// Gets the product information.
        /// </summary>
        /// <returns>The product information.</returns>
        /// <param name="unityProductId">Unity product identifier.</param>
        public ProductInfo GetProductInfo(string unityProductId)
        {
            // Passed straight to the adapter; PurchaseButton treats a null result as an unknown
            // id.
            return adapter.GetProductInfo(unityProductId);
        }

        /// <summary>
        /// Loads the product information.
        /// </summary>
        /// <param name="unityProductId">Unity product identifier.</param>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onFailure">On failure.</param>
        public void LoadProductInfo(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, Error> onFailure)
        {
            // Both callbacks are checked before the adapter is contacted, so a bad call throws
            // instead of failing silently.
            if (onSuccess == null)
            {
                throw new ArgumentNullException("onSuccess");
            }
            if (onFailure == null)
            {
                throw new ArgumentNullException("onFailure");
            }

            adapter.LoadProductInfo(unityProductId, onSuccess, onFailure);
        }

        /// <summary>
        /// Loads the products information.
        /// </summary>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onFailure">On failure.</param>
        public void LoadProductsInfo(Action<ProductInfo[]> onSuccess, Action<Error> onFailure)
        {
            if (onSuccess == null)
            {
                throw new ArgumentNullException("onSuccess");
            }
            if (onFailure == null)
            {
                throw new ArgumentNullException("onFailure");
            }

            adapter.LoadProductsInfo(onSuccess, onFailure);
        }

        /// <summary>
        /// Purchase the specified unityProductId.
        /// </summary>
        /// <param name="unityProductId">Unity product identifier.</param>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onFailure">On failure.</param>
        public void Purchase(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, Error> onFailure)
        {
            if (onSuccess == null)
            {
                throw new ArgumentNullException("onSuccess");
            }
            if (onFailure == null)
            {
                throw new ArgumentNullException("onFailure");
            }

            // All buttons are locked before the request so no second purchase can begin while this
            // one is open.
            DisableAllButtons();

            Action<ProductInfo> _onSuccess = (ProductInfo p) =>
            {
                // Buttons are re-enabled first, then refreshed, so each re-checks ownership
                // against HasProduct before the caller's callback runs.
                EnableAllButtons();
                UpdateAllButtons();

                if (onSuccess != null) {
                    onSuccess(p);
                }
            };
            Action<ProductInfo, Error> _onFailure = (ProductInfo p, Error err) => 
            {
                // A failure only unlocks the buttons; their states are left for the caller's
                // callback to change.
                EnableAllButtons();

                if (onFailure != null) {
                    onFailure(p, err);
                }
            };

            adapter.Purchase(unityProductId, _onSuccess, _onFailure);
        }

        /// <summary>
        /// Restores the purchases.
        /// </summary>
        /// <param name="onSuccess">On success.</param>
        /// <param name="onFailure">On failure.</param>
        public void RestorePurchases(Action onSuccess, Action<Error> onFailure)
        {
            if (onSuccess == null)
            {
                throw new ArgumentNullException("onSuccess");
            }
            if (onFailure == null)
            {
                throw new ArgumentNullException("onFailure");
            }

            // Buttons are locked first; each early return below unlocks them before reporting the
            // error.
            DisableAllButtons();

            // Restore is offered only on iPhone and macOS players; anywhere else it fails at once
            // with NotSupported.
            if (!IsPlatformToRestore())
            {
                EnableAllButtons();
                onFailure(Error.NotSupported);

                return;
            }

            // With no network the call fails with NetworkUnavailable and the adapter is never
            // asked.
            if (!ApplicationStatusDetector.HasNetworkConnection())
            {
                EnableAllButtons();
                onFailure(Error.NetworkUnavailable);

                return;
            }

            Action _onSuccess = () =>
            {
                EnableAllButtons();
                UpdateAllButtons();

                if (onSuccess != null) {
                    onSuccess();
                }
            };
            Action<Error> _onFailure = (Error err) =>
            {
                EnableAllButtons();
                if (onFailure != null) {
                    onFailure(err);
                }
            };

            adapter.RestorePurchases(_onSuccess, _onFailure);
        }

        /// <summary>
        /// True only on the iPhone and macOS players.
        /// </summary>
        public static bool IsPlatformToRestore()
        {
            return (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer);
        }

        #endregion

        private void LoadData()
        {
            // With nothing saved under the key, or a null result, an empty record is used so
            // HasProduct can still run.
            data = IOUtility.PlayerPrefs.LoadEncryptedObject<PurchaseData>(PurchaseDataKey);
            if (data == null) {
                data = new PurchaseData();
            }
        }

        private void SaveData()
        {
            // Writes the whole record under PurchaseDataKey.
            IOUtility.PlayerPrefs.SaveEncryptedObject(PurchaseDataKey, data);
        }

        #region Data
        /// <summary>
        /// Registers the purchased product.
        /// </summary>
        public void RegisterPurchasedProduct(ProductInfo product)
        {
            // Do not store consumables.
            if (product.Type == ProductType.Consumable) return;

            // Ownership is tracked by product id.
            var name = product.UnityProductId;

            // A product already recorded is skipped, so saving happens only when a new id is
            // added.
            if (data.PurchasedProducts.Contains(name)) return;

            data.PurchasedProducts.Add(name);

            SaveData();
        }

        /// <summary>
        /// Deletes the saved key and clears memory; registered buttons keep their current state
        /// until UpdateButton runs again.
        /// </summary>
        [ContextMenu("Reset PurchasedData")]
        public void ResetData()
        {
            IOUtility.PlayerPrefs.DeleteEncryptedKey(PurchaseDataKey);
            data = new PurchaseData();
        }
        #endregion
    }
}
