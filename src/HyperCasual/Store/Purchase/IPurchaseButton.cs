namespace HyperCasual.Store.Purchase
{
    /// <summary>
    /// A button PurchaseManager refreshes after purchases and locks while one runs.
    /// </summary>
    public interface IPurchaseButton
    {
        void UpdateButton();

        void EnableButton(bool enable);
    }
}
