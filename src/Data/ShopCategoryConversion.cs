/*
 * Two static mappers that translate between ShopItemCategory and UltimateShopItemType. Each maps
 * the same five pairs: equipment, decor, paints to interior, sport equipment and bank. Any other
 * value maps to None in one direction and UNKNOWN in the other, so a round trip keeps only those
 * five.
 */
namespace Data
{
    public static class OldShopToNew
    {
        /// <summary>
        /// For example, PAINTS maps to Interior, and any category outside the five maps to None.
        /// </summary>
        public static UltimateShopItemType Category(ShopItemCategory category)
        {
            if (category == ShopItemCategory.EQUIPMENTS)
                return UltimateShopItemType.Equip;
            else if (category == ShopItemCategory.DECORS)
                return UltimateShopItemType.Decor;
            else if (category == ShopItemCategory.PAINTS)
                return UltimateShopItemType.Interior;
            else if (category == ShopItemCategory.SPORT_EQUIPMENTS)
                return UltimateShopItemType.SportEquip;
            else if (category == ShopItemCategory.BANK)
                return UltimateShopItemType.Bank;
            else
                return UltimateShopItemType.None;
        }
    }

    public static class NewShopToOld
    {
        /// <summary>
        /// This is the inverse mapping; for example, Interior maps to PAINTS, and None or any other
        /// value maps to UNKNOWN.
        /// </summary>
        public static ShopItemCategory Category(UltimateShopItemType category)
        {
            if (category == UltimateShopItemType.Equip)
                return ShopItemCategory.EQUIPMENTS;
            else if (category == UltimateShopItemType.Decor)
                return ShopItemCategory.DECORS;
            else if (category == UltimateShopItemType.Interior)
                return ShopItemCategory.PAINTS;
            else if (category == UltimateShopItemType.SportEquip)
                return ShopItemCategory.SPORT_EQUIPMENTS;
            else if (category == UltimateShopItemType.Bank)
                return ShopItemCategory.BANK;
            else
                return ShopItemCategory.UNKNOWN;
        }
    }
}
