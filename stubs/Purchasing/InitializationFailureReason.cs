// Stand-in for UnityEngine.Purchasing.InitializationFailureReason (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why the store could not be set up.
    /// </summary>
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }
}
