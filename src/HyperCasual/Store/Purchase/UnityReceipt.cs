/*
 * Plain receipt fields: store, transaction id and payload.
 */
namespace HyperCasual.Store.Purchase
{
    public class UnityReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }
}
