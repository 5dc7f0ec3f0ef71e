using Data;
using UnityEngine;

namespace Logic.Shop
{
    /// <summary>
    /// An item of the shop screen's catalogues, built by LogicUltimateShop from the shop tables.
    /// </summary>
    public class UltimateShopItemData
    {
        public int id;
        public string name;
        public Cost cost;
        public string meshPrefab;
        public UltimateShopItemType type;
        public Sprite icon;
        public BankBadgeType badgeType;
        public int percent;
    }
}
