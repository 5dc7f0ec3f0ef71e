/*
 * Describes one equipment upgrade step read from a CSV row: the player level that unlocks it, and
 * a price in one currency plus an optional resource. The nested Key pairs an estate type id with
 * an upgrade level and compares by value, so it can identify a row.
 */
using FileSystem;

namespace Data.Estate.Upgrades
{
    public class EquipmentUpgradeInfo
    {
        [CSVName("Unlock Level")]
        public int unlockLevel;
        [CSVName("Cost Type")]
        public Cost.CostType costType;
        [CSVName("Cost")]
        public int costAmount;
        [CSVName("Resource Type")]
        public PlayerProfile.ResourceType resourceType;
        [CSVName("Resource Cost")]
        public int resourceCost;

        /// <summary>
        /// Builds a new Cost on every read. The resource part is added only when the resource type
        /// is not None and its amount is positive, so a row with a resource cost of 0 costs
        /// currency alone.
        /// </summary>
        public Cost cost
        {
            get
            {
                Cost cost = new Cost(costType, costAmount);
                if (resourceType != PlayerProfile.ResourceType.None && resourceCost > 0)                
                    cost.AddResource(resourceType, resourceCost);
                return cost;
            }
        }

        public struct Key
        {
            [CSVName("Estate Type Id")]
            public int estateTypeId;
            [CSVName("Upgrade Level")]
            public int upgradeLevel;

            public Key(int estateTypeId, int upgradeLevel)
            {
                this.estateTypeId = estateTypeId;
                this.upgradeLevel = upgradeLevel;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Key)) return false;

                Key s = (Key) obj;
                return s == this;
            }

            public override string ToString()
            {
                return string.Format("{0}:{1}", estateTypeId, upgradeLevel);
            }

            /// <summary>
            /// With XOR hashing, different keys can share a hash: (1,2) and (2,1) both give 3, but
            /// == still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                return estateTypeId.GetHashCode() ^ upgradeLevel.GetHashCode();
            }

            public static bool operator ==(Key p1, Key p2)
            {
                return (p1.estateTypeId == p2.estateTypeId) && (p1.upgradeLevel == p2.upgradeLevel);
            }

            public static bool operator !=(Key p1, Key p2)
            {
                return (p1.estateTypeId != p2.estateTypeId) || (p1.upgradeLevel != p2.upgradeLevel);
            }
        }
    }
}
