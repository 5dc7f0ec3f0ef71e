using FileSystem;

namespace Data
{
    /// <summary>
    /// A wall or floor paint of the interior shop; the price comes from price, price_type
    /// ("Coins" or bucks) and level.
    /// </summary>
    public class WallFloorShopItem
    {
        public int id;
        public string name;
        [CSVName("")]
        public Cost price = new Cost(Cost.CostType.CoinsOnly, 0);

        [CSVName("price")]
        private void SetPrice(int value)
        {
            price.value = value;
        }

        [CSVName("price_type")]
        private void SetPriceType(string value)
        {
            price.type = value == "Coins" ? Cost.CostType.CoinsOnly : Cost.CostType.BucksOnly;
        }

        [CSVName("level")]
        private void SetLevel(int value)
        {
            price.level = value;
        }
    }
}
