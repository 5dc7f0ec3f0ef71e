using Data;
using Data.Estate;

namespace Logic.Shop
{
    /// <summary>
    /// An item as the purchase protocols take it: its category, id, shown name and price, the
    /// estate type of equipment and decor, and the product of a bank item.
    /// </summary>
    public class ShopItemData
    {
        public ShopItemCategory category = ShopItemCategory.UNKNOWN;
        public int id;
        public string name;
        public Cost price;
        public EstateType estateTypeData;
        public BankItemData? bankItemData;
    }
}
