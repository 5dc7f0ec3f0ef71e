using Data.PlayerProfile;
using FileSystem;

namespace Data
{
    /// <summary>
    /// A sport resource sold in the shop, restocked unlockTimeSeconds after a purchase; bucks is
    /// its price when bought for a missing training. The shop price comes from price, price_type
    /// ("Coins" or bucks) and level.
    /// </summary>
    public class SportResourceData
    {
        public ResourceType id;
        public string name;
        public int bucks;
        public int unlockTimeSeconds;
        [CSVName("")]
        public Cost cost = new Cost(Cost.CostType.CoinsOnly, 0);

        [CSVName("price")]
        private void SetPrice(int value)
        {
            cost.value = value;
        }

        [CSVName("price_type")]
        private void SetPriceType(string value)
        {
            cost.type = value == "Coins" ? Cost.CostType.CoinsOnly : Cost.CostType.BucksOnly;
        }

        [CSVName("level")]
        private void SetLevel(int value)
        {
            cost.level = value;
        }
    }
}
