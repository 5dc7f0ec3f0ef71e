using System.Collections.Generic;
using Core.Network.Core;
using Data.IAP;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Core.IAP
{
    /// <summary>
    /// Sells the game's in-app products through Unity IAP. The store is set up with every entry
    /// of the IAP table. A paid purchase is checked by the game server (when it can be reached),
    /// then handed to the onProcessPurchase handlers from Update until one of them accepts it;
    /// only then is it confirmed to the store, so a purchase made while no handler listens (during
    /// loading) is delivered later instead of being lost.
    /// </summary>
    public class IAPManager : IStoreListener
    {
        /// <summary>
        /// A paid purchase for the game to grant. A handler returns true once it has granted it.
        /// </summary>
        public event ProcessPurchaseEvent onProcessPurchase;

        /// <summary>
        /// A purchase that did not go through, or whose receipt the server refused.
        /// </summary>
        public event PurchaseFailedEvent onPurchaseFailed;

        /// <summary>
        /// True once the store has answered with its products.
        /// </summary>
        public bool isInitialized
        {
            get { return storeController != null; }
        }

        readonly Dictionary<string, IAPEntryData> entries;
        IStoreController storeController;
        readonly List<Product> purchasesToDeliver = new List<Product>();

        public IAPManager(Dictionary<string, IAPEntryData> entries)
        {
            this.entries = entries ?? new Dictionary<string, IAPEntryData>();

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var entry in this.entries)
            {
                builder.AddProduct(entry.Key, entry.Value.productType, entry.Value.defaultCost);
            }
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Hands verified purchases to the handlers; called once a frame.
        /// </summary>
        public void Update()
        {
            if (purchasesToDeliver.Count == 0 || onProcessPurchase == null)
                return;

            foreach (var product in purchasesToDeliver.ToArray())
            {
                var granted = false;
                foreach (ProcessPurchaseEvent handler in onProcessPurchase.GetInvocationList())
                {
                    if (handler(product, GetStoreId(product)))
                        granted = true;
                }

                if (granted)
                {
                    Debug.LogFormat("IAP: purchase of '{0}' granted.", product.definition.id);
                    purchasesToDeliver.Remove(product);
                    storeController.ConfirmPendingPurchase(product);
                }
            }
        }

        /// <summary>
        /// Product info by product ID (the IAP table key); false while the store is not ready or
        /// when it does not know the product.
        /// </summary>
        public bool GetProductInfo(string productId, out ProductInfo productInfo)
        {
            productInfo = default(ProductInfo);
            if (storeController == null || string.IsNullOrEmpty(productId))
                return false;

            var product = storeController.products.WithID(productId);
            if (product == null)
                return false;

            productInfo = new ProductInfo(product);
            return true;
        }

        /// <summary>
        /// Starts buying a product; false when the store is not ready or cannot sell it. The
        /// outcome arrives through onProcessPurchase or onPurchaseFailed.
        /// </summary>
        public bool BuyProduct(string productId)
        {
            if (storeController == null)
                return false;

            var product = storeController.products.WithID(productId);
            if (product == null || !product.availableToPurchase)
                return false;

            Debug.LogFormat("IAP: buying '{0}'.", productId);
            storeController.InitiatePurchase(product);
            return true;
        }

        #region IStoreListener

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            foreach (var entry in entries)
            {
                var product = controller.products.WithID(entry.Key);
                entry.Value.active = product != null && product.availableToPurchase;
            }
            Debug.LogFormat("IAP: store ready, {0} products.", controller.products.all.Length);
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogErrorFormat("IAP: store initialization failed: {0}", error);
        }

        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
        {
            var product = e.purchasedProduct;
            var networkController = PersistentCore.instance != null ? PersistentCore.instance.networkController : null;

            if (networkController != null && product.hasReceipt)
            {
                networkController.VerifyPurchase(product.receipt, status => OnPurchaseVerified(product, status));
            }
            else
            {
                OnPurchaseVerified(product, PurchaseVerificationStatus.NotInitialized);
            }

            // Confirmed in Update once the game has granted it.
            return PurchaseProcessingResult.Pending;
        }

        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogFormat("IAP: purchase of '{0}' failed: {1}", product != null ? product.definition.id : "?", failureReason);
            if (onPurchaseFailed != null)
                onPurchaseFailed(product, failureReason);
        }

        #endregion

        /// <summary>
        /// Only a receipt the server refuses stops the purchase; when the server cannot be asked
        /// (offline, unknown client) the purchase is granted.
        /// </summary>
        void OnPurchaseVerified(Product product, PurchaseVerificationStatus status)
        {
            if (status == PurchaseVerificationStatus.Invalid)
            {
                Debug.LogWarningFormat("IAP: the server refused the receipt of '{0}'.", product.definition.id);
                storeController.ConfirmPendingPurchase(product);
                if (onPurchaseFailed != null)
                    onPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            if (!purchasesToDeliver.Contains(product))
                purchasesToDeliver.Add(product);
        }

        /// <summary>
        /// The product's ID on the market (market_id of its IAP table row).
        /// </summary>
        string GetStoreId(Product product)
        {
            IAPEntryData entry;
            if (entries.TryGetValue(product.definition.id, out entry) && !string.IsNullOrEmpty(entry.marketId))
                return entry.marketId;
            return product.definition.storeSpecificId;
        }
    }
}
