/*
 * Player storage of counted resources, plus the capacity tier progression for upgrading it. Add
 * and Remove change counts only for resources that have a balance entry and are not disabled. Most
 * getters recompute on every access from DataTables.instance: occupied space, tier capacities,
 * upgrade cost and the fill ratio. capacityIdx indexes the storageCapacity table, and the getters
 * clamp or reset it when it is out of range.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Core.Assets;
using Data;
using Data.PlayerProfile;
using View.UI;
using View;

namespace Data.PlayerProfile {
    public class StorageItemInfo : IComparable<StorageItemInfo> {
        public ResourceType id;
        public string name;
        public UnityEngine.Sprite sprite;
        public int count;

        /// <summary>
        /// Sorts larger counts first: counts 5 and 3 give -2, so the item with 5 comes before the
        /// item with 3.
        /// </summary>
        public int CompareTo(StorageItemInfo other) {
            return other.count - count;
        }
    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class StorageData {

        /// <summary>
        /// Keys appear only after a first positive Add. Absent keys read as 0 through
        /// GetResourcesCount.
        /// </summary>
        [JsonProperty] public Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>(Enum.GetNames(typeof(ResourceType)).Length);
        /// <summary>
        /// Current tier, an index into DataTables.instance.storageCapacity.
        /// </summary>
        [JsonProperty] public int capacityIdx = 0;
        /// <summary>
        /// Set by every positive Add and never cleared in this class.
        /// </summary>
        [JsonProperty] public bool haveNewItem = false;

        public StorageData() {
        }

        /// <summary>
        /// Builds a new sorted list on each access.
        /// </summary>
        public List<StorageItemInfo> items {
            get {
                return GetItems();
            }
        }

        public int countTotal {
            get {
                return GetCountTotal();
            }
        }

        public int capacity {
            get {
                return GetCapacity();
            }
        }

        public int capacityOld {
            get {
                return GetCapacityOld();
            }
        }

        public int capacityNext {
            get {
                return GetCapacityNext();
            }
        }

        /// <summary>
        /// For example, "12/50" when 12 units are stored and the next tier holds 50. When there is
        /// no next tier, the second number is 0.
        /// </summary>
        public string capacityNextRatioStr {
            get {
                return countTotal.ToString() + "/" + capacityNext.ToString();
            }
        }

        public string capacityRatioStr {
            get {
                return countTotal.ToString() + "/" + capacity.ToString();
            }
        }

        public float capacityRatio {
            get {
                return GetCapacityRatio();
            }
        }

        /// <summary>
        /// Null when the current tier is the last one.
        /// </summary>
        public Cost capacityUpgradeCost {
            get {
                return GetCapacityUpgradeCost();
            }
        }

        public bool canUpgrade {
            get {
                return GetCanUpgrade();
            }
        }

        /// <summary>
        /// Rejects resources with no balance entry or a disabled one. Only positive amounts are
        /// added, and capacity is not consulted.
        /// </summary>
        public void Add(ResourceType id, int value)
        {
            BalanceData.StorageBalance.ResourceBalance balance;
            if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out balance) || balance.disabled) {
                UnityEngine.Debug.LogError("trying to add wrong resource to storage " + id.ToString());
                return;
            }

            if (value > 0) {
                if (resources.ContainsKey(id))
                    resources[id] = resources[id] + value;
                else
                    resources.Add(id, value);

                haveNewItem = true;
            } else if (value == 0) {
                UnityEngine.Debug.LogWarning("StorageData : adding zero value");
            } else if (value < 0) {
                UnityEngine.Debug.LogError("StorageData : can't add negative value");
            }
        }
        /// <summary>
        /// Removal is clamped at zero: holding 3 and removing 5 leaves 0. The key stays in the
        /// dictionary, and a key never added is left untouched.
        /// </summary>
        public void Remove(ResourceType id, int value) {
            BalanceData.StorageBalance.ResourceBalance balance;
            if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out balance) || balance.disabled) {
                UnityEngine.Debug.LogError("trying to remove wrong resource to storage " + id.ToString());
                return;
            }

            if (value > 0) {
                if (resources.ContainsKey(id))
                    resources[id] = value > resources[id] ? 0 : resources[id] - value;
            } else if (value == 0) {
                UnityEngine.Debug.LogWarning("StorageData : removing zero value");
            } else if (value < 0) {
                UnityEngine.Debug.LogError("StorageData : can't remove negative value");
            }
        }

        /// <summary>
        /// On a miss, TryGetValue sets result to 0.
        /// </summary>
        public int GetResourcesCount(ResourceType type) {
            int result = 0;
            resources.TryGetValue(type, out result);
            return result;
        }

        /// <summary>
        /// Skips resources that have no balance entry or are disabled or hidden. The icon and name
        /// are looked up by the enum's integer value as an index into storageIcons.items. The
        /// result is ordered by count, highest first.
        /// </summary>
        private List<StorageItemInfo> GetItems() {
            List<StorageItemInfo> result = new List<StorageItemInfo>(resources.Count);
            ResourceType[] keys = resources.Keys.ToArray();
            for (int i = 0; i < keys.Length; ++i) {
                BalanceData.StorageBalance.ResourceBalance balance;
                if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(keys[i], out balance) || balance.disabled || balance.hidden)
                    continue;

                StorageItemInfo item = new StorageItemInfo();
                ResourceType id = keys[i];
                item.id = id;
                item.count = resources[id];
                item.sprite = SingletonResource<GUICollections>.instance.storageIcons.items[(int)id].sprite;
                item.name = SingletonResource<GUICollections>.instance.storageIcons.items[(int)id].name;
                result.Add(item);
            }

            return result.OrderByDescending((x) => x.count).ToList();
        }
        /// <summary>
        /// Occupied space weights each unit by its capacityCost: 4 units of cost 2 plus 3 units of
        /// cost 1 give 11. Disabled and hidden resources still count, and resources with no balance
        /// entry add nothing.
        /// </summary>
        private int GetCountTotal() {
            int result = 0;
            foreach (var item in resources) {
                BalanceData.StorageBalance.ResourceBalance balance;
                if (DataTables.instance.balanceData.Storage.Resources.TryGetValue(item.Key, out balance)) {
                    result += item.Value * balance.capacityCost;
                }
            }
            return result;
        }

        /// <summary>
        /// A negative index is logged and reset to 0, which changes the saved state. An index past
        /// the table's end reads the last tier's capacity.
        /// </summary>
        private int GetCapacity() {
            StorageCapacity[] storageCapacity = DataTables.instance.storageCapacity;

            if (capacityIdx < 0) {
                UnityEngine.Debug.LogError("storage capacityIdx < 0");
                capacityIdx = 0;
            }

            if (capacityIdx >= storageCapacity.Length)
                return storageCapacity[storageCapacity.Length - 1].capacity;
            else
                return storageCapacity[capacityIdx].capacity;
        }
        /// <summary>
        /// Capacity of the previous tier, or 0 at the first tier.
        /// </summary>
        private int GetCapacityOld() {
            StorageCapacity[] storageCapacity = DataTables.instance.storageCapacity;
            if (capacityIdx == 0)
                return 0;
            else
                return storageCapacity[capacityIdx - 1].capacity;
        }
        /// <summary>
        /// Capacity of the tier after the current one, or 0 when the current tier is the last.
        /// </summary>
        private int GetCapacityNext() {
            StorageCapacity[] storageCapacity = DataTables.instance.storageCapacity;
            if (capacityIdx + 1 < storageCapacity.Length) {
                return storageCapacity[capacityIdx + 1].capacity;
            } else
                return 0;
        }
        /// <summary>
        /// Builds the cost from the next tier's row. It resets a negative index the same way
        /// GetCapacity does.
        /// </summary>
        private Cost GetCapacityUpgradeCost() {
            StorageCapacity[] storageCapacity = DataTables.instance.storageCapacity;

            if (capacityIdx < 0) {
                UnityEngine.Debug.LogError("storage capacityIdx < 0");
                capacityIdx = 0;
            }

            int nextIdx = capacityIdx + 1;
            if (nextIdx >= storageCapacity.Length) return null;

            return CreateCost(storageCapacity[nextIdx]);
        }
        /// <summary>
        /// True while a next tier row exists. This does not check whether the player can pay the
        /// cost.
        /// </summary>
        private bool GetCanUpgrade() {
            if (capacityIdx + 1 >= DataTables.instance.storageCapacity.Length) return false;
            return true;
        }
        /// <summary>
        /// Maps the row's resource_1 to resource_4 columns to Storage_01 to Storage_04 and leaves
        /// out amounts of zero or less.
        /// </summary>
        private Cost CreateCost(StorageCapacity item) {
            Cost cost = new Cost();
            cost.type = Cost.CostType.ResourcesOnly;
            if (item.resource_1 > 0) cost.resources.Add(ResourceType.Storage_01, item.resource_1);
            if (item.resource_2 > 0) cost.resources.Add(ResourceType.Storage_02, item.resource_2);
            if (item.resource_3 > 0) cost.resources.Add(ResourceType.Storage_03, item.resource_3);
            if (item.resource_4 > 0) cost.resources.Add(ResourceType.Storage_04, item.resource_4);
            return cost;
        }
        /// <summary>
        /// Result is kept in [0, 1]. Zero capacity reads as full. 30 of 40 gives 0.75, while 50 of
        /// 40 logs a warning and returns 1.
        /// </summary>
        private float GetCapacityRatio() {
            if (capacity == 0) {
                UnityEngine.Debug.LogError("Storage capacity can't be zero");
                return 1;
            } else {
                float result = (float)countTotal / (float)capacity;
                if (result < 0) {
                    UnityEngine.Debug.LogError("Storage capacity ratio can't be negative");
                    return 0;
                } else if (result > 1) {
                    UnityEngine.Debug.LogWarning("Storage capacity ratio > 1");
                    return 1;
                } else
                    return result;
            }
        }

        /// <summary>
        /// Iterates over a copy made with ToList, so removing entries does not break the
        /// enumeration. Only entries whose balance entry is disabled are removed, and entries with
        /// no balance entry are kept.
        /// </summary>
        public void CheckDataIntegrity() {
            foreach(var item in resources.ToList()) {
                BalanceData.StorageBalance.ResourceBalance balance;
                if (DataTables.instance.balanceData.Storage.Resources.TryGetValue(item.Key, out balance) && balance.disabled) {
                    UnityEngine.Debug.LogWarningFormat("CheckDataIntegrity: Removing disabled resource '{0}' from resources list.", item.Key);
                    resources.Remove(item.Key);
                }
            }
        }
    }
}
