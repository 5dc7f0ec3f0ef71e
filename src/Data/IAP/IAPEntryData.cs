/*
 * One in-app product row: store id, Unity product type, default price, and an active flag with no
 * column name.
 */
using FileSystem;
using UnityEngine.Purchasing;

namespace Data.IAP
{
    public class IAPEntryData
    {
        [CSVName("market_id")]
        public string marketId;
        [CSVName("product_type")]
        public ProductType productType;
        public bool active;
        [CSVName("default_cost")]
        public decimal defaultCost;
    };
}
