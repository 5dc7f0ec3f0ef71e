namespace Logic.Core
{
    /// <summary>
    /// A sport resource's entry in the sport shop's save block (SportShopData.shopResources).
    /// </summary>
    public class SportShopResourceLogic
    {
    }
}
