using UnityEngine.Purchasing;

namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// A product as the kit shows it: its id and type from the catalog, and the store's localized
    /// texts once the store has loaded it.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// Unity IAP (Purchasing) Product ID
        /// </summary>
        public string UnityProductId { get; private set; }

        public ProductType Type { get; private set; }

        public string LocalizedTitle { get; private set; }

        public string LocalizedDescription { get; private set; }

        public string LocalizedPriceString { get; private set; }

        /// <summary>
        /// A catalog entry, before the store has given its texts.
        /// </summary>
        public ProductInfo(string id, ProductType type)
        {
            UnityProductId = id;
            Type = type;
        }

        /// <summary>
        /// A product as the store gives it. The transaction, receipt, currency and price are taken
        /// as given; nothing in the kit reads them.
        /// </summary>
        public ProductInfo(string id, ProductType type, string transactionId, string receipt,
            string localizedTitle, string localizedDescription, string isoCurrencyCode,
            decimal localizedPrice, string localizedPriceString)
            : this(id, type)
        {
            LocalizedTitle = localizedTitle;
            LocalizedDescription = localizedDescription;
            LocalizedPriceString = localizedPriceString;
        }
    }
}
