// Stand-in for UnityEngine.Purchasing.PurchaseFailureReason (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why a purchase did not go through.
    /// </summary>
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        ExistingPurchasePending,
        PaymentDeclined
    }
}
