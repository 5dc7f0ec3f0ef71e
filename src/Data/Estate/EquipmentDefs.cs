/*
 * Defines the states a piece of equipment can be in and a struct holding the list of equipment
 * data to persist.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data.Estate
{
    public enum EquipmentState
    {
        Idle,
        ShopMode,
        WorkPending,
        Working,
        Waiting,
        Repairing,
        Assembling,
        AssemblyComplete,
        Broken,
        Locked
    }

    public struct EquipmentPersistentData
    {
        public List<EquipmentData> equipmentData;
    }
}
