using FileSystem;

namespace Data
{
    /// <summary>
    /// Sport equipment sold in the shop; id is its Sport estate type, requiredUpgradeLevel the
    /// sport club stage it needs. The price comes from price, price_type ("Coins" or bucks) and
    /// level.
    /// </summary>
    public class SportEquipData
    {
        public int id;
        public string name;
        public string meshPrefab;
        public int requiredUpgradeLevel;
        public string sportEquipRoomLocId;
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
