// Stand-in for the store behind Unity IAP (Unity IAP billing), for building and running off-engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store the game buys from. Each purchase request is printed and answered on the next
    /// frame: unpaid (OnPurchaseFailed, PaymentDeclined), unless StandardPurchasingModule.payNextPurchase
    /// was set, in which case it is paid and handed to ProcessPurchase with a receipt.
    /// </summary>
    internal class StandInStore : IStoreController
    {
        internal class Extensions : IExtensionProvider
        {
        }

        private readonly IStoreListener listener;
        private readonly HashSet<Product> pendingPurchases = new HashSet<Product>();

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            string id = product.definition.id;
            Debug.Log("Unity IAP: purchase of '" + id + "' (" + product.metadata.localizedPriceString + ") requested.");
            if (products.WithID(id) != product)
            {
                UnityPurchasing.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            if (pendingPurchases.Contains(product))
            {
                UnityPurchasing.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (!StandardPurchasingModule.payNextPurchase)
            {
                UnityPurchasing.Later(() =>
                {
                    Debug.Log("Unity IAP: purchase of '" + id + "' not paid (payment declined).");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                });
                return;
            }

            StandardPurchasingModule.payNextPurchase = false;
            UnityPurchasing.Later(() =>
            {
                string transactionId = Guid.NewGuid().ToString("N");
                product.transactionID = transactionId;
                // The receipt's Payload holds only the product id here, where Unity IAP puts the
                // store's own receipt data.
                product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + id + "\"}";
                Debug.Log("Unity IAP: purchase of '" + id + "' paid, transaction " + transactionId + ".");
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    pendingPurchases.Add(product);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (pendingPurchases.Remove(product))
                Debug.Log("Unity IAP: purchase of '" + product.definition.id + "' confirmed.");
        }
    }
}
