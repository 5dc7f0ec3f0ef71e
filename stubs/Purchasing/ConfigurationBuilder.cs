// Stand-in for UnityEngine.Purchasing.ConfigurationBuilder (Unity IAP billing), for building and running off-engine.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The list of products to offer. A product's price is given here (this store has no price list
    /// of its own); it is shown as "$" and two decimals, in US dollars.
    /// </summary>
    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, decimal price)
        {
            string priceString = "$" + price.ToString("0.00", CultureInfo.InvariantCulture);
            products.Add(new Product(new ProductDefinition(id, type), new ProductMetadata(priceString, id, string.Empty, "USD", price)));
            return this;
        }
    }
}
