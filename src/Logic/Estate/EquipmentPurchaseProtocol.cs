/*
 * Carries out a shop purchase of equipment, decor or sport equipment by running a fixed chain of
 * checks and spending money only after all of them pass. The level check comes first, then the
 * rules for each category: equipment and decor need a free club cell, equipment must also pass the
 * count and club-size limits, and sport equipment needs a locked fixed place of its type. Any
 * failed check returns false with nothing paid.
 */
using Data;
using Data.Room;
using Logic.Shop;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Estate
{
    /// <summary>
    /// Buying equipment and decor: the item must be unlocked by level (and equipment allowed by
    /// count and club size); it is paid and put on a free cell of the club, where it assembles.
    /// Sport equipment unlocks a free fixed place of its type in the sport club instead.
    /// </summary>
    public class EquipmentPurchaseProtocol : IShopPurchaseProtocol
    {
        readonly EquipmentManager equipmentManager;

        public EquipmentPurchaseProtocol(EquipmentManager equipmentManager)
        {
            this.equipmentManager = equipmentManager;
        }

        public bool Purchase(ShopItemData item)
        {
            if (item == null || item.estateTypeData == null)
                return false;

            // EquipmentManager implements gameCore explicitly, so it can only be reached through
            // the interface cast.
            var gameCore = ((IEquipmentManager)equipmentManager).gameCore;
            var playerProfile = gameCore.playerProfile;
            // A null price skips the level check.
            if (item.price != null && item.price.level > playerProfile.level)
                return false;

            var info = new MoneyInfo(item.category.ToString(), item.estateTypeData.locNameId);
            switch (item.category)
            {
                case ShopItemCategory.EQUIPMENTS:
                case ShopItemCategory.DECORS:
                    {
                        // Decor skips this check, so only equipment is limited. For example, with
                        // maxSameEquipment at 4 and four unlocked pieces of that type owned, a
                        // fifth is refused.
                        if (item.category == ShopItemCategory.EQUIPMENTS && !equipmentManager.IsCanBuyThis(item.estateTypeData.id))
                            return false;

                        var roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.Club);
                        var placement = equipmentManager.FindFreePlacement(roomName);
                        if (placement == null)
                            return false;

                        // Paying only after the placement search means a full club refuses the
                        // purchase without charging.
                        if (!playerProfile.SpendMoney(item.price, info, false))
                            return false;

                        equipmentManager.CreateEquipment(item.estateTypeData, roomName, placement.Value);
                        return true;
                    }
                case ShopItemCategory.SPORT_EQUIPMENTS:
                    {
                        var roomName = gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub);
                        var staticId = equipmentManager.FindAvailableLockedStaticEquipment(roomName, item.estateTypeData.id);
                        if (staticId == null)
                            return false;

                        // Only a piece that is still in the Locked state at that place qualifies.
                        var equipment = equipmentManager.FindEquipment(item.estateTypeData.id, item.estateTypeData.itemType, roomName, staticId, Data.Estate.EquipmentState.Locked);
                        if (equipment == null || !playerProfile.SpendMoney(item.price, info, false))
                            return false;

                        return equipment.UnlockRequest();
                    }
            }

            return false;
        }
    }
}
