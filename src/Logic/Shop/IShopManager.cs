namespace Logic.Shop
{
    /// <summary>
    /// Marks the component GameCore keeps as its shop manager (LogicShop).
    /// </summary>
    public interface IShopManager
    {
    }
}
