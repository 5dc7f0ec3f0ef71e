using System.Collections.Generic;
using Data;
using Data.Estate.Upgrades;
using Data.Room;
using Logic.Estate;

namespace Logic.Facades.Interfaces.EquipmentManager
{
    /// <summary>
    /// What the equipment presenter reads and asks for. The equipment itself reaches the
    /// presenter through the static equipment events (birth, death, selection, assembly, repair,
    /// exercise, edit mode, upgrade, static binding).
    /// </summary>
    public interface ILogicEquipmentManager
    {
        Dictionary<int, Equipment> equipment { get; }
        int selectedEquipmentId { get; }
        bool isInEditMode { get; }

        Equipment GetEquipment(int equipmentId);

        void SelectEquipmentRequest(int equipmentId);
        void DeselectEquipmentIfSelectedRequest(int equipmentId);

        /// <summary>
        /// Turns edit mode on or off; entering it drops the selection.
        /// </summary>
        void SetEditModeRequest(bool editMode);
        /// <summary>
        /// Moves a piece in edit mode; false when it cannot be edited.
        /// </summary>
        bool MoveEquipmentRequest(int equipmentId, EquipmentPlacement placement);

        /// <summary>
        /// Sends the character to do the exercise on the equipment.
        /// </summary>
        bool UseEquipmentRequest(int characterId, int equipmentId, Exercise exercise);

        void SkipAssemblyRequest(int equipmentId);
        void ConfirmAssemblyCompleteRequest(int equipmentId);
        bool RepairEquipmentRequest(int equipmentId);
        bool SkipRepairEquipmentRequest(int equipmentId);
        int GetSkipRepairCost(int equipmentId);

        UpgradeAvailabilityState GetUpgradeAvailability(int equipmentId, out int nextUpgradeUnlockLevel);
        Cost GetUpgradeCost(int equipmentId);
        bool UpgradeEquipmentRequest(int equipmentId);
    }
}
