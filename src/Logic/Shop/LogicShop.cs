using System;
using System.Collections.Generic;
using Core.IAP;
using Core.Timer;
using Data;
using Logic.Facades;
using Logic.Serialization;
using UnityEngine;
using UnityEngine.Purchasing;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Shop
{
    /// <summary>
    /// The shop's lasting state (new-item badges, the promo offer, owned paints, sport resource
    /// restock timers, the in-app purchase history) and the in-app purchase protocol: bank items
    /// are bought through the IAPManager, and a purchase it delivers grants the bank row's coins
    /// or bucks.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Shop/Logic Shop")]
    [DisallowMultipleComponent]
    public class LogicShop : BaseLogicFacade, IShopManager, IShopPurchaseProtocol, IPersistent
    {
        public struct NewItemType
        {
            public int id;
            public ShopItemCategory category;
        }

        /// <summary>
        /// The promo offer in progress: its row in the promoPurchases table (-1 once it is over),
        /// its time left once shown, and whether it was shown.
        /// </summary>
        public class PromoInfo
        {
            public int promoPurchaseId = -1;
            public TimerFloat promoTimeLeft;
            public bool wasShow;
        }

        public class PersistentData
        {
            public List<NewItemType> newItems = new List<NewItemType>();
            public PromoInfo promoInfo;
            public List<int> purchasedPaints = new List<int>();
            public Dictionary<int, TimerFloat> timersSportRes = new Dictionary<int, TimerFloat>();
            /// <summary>
            /// Product IDs of the granted in-app purchases, oldest first.
            /// </summary>
            public List<string> purchaseHistory = new List<string>();
        }

        PersistentData persistentData_ = new PersistentData();

        public PersistentData persistentData { get { return persistentData_; } }

        /// <summary>
        /// Raised with the item once an in-app purchase has been granted.
        /// </summary>
        public event Action<ShopItemData> onIAPProcessPurchase;

        IAPManager iapManager
        {
            get { return global::Core.PersistentCore.instance != null ? global::Core.PersistentCore.instance.iapManager : null; }
        }

        void Start()
        {
            if (iapManager != null)
                iapManager.onProcessPurchase += OnProcessPurchase;
        }

        void OnDestroy()
        {
            if (iapManager != null)
                iapManager.onProcessPurchase -= OnProcessPurchase;
        }

        #region IShopPurchaseProtocol

        /// <summary>
        /// Starts buying a bank item in the store; true when the store took the request.
        /// </summary>
        public bool Purchase(ShopItemData item)
        {
            if (item == null || item.category != ShopItemCategory.BANK || item.bankItemData == null || iapManager == null)
                return false;

            return iapManager.BuyProduct(item.bankItemData.Value.iapProductId);
        }

        #endregion

        /// <summary>
        /// The bank item a product ID sells: a bank row whose iap_id it is, or the bank row a
        /// promo offer sells under that (new) product ID. Null for an unknown product.
        /// </summary>
        public ShopItemData FindShopItemByIAPProductId(string iapProductId)
        {
            if (string.IsNullOrEmpty(iapProductId))
                return null;

            var rowIndex = FindBankRow(iapProductId);
            if (rowIndex < 0)
            {
                foreach (var promo in DataTables.instance.promoPurchases)
                {
                    if (promo.newPriceId == iapProductId)
                    {
                        rowIndex = FindBankRow(promo.oldPriceId);
                        break;
                    }
                }
            }

            if (rowIndex < 0)
                return null;

            var row = DataTables.instance.bankShop.rows[rowIndex];
            var coins = row.GetInt("coins", 0);
            var bucks = row.GetInt("bucks", 0);

            ProductInfo productInfo = default(ProductInfo);
            if (iapManager != null)
                iapManager.GetProductInfo(iapProductId, out productInfo);

            var item = new ShopItemData();
            item.category = ShopItemCategory.BANK;
            item.id = rowIndex;
            item.name = Loc.Get(row.GetString("name", ""));
            item.price = coins > 0 ? new Cost(Cost.CostType.CoinsOnly, coins, 0) : new Cost(Cost.CostType.BucksOnly, bucks, 0);
            item.bankItemData = new BankItemData { productInfo = productInfo, iapProductId = iapProductId };
            return item;
        }

        /// <summary>
        /// Offers the promo of the level just reached (its StartLvl), unless it is the one already
        /// offered.
        /// </summary>
        public void DetectNewPromo()
        {
            var promos = DataTables.instance.promoPurchases;
            for (var i = 0; i < promos.Length; i++)
            {
                if (promos[i].startLevel == playerProfile.level)
                {
                    if (persistentData_.promoInfo != null && persistentData_.promoInfo.promoPurchaseId == i)
                        return;

                    persistentData_.promoInfo = new PromoInfo
                    {
                        promoPurchaseId = i,
                        promoTimeLeft = new TimerFloat((float)promos[i].duration.TotalSeconds),
                        wasShow = false
                    };
                    gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    return;
                }
            }
        }

        int FindBankRow(string iapProductId)
        {
            var rows = DataTables.instance.bankShop.rows;
            for (var i = 0; i < rows.Length; i++)
            {
                if (rows[i].GetString("iap_id", "") == iapProductId)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Grants a purchase the store delivered; false leaves it with the IAPManager (a product
        /// this shop does not sell).
        /// </summary>
        bool OnProcessPurchase(Product product, string storeId)
        {
            var productId = product.definition.id;
            var item = FindShopItemByIAPProductId(productId);
            if (item == null)
            {
                Debug.LogErrorFormat("LogicShop: purchase of unknown product '{0}'.", productId);
                return false;
            }

            playerProfile.AddReward(item.price, new MoneyInfo("IAP", productId), true, false);
            persistentData_.purchaseHistory.Add(productId);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            if (gameCore.advertisements != null)
                gameCore.advertisements.SetupInAppsCount(persistentData_.purchaseHistory.Count);

            if (onIAPProcessPurchase != null)
                onIAPProcessPurchase(item);
            return true;
        }

        #region IPersistent

        public string propertyName { get { return "LogicShop"; } }

        public Type propertyType { get { return typeof(PersistentData); } }

        void IPersistent.InitDefaultData()
        {
            persistentData_ = new PersistentData();
        }

        bool IPersistent.Deserialize(object obj)
        {
            if (obj == null)
                return true;
            var data = obj as PersistentData;
            if (data == null)
                return false;

            persistentData_ = data;
            if (persistentData_.newItems == null) persistentData_.newItems = new List<NewItemType>();
            if (persistentData_.purchasedPaints == null) persistentData_.purchasedPaints = new List<int>();
            if (persistentData_.timersSportRes == null) persistentData_.timersSportRes = new Dictionary<int, TimerFloat>();
            if (persistentData_.purchaseHistory == null) persistentData_.purchaseHistory = new List<string>();
            return true;
        }

        object IPersistent.Serialize()
        {
            return persistentData_;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
        }

        /// <summary>
        /// Restock and promo timers run on while the game is closed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            if (timePassedSinceSave <= TimeSpan.Zero)
                return;

            var seconds = (float)timePassedSinceSave.TotalSeconds;
            foreach (var timer in persistentData_.timersSportRes.Values)
            {
                if (timer != null)
                    timer.FastForward(seconds);
            }
            if (persistentData_.promoInfo != null && persistentData_.promoInfo.promoTimeLeft != null)
                persistentData_.promoInfo.promoTimeLeft.FastForward(seconds);
        }

        void IPersistent.OnLoadSkipped()
        {
        }

        #endregion
    }
}
