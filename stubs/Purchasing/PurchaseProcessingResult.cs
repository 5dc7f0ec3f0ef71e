// Stand-in for UnityEngine.Purchasing.PurchaseProcessingResult (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The game's answer to a paid purchase: done, or pending until ConfirmPendingPurchase.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Pending
    }
}
