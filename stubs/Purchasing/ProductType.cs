// Stand-in for UnityEngine.Purchasing.ProductType (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// How a product may be bought: again and again, once, or as a subscription.
    /// </summary>
    public enum ProductType
    {
        Consumable
    }
}
