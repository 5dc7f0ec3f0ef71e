namespace Logic.Shop
{
    /// <summary>
    /// One way of buying what the shop offers: equipment and decor, wall and floor paints, or
    /// in-app purchases.
    /// </summary>
    public interface IShopPurchaseProtocol
    {
        /// <summary>
        /// Buys the item; false when it cannot be bought now (not enough money, no room, not
        /// this protocol's kind of item). An in-app purchase returns true once it has started:
        /// its outcome comes later through LogicShop.onIAPProcessPurchase.
        /// </summary>
        bool Purchase(ShopItemData item);
    }
}
