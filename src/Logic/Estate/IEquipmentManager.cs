using System.Collections.Generic;
using Data.Estate;
using Data.Estate.Static;
using Logic.Core;
using Logic.Shop;

namespace Logic.Estate
{
    /// <summary>
    /// The club's equipment and decor as the logic side uses them.
    /// </summary>
    public interface IEquipmentManager
    {
        IGameCore gameCore { get; }
        Dictionary<int, Equipment> equipment { get; }
        IShopPurchaseProtocol purchaseProtocol { get; }
        bool isInEditMode { get; }

        /// <summary>
        /// Health lost per use, one entry per exercise tier.
        /// </summary>
        EquipmentUseHPCosts[] useHPCosts { get; }
        int minHP { get; }
        int maxHP { get; }
        int initialHP { get; }
        int maxSameEquipmentCount { get; }

        void SetEquipmentState(Equipment equipment, EquipmentState state);

        /// <summary>
        /// Owned pieces of that estate type; with id -1, of every type of that subtype.
        /// </summary>
        int GetEquipmentsCount(int estateTypeId, EstateType.Subtype subtype = EstateType.Subtype.Training);
        StaticEquipmentID? FindAvailableLockedStaticEquipment(string roomName, int estateTypeId);
        bool IsCanBuyThis(int estateTypeId);
        int SquareNeedForThis(int estateTypeId);
        Equipment FindEquipment(int estateTypeId, EstateType.Subtype subtype, string roomName, StaticEquipmentID? staticEquipmentId, params EquipmentState[] states);
        void SelectEquipmentRequest(int equipmentId);
    }
}
