using System;

namespace HyperCasual.Store.Purchase.Adapters
{
    /// <summary>
    /// The billing service behind PurchaseManager.
    /// </summary>
    public interface IPurchaseAdapter
    {
        /// <summary>
        /// The catalog's entry for the id, or null.
        /// </summary>
        ProductInfo GetProductInfo(string unityProductId);

        void LoadProductInfo(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure);

        void LoadProductsInfo(Action<ProductInfo[]> onSuccess, Action<PurchaseManager.Error> onFailure);

        void Purchase(string unityProductId, Action<ProductInfo> onSuccess, Action<ProductInfo, PurchaseManager.Error> onFailure);

        void RestorePurchases(Action onSuccess, Action<PurchaseManager.Error> onFailure);
    }
}
