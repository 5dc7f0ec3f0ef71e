// Stand-in for UnityEngine.Purchasing.ProductCollection (Unity IAP billing), for building and running off-engine.
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The products the store knows, looked up by id.
    /// </summary>
    public class ProductCollection
    {
        internal ProductCollection(Product[] products)
        {
            all = products;
        }

        public Product[] all { get; private set; }

        /// <summary>
        /// The product with this id, or null.
        /// </summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }
}
