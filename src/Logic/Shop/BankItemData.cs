namespace Logic.Shop
{
    /// <summary>
    /// The in-app product behind a bank item: its store info and product ID.
    /// </summary>
    public struct BankItemData
    {
        public global::Core.IAP.ProductInfo productInfo;
        public string iapProductId;
    }
}
