/*
 * Drives the in-game profile UI: HUD counters, experience tweens, reward fx, the not-enough-money
 * prompt, the level-up rewards window, shop shortcuts and the rate-us prompt. The bridge calls
 * Subscribe first, which builds the storage presenter and hands it to the logic's storage. Start
 * then wires the HUD, shop, window and rate-us callbacks and starts that presenter, and OnDestroy
 * tears it down. Bridged logic events arrive through the attributed handlers, each of which reads
 * logic state directly. On level-up the reward window is sized first, then filled group by group
 * using a running slot index shared by the Push helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Presentation.Providers;
using Bridge;
using Logic.Facades.Interfaces.PlayerProfile;
using Logic.Helpers;
using Logic.Player;
using Logic.Rooms;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Data.Room;
using Logic.Facades;
using UnityEngine;
using View.CameraHelpers;
using View.UI;
using View.UI.OverheadUI.Components.SingleActionIcon;
using View.Rooms;
using UnityEngine.UI;
using Core;
using Core.Assets;

namespace Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Player Profile Game")]
    public class PresentationPlayerProfileGame : PresentationPlayerProfileBase
    {
        /// <summary>
        /// Overhead icon holder passed by reference into the storage presenter when the bridge
        /// subscribes.
        /// </summary>
        public View.UI.OverheadUI.Components.SingleActionIcon.Holder storageOverheadIcon;

        private PresentationStorage storagePresenter;

        public override LogicStorage storage
        {
            get { return logic.storage; }
        }

        [BindBridgeSubscribe]
        protected new void Subscribe(ILogicPlayerProfile playerProfile)
        {
            base.Subscribe(playerProfile);

            // Must run before Start, which calls storagePresenter.Start; the presenter is also
            // stored on the logic's storage.
            storagePresenter = new PresentationStorage(logic.storage, this, ref storageOverheadIcon);

            logic.storage.presenter = storagePresenter;
        }

        [BindBridgeUnsubscribe]
        protected new void Unsubscribe(ILogicPlayerProfile playerProfile)
        {
            base.Unsubscribe(playerProfile);
        }

        [BindBridgeEvent("onAddExpEvent")]
        private void OnAddExp(int valueDelta, bool useFx)
        {
            // A zero change starts no tween and no fx.
            if (valueDelta == 0) return;

            // Animates the HUD experience from the old total (current minus delta) to the current
            // total over one second. The level is looked up from the table for each tweened value,
            // so the ratio stays right if the tween crosses a level boundary. Example: a delta of
            // 30 at 130 experience tweens from 100 to 130.
            LeanTween.value(gameObject, v =>
            {
                gui.hud.profileExpTxt = ExperienceLevels.GetExpRatioStr((int)v, ExperienceLevels.GetLevelByTable((int)v));
                var f = ExperienceLevels.GetExpRatio(v, ExperienceLevels.GetLevelByTable((int)v));
                gui.hud.profileExpProgress = f;
            },
                logic.experience - valueDelta,
                logic.experience,
                1);

            if (useFx)
                gui.fx.AddFx(UiFxSprite.Exps, valueDelta);
        }

        [BindBridgeEvent("onAddCoinsEvent")]
        private void OnAddCoinsEvent(int valueDelta, bool useFx)
        {
            // Coins and fit bucks only trigger the floating fx here; the HUD numbers themselves
            // are refreshed by OnPlayerProfileUpdatedEvent.
            if (valueDelta == 0) return;

            if (useFx) gui.fx.AddFx(UiFxSprite.Coins, valueDelta);
        }

        [BindBridgeEvent("onAddFitBucksEvent")]
        private void OnAddFitBucksEvent(int valueDelta, bool useFx)
        {
            if (valueDelta == 0) return;

            if (useFx) gui.fx.AddFx(UiFxSprite.Bucks, valueDelta);
        }

        [BindBridgeEvent("onLevelUpEvent")]
        private void OnLevelUpEvent()
        {
            // Calls the OnLevelUp declared in this class, which fills the level-up window; the
            // base's Start separately relays the logic event to onLevelUp listeners.
            OnLevelUp();
        }

        [BindBridgeEvent("onPostLoadEvent")]
        private void OnPostLoadEvent()
        {
            gui.hud.UpdateHUD();
        }

        [BindBridgeEvent("onPlayerProfileUpdatedEvent")]
        private void OnPlayerProfileUpdatedEvent()
        {
            // Shop and HUD each hold their own copy of the balances, so both are written on every
            // profile update.
            gui.shopUltimate.coins = logic.coins;
            gui.shopUltimate.bucks = logic.fitBucks;

            gui.hud.coins = logic.coins;
            gui.hud.fitBucks = logic.fitBucks;

            gui.hud.profileLevel = logic.level.ToString();
            gui.hud.profileExpTxt = ExperienceLevels.GetExpRatioStr(logic.experience, logic.level);
            gui.hud.profileExpProgress = ExperienceLevels.GetExpRatio(logic.experience, logic.level);
        }

        [BindBridgeEvent("onNotEnoughMoneyEvent")]
        private void OnNotEnoughMoneyEvent(Cost price, bool spendBucksIfNecessary)
        {
            gui.NeedMoneyMsg(price, spendBucksIfNecessary);
        }

        protected new void Start()
        {
            base.Start();

            // These delegates are assigned, not added, so they replace whatever the HUD and shop
            // held before; of the hooks made here, only the window-close subscription is undone in
            // OnDestroy.
            gui.hud.OnAddCoins = OnAddCoins;
            gui.hud.OnAddFitBucks = OnAddFitBucks;

            gui.shopUltimate.OnAddCoins = OnAddCoins;
            gui.shopUltimate.OnAddFitBucks = OnAddFitBucks;

            gui.windows.OnWindowCloseEvent += OnWindowClose;

            gui.rateUs.btnRateUs.onClick.AddListener(OnRateUsClick);

            storagePresenter.Start();
        }

        protected new void OnDestroy()
        {
            base.OnDestroy();

            gui.windows.OnWindowCloseEvent -= OnWindowClose;

            storagePresenter.Destroy();
        }

        public override void WarnStorageIsFull()
        {
            gui.confirmWnd.OnStorageNotEnough();
            // Confirming the full-storage dialog opens the storage upgrade window.
            gui.confirmWnd.OnConfirm = logic.storage.ShowUpgradeWindow;
        }

        #region Events

        private void OnLevelUp()
        {
            gui.levelUp.level = logic.level;
            gui.levelUp.Show();

            var unlockedEquipment = GetUnlockedEquipment();
            var unlockedWallFloor = GetUnlockedWallFloor();

            // Reserves one window slot per item the Push calls below may fill, plus a fixed slot
            // for coins. Example at level 3 with two newly unlocked equipment types, no wall or
            // floor items, no club expansion and two reward resources: 2 + 0 + 1 + 0 + 2 + 1 = 6
            // slots.
            var itemsCount = 
                    unlockedEquipment.Count // equipment
                    + unlockedWallFloor.Count
                    + NotifyAboutCapacity() // storage capacity
                    + NotificationAboutExpand() // expand room
                    + logic.levelUpReward.resources.Count // level up resources
                    + 1; // coins

            // Each Push call writes from idx onward and returns how many slots it used, so the
            // next group starts right after it. With the example above, coins take slot 0,
            // equipment slots 1 and 2, capacity slot 3, and resources slots 4 and 5.
            gui.levelUp.UpdateItemsCount(itemsCount);

            // start with coins
            var idx = 0;

            // Coins
            idx += PushCoins(idx, logic.levelUpReward.value);

            // equipment
            idx += PushEquipsToUnlocksView(idx, unlockedEquipment);

            //Equipment Decor & Wall & Floor
            idx += PushWallFloorToUnlocksView(unlockedWallFloor, idx);

            // storage capacity
            idx += PushCapacityUnlock(idx);

            // expand available
            idx += PushExpandUnlock(idx);

            // resources
            idx += PushResources(idx);
        }

        private void OnAddFitBucks()
        {
            // Invokes the HUD back button first, so the current HUD mode is left before the shop
            // opens on the fit bucks bank tab; OnAddCoins does the same for the coins tab.
            gui.hud.btnBack.onClick.Invoke();
            gui.shopUltimate.Show();
            gui.shopUltimate.ShowBankBucks();
        }

        private void OnAddCoins()
        {
            gui.hud.btnBack.onClick.Invoke();
            gui.shopUltimate.Show();
            gui.shopUltimate.ShowBankCoins();
        }

        private int NotifyAboutCapacity()
        {
            // Any level at or below 3 shows a storage capacity slot; later levels show none.
            if (logic.level <= 3) return 1;
            return 0;
        }

        private int NotificationAboutExpand()
        {
            // True when any expand row for the room named Club unlocks at exactly the current
            // level.
            var result = DataTables.instance.expand.Any(x => x.Key.roomName == "Club" && x.Value.unlockLevel == logic.level);
            return (result ? 1 : 0);
        }

        private List<EstateType> GetUnlockedEquipment()
        {
            var table = DataTables.instance.estateTypes;

            var list = new List<EstateType>();

            foreach (var kvp in table)
            {
                // The exact match keeps only types that become available at this level, not
                // everything already unlocked.
                if (kvp.Value.levelRequirement == logic.level)
                    list.Add(kvp.Value);
            }

            return list;
        }

        private List<WallFloorShopItem> GetUnlockedWallFloor()
        {
            var table = DataTables.instance.wallFloorShopItems;

            var list = new List<WallFloorShopItem>();

            foreach (var kvp in table)
            {
                if (kvp.Value.price.level == logic.level)
                    list.Add(kvp.Value);
            }

            return list;
        }

        private int PushCoins(int offsetIdx, int count)
        {
            if (count > 0)
            {
                var item = gui.levelUp.items[offsetIdx];
                item.coins = count;
            }

            // Uses a slot only for a positive coin amount; zero or negative coins leave the slot
            // untouched and return 0.
            return count <= 0 ? 0 : 1;
        }

        private int PushEquipsToUnlocksView(int offsetIdx, List<EstateType> list)
        {
            for (var i = 0; i < list.Count; i++)
            {
                var type = list[i];
                var item = gui.levelUp.items[i + offsetIdx];
                TableDataRow shopItem = null;
                // Training types look up the equipment shop and Decor types the decor shop by the
                // same id; any other subtype, or a null row, leaves prefabName unset.
                if (type.itemType == Data.Estate.EstateType.Subtype.Training)
                {
                    //Equipment
                    shopItem = DataTables.instance.equipmentShop.GetRowById(type.id);
                }
                else if (type.itemType == Data.Estate.EstateType.Subtype.Decor)
                {
                    //Decor
                    shopItem = DataTables.instance.decorShop.GetRowById(type.id);
                }

                if (shopItem != null)
                    item.prefabName = shopItem.GetString("mesh_prefab", "");
            }

            return list.Count;
        }

        private int PushWallFloorToUnlocksView(List<WallFloorShopItem> list, int offsetIdx)
        {
            for (var i = 0; i < list.Count; i++)
            {
                var type = list[i];
                var item = gui.levelUp.items[i + offsetIdx];
                item.wallFloorIdx = type.id;
            }

            return list.Count;
        }

        private int PushCapacityUnlock(int offsetIdx)
        {
            if (NotifyAboutCapacity() > 0)
            {
                var item = gui.levelUp.items[offsetIdx];
                item.capacityOn = true;
            }

            // Returns the same 0 or 1 that the item count used, so the index matches the reserved
            // slots.
            return NotifyAboutCapacity();
        }

        private int PushExpandUnlock(int offsetIdx)
        {
            if (NotificationAboutExpand() > 0)
            {
                var item = gui.levelUp.items[offsetIdx];
                item.expandOn = true;
                return 1;
            }

            return 0;
        }

        private int PushResources(int offsetIdx)
        {
            var resources = logic.levelUpReward.resources;

            if (resources.Count > 0)
            {
                var count = 0;
                // Slots follow the enumeration order of resources, one per entry.
                foreach (var kvp in resources)
                {
                    var item = gui.levelUp.items[offsetIdx + count];
                    // Each resource slot shows its sprite with the amount in the reward.
                    item.SetResource(Cost.GetSprite(kvp.Key), kvp.Value);
                    count++;
                }
            }

            return logic.levelUpReward.resources.Count;
        }

        private void OnWindowClose(WindowTypes type)
        {
            // Closing the level-up window is the only point where the rate-us prompt is
            // considered.
            if (type == WindowTypes.LevelUp)
            {
                ShowRateUs();
            }
        }

        private void ShowRateUs()
        {
            BalanceData balanceData = DataTables.instance.balanceData;
            // All three must hold: level at or above the balance threshold, no tutorial running,
            // and not rated before.
            if (playerProfileInteractionProvider.level >= balanceData.Constants.showRateUsLevel)
            {
                if (!logic.IsAnyTutorial())
                {
                    if (!logic.alreadyRateUs)
                    {
                        gui.rateUs.Show();
                    }
                }
            }
        }

        private void OnRateUsClick()
        {
            // Opens this app's store page, with its bundle identifier URL-escaped, then marks the
            // profile as rated so ShowRateUs stops offering the prompt.
            Application.OpenURL(string.Format("http://play.google.com/store/apps/details?id={0}",
                WWW.EscapeURL(Application.bundleIdentifier)));
            gui.windows.ShowDefault();
            logic.alreadyRateUs = true;
        }

        #endregion
    }
}
