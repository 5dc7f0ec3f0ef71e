using System;
using Data.PlayerProfile;
using FileSystem;

namespace Data
{
    /// <summary>
    /// One possible reward of a daily-bonus box, drawn with weight dropRate. The reward columns
    /// are rewardType (a Cost.CostType name), amount (coins or bucks), resource and
    /// resourceCount.
    /// </summary>
    public class DailyBonusReward
    {
        public int boxId;
        public int dropRate;
        [CSVName("")]
        public Cost reward = new Cost();

        private ResourceType resource = ResourceType.None;
        private int resourceCount;

        [CSVName("rewardType")]
        private void SetRewardType(string value)
        {
            reward.type = (Cost.CostType)Enum.Parse(typeof(Cost.CostType), value, true);
        }

        [CSVName("amount")]
        private void SetAmount(int value)
        {
            reward.value = value;
        }

        [CSVName("resource")]
        private void SetResource(string value)
        {
            resource = (ResourceType)Enum.Parse(typeof(ResourceType), value, true);
            UpdateResources();
        }

        [CSVName("resourceCount")]
        private void SetResourceCount(int value)
        {
            resourceCount = value;
            UpdateResources();
        }

        /// <summary>
        /// The resource columns may come in either order; the reward holds them once both are read.
        /// </summary>
        private void UpdateResources()
        {
            reward.resources.Clear();
            if (resource != ResourceType.None)
                reward.AddResource(resource, resourceCount);
        }
    }
}
