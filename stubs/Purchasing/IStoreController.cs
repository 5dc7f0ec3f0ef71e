// Stand-in for UnityEngine.Purchasing.IStoreController (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The ready store: its products, starting a purchase, confirming a pending one.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }
}
