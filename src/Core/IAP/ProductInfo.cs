using UnityEngine.Purchasing;

namespace Core.IAP
{
    /// <summary>
    /// What the store says about one product: whether it can be bought now, and its price and
    /// texts as shown to the player.
    /// </summary>
    public struct ProductInfo
    {
        public bool availableToPurchase;
        public ProductMetadata metaData;

        public ProductInfo(Product product)
        {
            availableToPurchase = product.availableToPurchase;
            metaData = product.metadata;
        }
    }
}
