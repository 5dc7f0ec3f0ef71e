/*
 * Setup of one predefined piece of equipment: its estate type id, placement, whether it starts
 * Locked, and whether it is editable.
 */
using Data.Room;
using FileSystem;
namespace Data.Estate.Static
{
    public struct StaticEquipmentInfo
    {
        public EquipmentPlacement placement;
        public int estateType;
        public bool initiallyLocked;
        public bool isEditable;

        public StaticEquipmentInfo(int estateType, EquipmentPlacement placement, bool initiallyLocked, bool isEditable)
        {
            this.estateType = estateType;
            this.placement = placement;
            this.initiallyLocked = initiallyLocked;
            this.isEditable = isEditable;
        }
    }
}
