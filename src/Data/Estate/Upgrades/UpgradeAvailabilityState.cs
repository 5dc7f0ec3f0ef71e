/*
 * Lists the availability states an upgrade check can report, from FeatureUnavailable to
 * EquipmentFull.
 */
using UnityEngine;

namespace Data.Estate.Upgrades
{
    public enum UpgradeAvailabilityState
    {
        FeatureUnavailable,
        FeatureAvailable,
        EquipmentLocked,
        EquipmentAvailable,
        EquipmentFull,
    }

}
