// Stand-in for UnityEngine.Purchasing.IStoreListener (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The game's side of the billing flow: store ready or not, purchase paid or failed.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }
}
