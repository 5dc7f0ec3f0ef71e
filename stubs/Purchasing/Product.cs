// Stand-in for UnityEngine.Purchasing.Product (Unity IAP billing), for building and running off-engine.

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A product as the store offers it; after a paid purchase it carries the transaction and receipt.
    /// </summary>
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }
}
