using Data;
using Logic.Shop;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Rooms
{
    /// <summary>
    /// Buying a wall or floor paint: a paint not owned yet is paid and becomes owned; an owned
    /// one is put on again for free. The paint goes on the active room (else the club).
    /// </summary>
    public class WallFloorPurchaseProtocol : IShopPurchaseProtocol
    {
        readonly RoomManager roomManager;

        public WallFloorPurchaseProtocol(RoomManager roomManager)
        {
            this.roomManager = roomManager;
        }

        public bool Purchase(ShopItemData item)
        {
            if (item == null || item.category != ShopItemCategory.PAINTS)
                return false;

            var roomName = roomManager.GetPaintTargetRoom();
            if (roomName == null || !roomManager.IsPaint(roomName, item.id))
                return false;

            var gameCore = roomManager.core;
            var shop = gameCore.shop;
            var owned = shop != null && shop.persistentData.purchasedPaints.Contains(item.id);
            if (!owned && !gameCore.playerProfile.SpendMoney(item.price, new MoneyInfo("WallFloor", item.name), false))
                return false;

            if (!owned && shop != null)
                shop.persistentData.purchasedPaints.Add(item.id);

            return roomManager.SetWallFloor(roomName, item.id);
        }
    }
}
