/*
 * Exposes one equipment piece as get-only properties: its id and kinds (estate type and static
 * equipment id), where it sits (room name, placement and occupant character id), its timed and
 * worn state (state, assembly end time, health and upgrade level), and a set of boolean flags
 * about what can be done with it.
 */
using System;
using Data.Estate.Static;
using Data.Room;

namespace Data.Estate.Info
{
    /// <summary>
    /// What the views may read of a piece of equipment, without changing it.
    /// </summary>
    public interface IEquipmentInfo
    {
        int id { get; }
        EstateType estateType { get; }
        EquipmentPlacement placement { get; }
        EquipmentState state { get; }
        string roomName { get; }
        string staticEquipmentName { get; }
        int occupantCharacterId { get; }
        DateTime assemblyEndTime { get; }
        int health { get; }
        int upgradeLevel { get; }
        bool isOccupied { get; }
        bool isUsable { get; }
        bool isSelectable { get; }
        bool isEditable { get; }
        bool canSellOrStore { get; }
        bool isStatic { get; }
        bool isBroken { get; }
        bool isRepairing { get; }
        bool isInavailable { get; }
        bool isInDelivery { get; }
        bool affectsStyle { get; }
        bool isLocked { get; }
        StaticEquipmentID staticEquipmentId { get; }
    }
}
