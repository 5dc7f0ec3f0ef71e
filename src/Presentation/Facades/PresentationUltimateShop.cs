using System;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core.IAP;
using Core.Timer;
using Data;
using Data.PlayerProfile;
using Logic.Facades;
using Logic.Shop;
using Presentation.Base;
using Presentation.Providers;
using UnityEngine;
using View;
using View.UI;
using View.UI.Base;

namespace Presentation.Facades
{
    /// <summary>
    /// Presenter of the shop window: the items tab shows one category of the catalogues
    /// (equipment, decor, paints, sport equipment, sport resources) with prices, locks, stock and
    /// new-item badges; the bank tabs show the coin and buck packs with their store prices, a
    /// rewarded video and the promo offer of the level reached, with its time left. A tap buys
    /// through the purchase protocols (in-app purchases for the bank). It is also the shop
    /// provider the daily quests use for rewarded video.
    /// </summary>
    [BindBridgeInterface(typeof(LogicUltimateShop))]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Ultimate Shop")]
    [DisallowMultipleComponent]
    public class PresentationUltimateShop : BasePresentationFacade<LogicUltimateShop>, IShopInteractionProvider
    {
        static readonly UltimateShopItemType[] categories =
        {
            UltimateShopItemType.Equip,
            UltimateShopItemType.Decor,
            UltimateShopItemType.Interior,
            UltimateShopItemType.SportEquip,
            UltimateShopItemType.SportResources
        };

        [Tooltip("Seconds between refreshes of the restock timers while they show.")]
        public float timersRefreshPeriod = 1f;

        UltimateShopItemType currentCategory = UltimateShopItemType.Equip;
        readonly List<UltimateShopItemData> shownItems = new List<UltimateShopItemData>();
        float timeToTimersRefresh;

        ShopUltimateView view
        {
            get { return gui.shopUltimate; }
        }

        [BindBridgeSubscribe]
        void Subscribe(LogicUltimateShop logicUltimateShop)
        {
            logic = logicUltimateShop;
        }

        [BindBridgeUnsubscribe]
        void Unsubscribe(LogicUltimateShop logicUltimateShop)
        {
            logic = null;
        }

        void Start()
        {
            view.onTabSelected += OnTabSelected;
            view.OnShowHandler.AddListener(OnShow);

            foreach (var category in categories)
            {
                var shownCategory = category;
                view.genericView.SetButtonCallback(CategoryButtonName(category), () => ShowCategory(shownCategory));
            }
            view.genericView.SetButtonCallback("btnRewardedVideo", OnRewardedVideoClick);
            view.genericView.SetButtonCallback("promo", OnPromoClick);

            gui.hud.btnShop.onClick.AddListener(view.Show);

            gui.hud.SetShopNewItems(logic.GetNew().Count);
        }

        void OnDestroy()
        {
            if (gui == null || view == null)
                return;

            view.onTabSelected -= OnTabSelected;
            view.OnShowHandler.RemoveListener(OnShow);
            if (gui.hud != null)
                gui.hud.btnShop.onClick.RemoveListener(view.Show);
        }

        /// <summary>
        /// Restock timers count down on screen while sport resources show, the promo's time while
        /// a bank tab shows it.
        /// </summary>
        void Update()
        {
            if (logic == null || !view.isVisible)
                return;

            bool sportResources = view.currentTab == ShopUltimateView.Tab.Items && currentCategory == UltimateShopItemType.SportResources;
            bool promo = view.currentTab != ShopUltimateView.Tab.Items && logic.isPromoPurchaseEnable;
            if (!sportResources && !promo)
                return;

            timeToTimersRefresh -= Time.deltaTime;
            if (timeToTimersRefresh <= 0f)
            {
                timeToTimersRefresh = timersRefreshPeriod;
                if (sportResources)
                    FillItems();
                else
                    UpdatePromo();
            }
        }

        #region Called by the logic and other presenters

        /// <summary>
        /// New items came (a level-up): the HUD badge counts them, an open shop shows them.
        /// </summary>
        public void UpdateNewItems()
        {
            gui.hud.SetShopNewItems(logic.GetNew().Count);
            if (view.isVisible)
                Refresh();
        }

        /// <summary>
        /// An in-app purchase went through: the new balance shows.
        /// </summary>
        public void OnPurchaseIAP()
        {
            UpdateCurrencies();
            if (view.isVisible)
                Refresh();
        }

        public void ShowEquip()
        {
            ShowCategory(UltimateShopItemType.Equip);
        }

        public void ShowDecor()
        {
            ShowCategory(UltimateShopItemType.Decor);
        }

        public void ShowSportEquip()
        {
            ShowCategory(UltimateShopItemType.SportEquip);
        }

        public void ShowSportResources()
        {
            ShowCategory(UltimateShopItemType.SportResources);
        }

        /// <summary>
        /// Picks out the offer of that resource among the sport resources.
        /// </summary>
        public void ScrollToSportResource(ResourceType resource)
        {
            if (currentCategory != UltimateShopItemType.SportResources || view.currentTab != ShopUltimateView.Tab.Items)
                ShowSportResources();

            int idx = shownItems.FindIndex(item => item.id == (int)resource);
            if (idx >= 0 && idx < view.list.items.Count)
                view.list.SetSelectedItem(view.list[idx], false);
        }

        #endregion

        #region IShopInteractionProvider

        public bool ShowRewardedAd(Action<bool, Cost> onFinished)
        {
            return logic.ShowRewardedAd(onFinished);
        }

        public bool IsRewardedVideoAvailable()
        {
            return logic.IsRewardedVideoAvailable();
        }

        public void ConfirmAdReward(Cost reward)
        {
            logic.ConfirmRewardedAd(reward);
        }

        #endregion

        #region Filling

        void OnShow()
        {
            UpdateCurrencies();
            Refresh();
        }

        void Refresh()
        {
            OnTabSelected(view.currentTab);
        }

        void ShowCategory(UltimateShopItemType category)
        {
            currentCategory = category;
            // The view reports the items tab back, which fills the list.
            view.ShowItems();
        }

        void OnTabSelected(ShopUltimateView.Tab tab)
        {
            if (logic == null)
                return;

            // The categories belong to the items tab: those the player may open show their
            // buttons there, decor from its first level, the sport ones once the sport club is open.
            bool itemsTab = tab == ShopUltimateView.Tab.Items;
            view.genericView.SetActive(CategoryButtonName(UltimateShopItemType.Equip), itemsTab);
            view.genericView.SetActive(CategoryButtonName(UltimateShopItemType.Decor), itemsTab && !logic.lockDecor);
            view.genericView.SetActive(CategoryButtonName(UltimateShopItemType.Interior), itemsTab);
            view.genericView.SetActive(CategoryButtonName(UltimateShopItemType.SportEquip), itemsTab && !logic.lockSportFeatures);
            view.genericView.SetActive(CategoryButtonName(UltimateShopItemType.SportResources), itemsTab && !logic.lockSportFeatures);
            view.genericView.SetActive("categoryTitle", itemsTab);

            switch (tab)
            {
                case ShopUltimateView.Tab.Items:
                    FillItems();
                    break;
                case ShopUltimateView.Tab.BankCoins:
                    FillBank(logic.itemsBankCoins);
                    break;
                case ShopUltimateView.Tab.BankBucks:
                    FillBank(logic.itemsBankBucks);
                    break;
            }

            view.genericView.SetActive("btnRewardedVideo", tab != ShopUltimateView.Tab.Items && IsRewardedVideoAvailable());
            UpdatePromo();
        }

        /// <summary>
        /// The promo offer shows on the bank tabs, its time running from when it is first seen:
        /// header, text, discount, its store price against the pack's usual one, and the time
        /// left. It is gone once the time is up or it is bought.
        /// </summary>
        void UpdatePromo()
        {
            TimerFloat timer = null;
            if (view.currentTab != ShopUltimateView.Tab.Items && logic.isPromoPurchaseEnable)
            {
                logic.InitPromoPurchase();
                timer = logic.GetTimeForPromoPurchase();
            }

            // Reading a finished timer also ends the offer.
            bool show = timer != null && logic.isPromoPurchaseEnable;
            view.genericView.SetActive("promo", show);
            if (!show)
                return;

            PromoPurchases promo = DataTables.instance.promoPurchases[logic.currentPromoId];
            ShopItemData item = logic.FindShopItemByIAPProductId(promo.newPriceId);
            ProductInfo product = item.bankItemData.Value.productInfo;
            var promoView = view.genericView.GetComponent<UIGenericView>("promo");
            promoView.SetText("header", Loc.Get(promo.header));
            promoView.SetText("description", Loc.Get(promo.description));
            promoView.SetText("discount", "-" + promo.discount + "%");
            promoView.SetText("price", product.availableToPurchase ? product.metaData.localizedPriceString : "not available");
            promoView.SetText("oldPrice", logic.GetIapStringPrice(item.id));
            promoView.SetText("timeLeft", PrintHelper.GetTimeString(TimeSpan.FromSeconds(timer.secondsToFinish)));
        }

        void UpdateCurrencies()
        {
            view.coins = playerProfileInteractionProvider.coins;
            view.bucks = playerProfileInteractionProvider.fitBucks;
        }

        List<UltimateShopItemData> GetCategoryItems(UltimateShopItemType category)
        {
            switch (category)
            {
                case UltimateShopItemType.Equip: return logic.itemsEquip;
                case UltimateShopItemType.Decor: return logic.itemsDecor;
                case UltimateShopItemType.Interior: return logic.itemsInterior;
                case UltimateShopItemType.SportEquip: return logic.itemsSportEquip;
                case UltimateShopItemType.SportResources: return logic.itemsSportResources;
                default: return new List<UltimateShopItemData>();
            }
        }

        static string CategoryButtonName(UltimateShopItemType category)
        {
            return "category" + category;
        }

        /// <summary>
        /// Seeing a category's new items clears them.
        /// </summary>
        void FillItems()
        {
            view.genericView.SetText("categoryTitle", Loc.Get("shopCategory" + currentCategory));

            var newIds = new HashSet<int>(logic.GetNew().Where(n => n.type == currentCategory).Select(n => n.id));

            List<UltimateShopItemData> items = GetCategoryItems(currentCategory);
            shownItems.Clear();
            shownItems.AddRange(items);

            view.list.UpdateItemsCount(items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                FillItem(view.list[i], items[i], i, newIds.Contains(items[i].id));
            }

            if (newIds.Count > 0)
            {
                logic.MarkNewItemsAsSeen(currentCategory);
                gui.hud.SetShopNewItems(logic.GetNew().Count);
            }
        }

        void FillItem(ShopUltimateViewItem item, UltimateShopItemData data, int idx, bool isNew)
        {
            item.idx = idx;
            item.title = data.name;
            item.icon = data.icon;
            item.price = data.cost;
            item.priceText = string.Empty;
            item.owned = logic.IsItemOwned(data);
            item.info = GetItemInfo(data);

            // idx is the item's place in its catalogue, which for sport equipment is its row.
            var lockType = logic.GetLock(data, idx);
            item.lockType = lockType;
            item.lockText = lockType != ShopUltimateViewItem.LockType.None ? GetLockText(data, lockType) : string.Empty;

            item.genericView.SetActive("newIcon", isNew);
            item.genericView.SetActive("badge", false);

            SetClickHandler(item);
        }

        void FillBank(List<UltimateShopItemData> items)
        {
            shownItems.Clear();
            shownItems.AddRange(items);

            view.list.UpdateItemsCount(items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                var item = view.list[i];
                var data = items[i];

                item.idx = i;
                item.title = data.name;
                item.icon = data.icon;
                // The pack's amount, paid for at the store's price.
                item.price = data.cost;
                item.priceText = logic.GetIapStringPrice(data.id);
                item.owned = false;
                item.info = string.Empty;
                item.lockType = ShopUltimateViewItem.LockType.None;
                item.lockText = string.Empty;

                bool hasBadge = data.badgeType != BankBadgeType.None;
                item.genericView.SetActive("newIcon", false);
                item.genericView.SetActive("badge", hasBadge || data.percent > 0);
                item.genericView.SetText("badge", (hasBadge ? Loc.Get("bankBadge" + data.badgeType) : string.Empty) + (data.percent > 0 ? " +" + data.percent + "%" : string.Empty));

                SetClickHandler(item);
            }
        }

        /// <summary>
        /// Others (the list's selection, a tutorial step) listen to the same items, so the handler
        /// is added once and never replaces theirs.
        /// </summary>
        void SetClickHandler(ShopUltimateViewItem item)
        {
            item.OnClickCallback -= OnItemClick;
            item.OnClickCallback += OnItemClick;
        }

        string GetItemInfo(UltimateShopItemData data)
        {
            bool outOfStock;
            switch (data.type)
            {
                case UltimateShopItemType.Equip:
                    return logic.GetItemsInStock(data, out outOfStock);
                case UltimateShopItemType.SportEquip:
                    logic.GetItemsInStock(data, out outOfStock);
                    return outOfStock ? Loc.Get("shopOutOfStock") : logic.GetItemsInStorage(data);
                case UltimateShopItemType.SportResources:
                    return logic.GetItemsInStorage(data);
                case UltimateShopItemType.Decor:
                    return "+" + logic.GetStyle(data);
                default:
                    return string.Empty;
            }
        }

        string GetLockText(UltimateShopItemData data, ShopUltimateViewItem.LockType lockType)
        {
            switch (lockType)
            {
                case ShopUltimateViewItem.LockType.Level:
                    return Loc.Get("shopLockLevel", data.cost.level);
                case ShopUltimateViewItem.LockType.Time:
                {
                    // Reading a finished timer also clears it, so the next refresh unlocks.
                    TimerFloat timer = logic.GetTimeForItem(data);
                    return timer != null ? PrintHelper.GetTimeString(TimeSpan.FromSeconds(timer.secondsToFinish)) : string.Empty;
                }
                case ShopUltimateViewItem.LockType.GymSize:
                    return Loc.Get("shopLockGymSize", logic.GetNeedSizeForEquip(data));
                default:
                    return Loc.Get("shopLockRoom", logic.GetRoomNameForLock(lockType));
            }
        }

        #endregion

        #region Buying

        void OnItemClick(UIBaseViewListItem item)
        {
            if (logic == null || item.idx < 0 || item.idx >= shownItems.Count)
                return;

            var data = shownItems[item.idx];
            if (view.currentTab == ShopUltimateView.Tab.Items)
                Buy(data, item.idx);
            else
                logic.buyIAP.Purchase(logic.GetOldShopItemData(data));
        }

        /// <summary>
        /// Locked or sold-out items are not bought (the item says why). Equipment and decor are
        /// bought into the club and the shop closes to show them; paints go on the room; a sport
        /// resource goes to the storage and restocks after its time.
        /// </summary>
        void Buy(UltimateShopItemData data, int idx)
        {
            if (logic.GetLock(data, idx) != ShopUltimateViewItem.LockType.None)
                return;

            switch (data.type)
            {
                case UltimateShopItemType.Equip:
                case UltimateShopItemType.Decor:
                case UltimateShopItemType.SportEquip:
                {
                    bool outOfStock;
                    logic.GetItemsInStock(data, out outOfStock);
                    if (outOfStock)
                        return;

                    if (logic.buyEquipmentDecor.Purchase(logic.GetOldShopItemData(data)))
                        view.Hide();
                    break;
                }

                case UltimateShopItemType.Interior:
                    if (logic.buyInterior.Purchase(logic.GetOldShopItemData(data)))
                    {
                        UpdateCurrencies();
                        Refresh();
                    }
                    break;

                case UltimateShopItemType.SportResources:
                    if (logic.TryBuy(data))
                    {
                        logic.AddTimerForItem(data);
                        UpdateCurrencies();
                        Refresh();
                    }
                    break;
            }
        }

        void OnPromoClick()
        {
            if (logic != null && logic.isPromoPurchaseEnable)
                logic.buyIAP.Purchase(logic.FindShopItemByIAPProductId(DataTables.instance.promoPurchases[logic.currentPromoId].newPriceId));
        }

        void OnRewardedVideoClick()
        {
            ShowRewardedAd((finished, reward) =>
            {
                if (finished)
                {
                    ConfirmAdReward(reward);
                    UpdateCurrencies();
                }
                if (view.isVisible)
                    Refresh();
            });
        }

        #endregion
    }
}
