using System.Collections.Generic;
using Core.Assets;
using Data.PlayerProfile;
using UnityEngine;
using View;
using View.UI;

namespace Data
{
    /// <summary>
    /// A price or a reward: coins or bucks in value, resources by type and count, and the player
    /// level at which it becomes available.
    /// </summary>
    public class Cost
    {
        /// <summary>
        /// Coins per buck when coins are paid for with bucks.
        /// </summary>
        private const int coinsPerFitBuck = 100;

        /// <summary>
        /// Dollar and Crystal are the older names the estate-type price binding writes (coins and
        /// bucks); nothing spends them.
        /// </summary>
        public enum CostType
        {
            None,
            CoinsOnly,
            BucksOnly,
            ResourcesOnly,
            ResourcesAndCoins,
            Dollar,
            Crystal,
        }

        public CostType type = CostType.None;
        /// <summary>
        /// Coins or bucks, as type says; the coins part of ResourcesAndCoins.
        /// </summary>
        public int value;
        /// <summary>
        /// The player level that unlocks what this cost buys.
        /// </summary>
        public int level;
        public Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>();
        /// <summary>
        /// The one resource a single-resource cost (a repair) is counted in; value holds the count.
        /// </summary>
        public ResourceType resourceType = ResourceType.None;

        public Cost()
        {
        }

        public Cost(CostType type, int value)
        {
            this.type = type;
            this.value = value;
        }

        public Cost(CostType type, int value, int level)
        {
            this.type = type;
            this.value = value;
            this.level = level;
        }

        /// <summary>
        /// Shop tables name the currency: "Coins" is coins, anything else bucks.
        /// </summary>
        public Cost(string priceType, int value, int level)
        {
            type = priceType == "Coins" ? CostType.CoinsOnly : CostType.BucksOnly;
            this.value = value;
            this.level = level;
        }

        /// <summary>
        /// Both costs together: resources added up; the money adds up when both are in the same
        /// currency, and coins with resources give ResourcesAndCoins. Bucks do not mix with coins:
        /// then the first cost's money is kept.
        /// </summary>
        public Cost(Cost a, Cost b)
        {
            foreach (KeyValuePair<ResourceType, int> resource in a.resources)
                AddResource(resource.Key, resource.Value);
            foreach (KeyValuePair<ResourceType, int> resource in b.resources)
                AddResource(resource.Key, resource.Value);
            level = Mathf.Max(a.level, b.level);
            resourceType = a.resourceType != ResourceType.None ? a.resourceType : b.resourceType;

            if (a.type == b.type)
            {
                type = a.type;
                value = a.value + b.value;
            }
            else if (IsCoinsOrResources(a.type) && IsCoinsOrResources(b.type))
            {
                bool withCoins = HasCoins(a.type) || HasCoins(b.type);
                value = (HasCoins(a.type) ? a.value : 0) + (HasCoins(b.type) ? b.value : 0);
                if (resources.Count > 0)
                    type = withCoins ? CostType.ResourcesAndCoins : CostType.ResourcesOnly;
                else
                    type = withCoins ? CostType.CoinsOnly : CostType.None;
            }
            else if (a.type == CostType.None)
            {
                type = b.type;
                value = b.value;
            }
            else
            {
                type = a.type;
                value = a.value;
            }
        }

        /// <summary>
        /// Adds to the count of that resource; counts of zero or less are left out.
        /// </summary>
        public void AddResource(ResourceType resource, int count)
        {
            if (count <= 0)
                return;
            int current;
            resources.TryGetValue(resource, out current);
            resources[resource] = current + count;
        }

        /// <summary>
        /// Bucks for that many coins, rounded up: 1 to 100 coins cost 1 buck, 101 cost 2.
        /// </summary>
        public static int CoinsToFitBucks(int coins)
        {
            if (coins <= 0)
                return 0;
            return (coins + coinsPerFitBuck - 1) / coinsPerFitBuck;
        }

        /// <summary>
        /// Bucks for one unit of the resource, from the resource shop table.
        /// </summary>
        public static int ResourcePriceInFitbucks(ResourceType resource)
        {
            ResourceShopInfo info;
            if (DataTables.instance.resourceShop != null && DataTables.instance.resourceShop.TryGetValue(resource, out info))
                return info.bucks;
            Debug.LogErrorFormat("No bucks price for resource {0} in the resource shop table.", resource);
            return 0;
        }

        public static Sprite GetSprite(ResourceType resource)
        {
            return SingletonResource<GUICollections>.instance.storageIcons.items[(int)resource].sprite;
        }

        public static Sprite GetSpriteCoins()
        {
            return Resources.Load<Sprite>("UI/Icons/Coins");
        }

        public static Sprite GetSpriteBucks()
        {
            return Resources.Load<Sprite>("UI/Icons/FitBucks");
        }

        public static Sprite GetSpriteExp()
        {
            return Resources.Load<Sprite>("UI/Icons/Experience");
        }

        private static bool HasCoins(CostType costType)
        {
            return costType == CostType.CoinsOnly || costType == CostType.ResourcesAndCoins;
        }

        private static bool IsCoinsOrResources(CostType costType)
        {
            return costType == CostType.None || costType == CostType.CoinsOnly || costType == CostType.ResourcesOnly || costType == CostType.ResourcesAndCoins;
        }
    }
}
