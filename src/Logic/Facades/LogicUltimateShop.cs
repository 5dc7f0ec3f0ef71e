/*
 * Builds the shop's item catalogues from data tables and answers the presenter's questions about
 * them: locks, stock and storage counts, sport resource timers, paint ownership, IAP prices,
 * rewarded ads and promo offers. Awake fills the seven item lists. Start then computes the decor
 * start level and subscribes to level-up and IAP purchase events, and OnDestroy unsubscribes from
 * both. Persistent state (new-item markers, resource timers, purchased paints, promo info) lives
 * in gameCore.shop.persistentData and is reached through the data property; changes to it are
 * followed by ScheduleSave. OnLevelUp and OnIAPPurchase call into presenter, so Subscribe must
 * have set it before either event fires.
 */
namespace Logic.Facades
{
    using Bridge;
    using global::Core;
    using global::Core.Advertisement;
    using global::Core.Analytics;
    using global::Core.Assets;
    using global::Core.EventSystem;
    using global::Core.IAP;
    using global::Core.Timer;
    using Data;
    using Data.Estate;
    using Facades.Interfaces;
    using Logic.Shop;
    using Logic.Player;
    using Presentation.Facades;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using View;
    using View.UI;

    /// <summary>
    /// Links this facade to PresentationUltimateShop through the bridge; the presenter instance is
    /// handed over through the method marked BindBridgeSubscribe.
    /// </summary>
    [BindBridgeInterface(typeof(PresentationUltimateShop))]
    public class LogicUltimateShop : BaseLogicFacade
    {
        /// <summary>
        /// Set only by Subscribe and used only by the level-up and IAP purchase handlers.
        /// </summary>
        private PresentationUltimateShop presenter;

        /// <summary>
        /// One list per shop tab, each filled once in Awake in table row order; that order matters
        /// because GetLock indexes sportEquipment by the caller's position.
        /// </summary>
        public List<UltimateShopItemData> itemsEquip = new List<UltimateShopItemData>();
        public List<UltimateShopItemData> itemsInterior = new List<UltimateShopItemData>();
        public List<UltimateShopItemData> itemsDecor = new List<UltimateShopItemData>();
        public List<UltimateShopItemData> itemsSportEquip = new List<UltimateShopItemData>();
        public List<UltimateShopItemData> itemsSportResources = new List<UltimateShopItemData>();
        public List<UltimateShopItemData> itemsBankCoins = new List<UltimateShopItemData>();
        public List<UltimateShopItemData> itemsBankBucks = new List<UltimateShopItemData>();

        /// <summary>
        /// Overwritten on every rewarded-ad callback: reset to BucksOnly, then switched to
        /// CoinsOnly only when the reported currency name contains "Coins".
        /// </summary>
        public Cost.CostType advertisementRewardType = Cost.CostType.BucksOnly;
        public int advertisementRewardCount = 1;

        /// <summary>
        /// These protocol properties read gameCore on each access rather than caching the protocol
        /// objects.
        /// </summary>
        public IShopPurchaseProtocol buyEquipmentDecor
        {
            get
            {
                return gameCore.equipmentDecorShopPurchaseProtocol;
            }
        }

        public IShopPurchaseProtocol buyInterior
        {
            get
            {
                return gameCore.wallFloorShopPurchaseProtocol;
            }
        }
        public IShopPurchaseProtocol buyIAP
        {
            get
            {
                return gameCore.iapShopPurchaseProtocol;
            }
        }
        /// <summary>
        /// True while the sport club room's expand stage is zero or below, meaning the club has not
        /// been expanded yet.
        /// </summary>
        public bool lockSportFeatures
        {
            get
            {
                return LockSportFeatures();
            }
        }
        /// <summary>
        /// Until Start sets decorStartLevel it is 0, so any player level of 0 or more reads as
        /// unlocked.
        /// </summary>
        public bool lockDecor
        {
            get
            {
                return decorStartLevel > playerProfile.level;
            }
        }
        public int decorStartLevel { get; private set; }
        /// <summary>
        /// A promoPurchaseId of -1 marks no running promo; OnIAPPurchase and
        /// GetTimeForPromoPurchase set it to -1 to end an offer.
        /// </summary>
        public bool isPromoPurchaseEnable
        {
            get
            {
                return data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0;
            }
        }

        /// <summary>
        /// Falls back to 0 when promoInfo is null; InitPromoPurchase only reads it after checking
        /// that promoPurchaseId is 0 or more.
        /// </summary>
        public int currentPromoId
        {
            get
            {
                return data.promoInfo != null ? data.promoInfo.promoPurchaseId : 0;
            }
        }

        public bool promoPurchaseWasShow
        {
            get
            {
                return data.promoInfo != null && data.promoInfo.wasShow;
            }
        }

        /// <summary>
        /// Resolved through gameCore.shop on every access, so this facade and the shop logic always
        /// read and write the same persistent object.
        /// </summary>
        private LogicShop.PersistentData data
        {
            get
            {
                return gameCore.shop.persistentData;
            }
        }

        /// <summary>
        /// Passed as the force flag to AddResource when a sport resource is bought, so it follows
        /// whether any tutorial is running.
        /// </summary>
        public bool forceBuySportResource
        {
            get
            {
                return isAnyTutorialRunning;
            }
        }

        public bool isClubInEditMode
        {
            get
            {
                return gameCore.equipmentManager.isInEditMode;
            }
        }

        /// <summary>
        /// Called by the bridge to hand over the presenter that the event handlers later notify.
        /// </summary>
        [BindBridgeSubscribe]
        private void Subscribe(PresentationUltimateShop presenter)
        {
            this.presenter = presenter;
        }


        /// <summary>
        /// Takes the lowest levelRequirement among decor estate types and maps every other subtype
        /// to int.MaxValue so it cannot win. For example, decor types at levels 5 and 8 give 5.
        /// With no decor type the result is int.MaxValue and lockDecor stays true; Enumerable.Min
        /// throws if estateTypes is empty.
        /// </summary>
        private void Start()
        {
            decorStartLevel = Enumerable.Min(DataTables.instance.estateTypes, d => d.Value.itemType != Data.Estate.EstateType.Subtype.Decor
                            ? int.MaxValue : d.Value.levelRequirement);

            // Paired with the removals in OnDestroy, so the static event does not keep calling a
            // destroyed component.
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;

            gameCore.shop.onIAPProcessPurchase += OnIAPPurchase;
        }

        private void OnDestroy()
        {
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;

            gameCore.shop.onIAPProcessPurchase -= OnIAPPurchase;
        }

        /// <summary>
        /// Builds every list before Start runs, so the level-up handler and the presenter always
        /// see filled lists.
        /// </summary>
        private void Awake()
        {
            InitItems(itemsEquip, DataTables.instance.equipmentShop, UltimateShopItemType.Equip);
            InitItems(itemsDecor, DataTables.instance.decorShop, UltimateShopItemType.Decor);
            InitInteriorItems();
            InitSportEquip();
            InitSportResources();
            InitBankCoins();
            InitBankBucks();
        }

        /// <summary>
        /// Turns each row of a generic table into an item. A missing "level" column reads as -1 and
        /// falls back to the estate type's levelRequirement for the row id; for example, row id 12
        /// without a level takes estateTypes[12].levelRequirement. That dictionary lookup throws if
        /// the id is absent. A missing price reads as -1.
        /// </summary>
        void InitItems(List<UltimateShopItemData> items, TableData table, UltimateShopItemType type)
        {
            for (int i = 0; i < table.rows.Length; i++)
            {
                UltimateShopItemData item = new UltimateShopItemData();
                TableDataRow row = table.rows[i];

                int itemLevel = row.GetInt("level", -1);
                if (itemLevel == -1) itemLevel = DataTables.instance.estateTypes[row.id].levelRequirement;

                item.id = row.id;
                item.name = Loc.Get(row.GetString("name", ""));
                item.cost = new Cost(row.GetString("price_type", ""), row.GetInt("price", -1), itemLevel);
                item.meshPrefab = row.GetString("mesh_prefab", "");
                item.type = type;

                items.Add(item);
            }
        }

        /// <summary>
        /// Same mapping as InitItems, but read from the typed equipment table; the level always
        /// comes from the estate type for the row id.
        /// </summary>
        void InitEquipItems()
        {
            EquipDecorShopTableData[] shopEquip = DataTables.instance.shopEquip;
            List<UltimateShopItemData> itemsEquip = this.itemsEquip;
            for (int i = 0; i < shopEquip.Length; i++)
            {
                UltimateShopItemData item = new UltimateShopItemData();
                EquipDecorShopTableData row = shopEquip[i];
                int itemLevel = DataTables.instance.estateTypes[row.id].levelRequirement;

                item.name = Loc.Get(row.name);
                item.id = row.id;
                item.cost = new Cost(row.price_type, row.price, itemLevel);
                item.meshPrefab = row.mesh_prefab;
                item.type = UltimateShopItemType.Equip;
                itemsEquip.Add(item);
            }
        }

        /// <summary>
        /// Interior rows carry their own level, so no estate type lookup is made, and these items
        /// get no mesh prefab.
        /// </summary>
        void InitInteriorItems()
        {
            InteriorShopTableData[] shopInterior = DataTables.instance.shopInterior;
            List<UltimateShopItemData> itemsInterior = this.itemsInterior;

            for (int i = 0; i < shopInterior.Length; i++)
            {
                UltimateShopItemData itemEquip = new UltimateShopItemData();
                InteriorShopTableData shopInteriorRow = shopInterior[i];
                itemEquip.name = Loc.Get(shopInteriorRow.name);
                itemEquip.id = shopInteriorRow.id;
                itemEquip.cost = new Cost(shopInteriorRow.price_type, shopInteriorRow.price, shopInteriorRow.level);
                itemEquip.type = UltimateShopItemType.Interior;
                itemsInterior.Add(itemEquip);
            }
        }

        /// <summary>
        /// Decor counterpart of InitEquipItems: the level again comes from the estate type that
        /// matches the row id.
        /// </summary>
        void InitDecorItems()
        {
            EquipDecorShopTableData[] shopDecor= DataTables.instance.shopDecor;
            List<UltimateShopItemData> itemsDecor = this.itemsDecor;
            for (int i = 0; i < shopDecor.Length; i++)
            {
                UltimateShopItemData item = new UltimateShopItemData();
                EquipDecorShopTableData decorShopRow = shopDecor[i];
                int itemsLevel = DataTables.instance.estateTypes[decorShopRow.id].levelRequirement;
                item.name = Loc.Get(decorShopRow.name);
                item.id = decorShopRow.id;
                item.cost = new Cost(decorShopRow.price_type, decorShopRow.price, itemsLevel);
                item.meshPrefab = decorShopRow.mesh_prefab;
                item.type = UltimateShopItemType.Decor;
                itemsDecor.Add(item);
            }
        }

        /// <summary>
        /// Sport equipment already holds a ready-made Cost, which is copied across without any
        /// level lookup.
        /// </summary>
        void InitSportEquip()
        {
            var equipment = DataTables.instance.sportEquipment;
            var itemsSportEquip = this.itemsSportEquip;
            for (int i = 0; i < equipment.Length; i++)
            {
                UltimateShopItemData item = new UltimateShopItemData();
                SportEquipData eq = equipment[i];
                item.name = Loc.Get(eq.name);
                item.id = eq.id;
                item.cost = eq.cost;
                item.meshPrefab = eq.meshPrefab;
                item.type = UltimateShopItemType.SportEquip;
                itemsSportEquip.Add(item);
            }
        }

        /// <summary>
        /// The item id is the ResourceType value cast to int. The same number indexes
        /// storageIcons.items here and is cast back to ResourceType in GetItemsInStorage,
        /// TryBuySportRes, GetLock and the timer methods.
        /// </summary>
        void InitSportResources()
        {
            var sportResources = DataTables.instance.sportResources;
            var itemsSportResources = this.itemsSportResources;
            for (int i = 0; i < sportResources.Length; i++)
            {
                UltimateShopItemData item = new UltimateShopItemData();
                SportResourceData resource = sportResources[i];
                item.name = Loc.Get(resource.name);
                item.id = (int)resource.id;
                item.cost = resource.cost;
                item.icon = SingletonResource<GUICollections>.instance.storageIcons.items[item.id].sprite;
                item.type = UltimateShopItemType.SportResources;
                itemsSportResources.Add(item);
            }
        }

        /// <summary>
        /// Reads the first six bankShop rows as coin packs, using the row index as the item id so
        /// that GetIapInfo and GetOldShopItemData can index bankShop.rows with it. badgeType is
        /// parsed without regard to case; Enum.Parse throws on an empty or unknown name.
        /// </summary>
        void InitBankCoins()
        {
            TableData dataTable = DataTables.instance.bankShop;

            for (int i = 0; i < 6; i++)
            {
                UltimateShopItemData itemCoin = new UltimateShopItemData();
                TableDataRow shopRow = dataTable.rows[i];
                itemCoin.type = UltimateShopItemType.Bank;
                itemCoin.name = Loc.Get(shopRow.GetString("name", ""));
                itemCoin.id = i;
                itemCoin.cost = new Cost(Cost.CostType.CoinsOnly, shopRow.GetInt("coins", -1), 0);
                itemCoin.icon = SingletonResource<GUICollections>.instance.shopBankTextures.array[i];
                itemCoin.badgeType = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), shopRow.GetString("badgeType", ""), true);
                itemCoin.percent = shopRow.GetInt("percent", 0);
                itemsBankCoins.Add(itemCoin);
            }
        }

        /// <summary>
        /// Reads rows 6 to 11 as bucks packs. For example, i = 0 gives row 6, id 6 and texture 6,
        /// so the table and shopBankTextures need at least twelve entries.
        /// </summary>
        void InitBankBucks()
        {
            TableData dataTable = DataTables.instance.bankShop;
            int count = 6;
            for (int i = 0; i < 6; i++)
            {
                UltimateShopItemData item = new UltimateShopItemData();

                TableDataRow row = dataTable.rows[i + count];

                item.type = UltimateShopItemType.Bank;

                item.name = Loc.Get(row.GetString("name", ""));
                item.id = i + count;
                item.cost = new Cost(Cost.CostType.BucksOnly, row.GetInt("bucks", -1), 0);
                item.icon = SingletonResource<GUICollections>.instance.shopBankTextures.array[i + count];

                item.badgeType = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), row.GetString("badgeType", ""), true);
                item.percent = row.GetInt("percent", 0);

                itemsBankBucks.Add(item);
            }
        }

        /// <summary>
        /// Coin ids are 0 to 5 and bucks ids are 6 to 11, so search order does not change the
        /// result; any other index returns null.
        /// </summary>
        public UltimateShopItemData BankItemByIdx(int idx)
        {
            foreach (var item in itemsBankBucks)
                if (item.id == idx) return item;

            foreach (var item in itemsBankCoins)
                if (item.id == idx) return item;

            return null;
        }

        /// <summary>
        /// Looks up the sport club's room name, then its expand stage; a stage of 0 or below counts
        /// as locked.
        /// </summary>
        bool LockSportFeatures()
        {
            return gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub)) <= 0;
        }

        /// <summary>
        /// Converts an item into the ShopItemData form used by the shop logic. The Bank case treats
        /// data.id as a bankShop row index to fetch the IAP id and product info. SportResources and
        /// any other type fall to UNKNOWN, which DetectNewItems reports as an error.
        /// </summary>
        public ShopItemData GetOldShopItemData(UltimateShopItemData data)
        {
            ShopItemData itemData = new ShopItemData();

            switch (data.type)
            {
                case UltimateShopItemType.Decor:
                    {
                        itemData.category = ShopItemCategory.DECORS;
                        itemData.estateTypeData = DataTables.instance.estateTypes[data.id];
                        break;
                    }
                case UltimateShopItemType.Equip:
                    {
                        itemData.category = ShopItemCategory.EQUIPMENTS;
                        itemData.estateTypeData = DataTables.instance.estateTypes[data.id];
                        break;
                    }
                case UltimateShopItemType.Interior:
                    {
                        itemData.category = ShopItemCategory.PAINTS;
                        break;
                    }
                case UltimateShopItemType.Bank:
                    {
                        itemData.category = ShopItemCategory.BANK;

                        itemData.bankItemData = new BankItemData
                        {
                            productInfo = GetIapInfo(data.id),
                            iapProductId = DataTables.instance.bankShop.rows[data.id].GetString("iap_id", "")
                        };

                        break;
                    }
                case UltimateShopItemType.SportEquip:
                    {
                        itemData.category = ShopItemCategory.SPORT_EQUIPMENTS;
                        itemData.estateTypeData = DataTables.instance.estateTypes[data.id];
                        break;
                    }
                default:
                    {
                        itemData.category = ShopItemCategory.UNKNOWN;
                        break;
                    }
            }

            itemData.name = Loc.Get(data.name);
            itemData.price = data.cost;
            itemData.id = data.id;

            return itemData;
        }

        /// <summary>
        /// Sport resources report the storage count for their ResourceType. Sport equipment counts
        /// placed equipment of the same estate type that is not locked. Every other type returns an
        /// empty string.
        /// </summary>
        public string GetItemsInStorage(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.SportResources)
            {
                return playerProfile.storage.GetResourcesCount((Data.PlayerProfile.ResourceType)item.id).ToString();
            }
            else if (item.type == UltimateShopItemType.SportEquip)
            {
                return gameCore.equipmentManager.equipment.Count(p => p.Value.data.estateType.id == item.id && !p.Value.data.isLocked).ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// For Equip, returns owned over maximum and flags out of stock only on equality; for
        /// example, 2 owned with a maximum of 3 gives "2/3" and false. For SportEquip, the item is
        /// out of stock when the sport club has no free locked static slot for it, and the text
        /// stays empty.
        /// </summary>
        public string GetItemsInStock(UltimateShopItemData item, out bool outOfStock)
        {
            outOfStock = false;

            if (item.type == UltimateShopItemType.Equip)
            {
                int itemsInStorage = gameCore.equipmentManager.GetEquipmentsCount(item.id);
                int maxCount = gameCore.equipmentManager.maxSameEquipmentCount;

                outOfStock = itemsInStorage == maxCount;

                return itemsInStorage.ToString() + "/" + maxCount.ToString();
            }
            else if (item.type == UltimateShopItemType.SportEquip)
            {
                var staticEquipmentId = gameCore.equipmentManager.FindAvailableLockedStaticEquipment(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub), item.id);
                outOfStock = staticEquipmentId == null;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only sport resources are bought here; every other type returns false.
        /// </summary>
        public bool TryBuy(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.SportResources)
                return TryBuySportRes(item);

            return false;
        }

        /// <summary>
        /// On success, saves the game and sends the rank achievement event. The refund below reuses
        /// the same MoneyInfo as the spend.
        /// </summary>
        bool TryBuySportRes(UltimateShopItemData item)
        {
            var moneyInfo = new Analytics.MoneyInfo("SportResource", item.name);
            // Money is spent before the resource is added; if AddResource then fails, the spent
            // cost is given back and the failure logged.
            if (gameCore.playerProfile.SpendMoney(item.cost, moneyInfo))
            {
                if (gameCore.playerProfile.storage.AddResource((Data.PlayerProfile.ResourceType)item.id, 1, forceBuySportResource, new Analytics.MoneyInfo("Shop", ((Data.PlayerProfile.ResourceType)item.id).ToString())))
                {
                    gameCore.ScheduleSave();
                    StaticEvent<RankAchievementEvents.BuySportResource.Delegate>.Send();
                    return true;
                }
                else
                {
                    gameCore.playerProfile.AddReward(item.cost, moneyInfo, false);
                    UnityEngine.Debug.LogError("Can't add buyed resource " + item.id + " to storage");
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the player level first, then the rules for the item's type. For sport equipment,
        /// idx must be the item's position in sportEquipment. A stage lock is returned as 4 plus
        /// the required upgrade level; for example, required level 2 gives 6, which
        /// GetRoomNameForLock turns back into 2.
        /// </summary>
        public ShopUltimateViewItem.LockType GetLock(UltimateShopItemData item, int idx)
        {
            if (item.cost.level > playerProfile.level)
                return ShopUltimateViewItem.LockType.Level;

            if (item.type == UltimateShopItemType.SportEquip)
            {
                var equips = DataTables.instance.sportEquipment;
                if (equips[idx].requiredUpgradeLevel > gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub)))
                {
                    return (ShopUltimateViewItem.LockType)(4 + equips[idx].requiredUpgradeLevel);
                }
            }
            else if (item.type == UltimateShopItemType.SportResources)
            {
                // A resource is stage-locked if any exercise that needs it uses equipment
                // requiring a higher sport club stage; the first such match in table order decides
                // the returned value.
                var exers = DataTables.instance.sportExercises;
                var equips = DataTables.instance.sportEquipment;
                for (int i = 0; i < exers.Length; i++)
                {
                    if (exers[i].needResource == (Data.PlayerProfile.ResourceType)item.id)
                    {
                        var equip = equips.FirstOrDefault(e => e.id == exers[i].equipmentId);
                        if (equip != null)
                        {
                            if (equip.requiredUpgradeLevel > gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(Data.Room.RoomType.SportClub)))
                            {
                                return (ShopUltimateViewItem.LockType)(4 + equip.requiredUpgradeLevel);
                            }

                        }
                    }
                }

                // A running unlock timer, added by AddTimerForItem, makes the resource
                // time-locked.
                if (data.timersSportRes.ContainsKey(item.id))
                    return ShopUltimateViewItem.LockType.Time;

				if (item.cost.level > playerProfile.level)
					return ShopUltimateViewItem.LockType.Level;
            }
            else if (item.type == UltimateShopItemType.Equip)
            {
                // Any positive square requirement from GetNeedSizeForEquip means the gym is too
                // small for this equipment.
                if (GetNeedSizeForEquip(item) > 0)
                    return ShopUltimateViewItem.LockType.GymSize;
            }

            return ShopUltimateViewItem.LockType.None;
        }

        /// <summary>
        /// Only interior paints are tracked as owned; any other type always reports false.
        /// </summary>
        public bool IsItemOwned(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.Interior)
                return data.purchasedPaints.Exists(i => i == item.id);

            return false;
        }

        /// <summary>
        /// Records a paint once and schedules a save only when the entry is new, so repeated calls
        /// leave the list unchanged.
        /// </summary>
        public void RegisterOwnership(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.Interior)
            {
                if (!data.purchasedPaints.Exists(i => i == item.id))
                {
                    data.purchasedPaints.Add(item.id);
                    gameCore.ScheduleSave();
                }
            }
        }

        /// <summary>
        /// Takes the duration from the matching sportResources entry; when no entry matches, or its
        /// unlockTimeSeconds is 0, the timer runs 60 seconds. A second timer for the same id is
        /// refused, since Dictionary.Add would throw on the duplicate key.
        /// </summary>
        public void AddTimerForItem(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.SportResources)
            {
                if (data.timersSportRes.ContainsKey(item.id))
                {
                    Debug.LogError("ACHTUNG. Can't add timer second time");
                    return;
                }

                var res = DataTables.instance.sportResources;
                float seconds = 0f;
                foreach (var r in res)
                    if ((int)r.id == item.id)
                        seconds = r.unlockTimeSeconds;
                if (seconds == 0f)
                    seconds = 60f;

                data.timersSportRes.Add(item.id, new TimerFloat(seconds));
            }
            else
                Debug.LogError("ACHTUNG. wrong item type");
        }

        /// <summary>
        /// A finished timer is removed but still returned on this call, so the next call returns
        /// null and GetLock stops reporting a time lock.
        /// </summary>
        public TimerFloat GetTimeForItem(UltimateShopItemData item)
        {
            if (data.timersSportRes.ContainsKey(item.id))
            {
                var t = data.timersSportRes[item.id];
                if (t.secondsToFinish == 0f)
                    data.timersSportRes.Remove(item.id);
                return t;
            }
            else
                return null;
        }

        /// <summary>
        /// Logs an error instead of throwing when the item has no timer.
        /// </summary>
        public void RemoveTimerForItem(UltimateShopItemData item)
        {
            if (data.timersSportRes.ContainsKey(item.id))
            {
                data.timersSportRes.Remove(item.id);
            }
            else
            {
                UnityEngine.Debug.LogError("Can't remove timer");
            }
        }

        /// <summary>
        /// idx is a bankShop row index, as used for the bank item ids. If the IAP manager has no
        /// product info, the failure is logged and whatever value the out parameter holds is
        /// returned.
        /// </summary>
        public ProductInfo GetIapInfo(int idx)
        {
            string ss = DataTables.instance.bankShop.rows[idx].GetString("iap_id", "");
            ProductInfo info;
            if (!PersistentCore.instance.iapManager.GetProductInfo(ss, out info))
                Debug.LogError("Can't get product info");

            return info;
        }

        /// <summary>
        /// Returns the store's localized price when the product can be bought, otherwise a fixed
        /// English text.
        /// </summary>
        public string GetIapStringPrice(int idx)
        {
            ProductInfo pi = GetIapInfo(idx);

            if (pi.availableToPurchase)
            {
                return pi.metaData.localizedPriceString;
            }
            else
                return "not available";
        }

        /// <summary>
        /// Only decor items have a style; every other type returns -1.
        /// </summary>
        public int GetStyle(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.Decor)
            {
                return DataTables.instance.estateTypes[item.id].style;
            }

            return -1;
        }

        /// <summary>
        /// Returns 0 for non-equipment, for ids missing from estateTypes and for equipment that can
        /// be bought; otherwise it returns the square size the equipment manager reports as needed.
        /// </summary>
        public int GetNeedSizeForEquip(UltimateShopItemData item)
        {
            if (item.type == UltimateShopItemType.Equip)
            {
                EstateType estate;
                if (DataTables.instance.estateTypes.TryGetValue(item.id, out estate))
                    if (!gameCore.equipmentManager.IsCanBuyThis(item.id))
                    {
                        return gameCore.equipmentManager.SquareNeedForThis(item.id);
                    }
            }

            return 0;
        }

        /// <summary>
        /// Reverses GetLock's offset of 4: lock value 6 gives stage 2, and the result is the
        /// localized room name of the first sport equipment needing that stage. Values below 4, or
        /// stages no equipment needs, give an empty string.
        /// </summary>
        public string GetRoomNameForLock(ShopUltimateViewItem.LockType lockType)
        {
            int requiredExpandLevel = (int)lockType - 4;
            if (requiredExpandLevel < 0)
                return "";

            var itemData = DataTables.instance.sportEquipment.Where(e => e.requiredUpgradeLevel == requiredExpandLevel).ToArray();
            if (itemData.Any())
                return Loc.Get(itemData.First().sportEquipRoomLocId);
            return "";
        }

        #region New

        /// <summary>
        /// Marks equipment, decor and interior items unlocked at the new level as new, refreshes
        /// the promo and the rewarded video, then updates the presenter. DetectNewItems reads the
        /// level from the profile rather than from lvl.
        /// </summary>
        void OnLevelUp(int lvl)
        {
            DetectNewItems(itemsEquip);
            DetectNewItems(itemsDecor);
            DetectNewItems(itemsInterior);

            gameCore.shop.DetectNewPromo();
            gameCore.advertisements.RequestRewardedVideo();

            presenter.UpdateNewItems();
        }

        /// <summary>
        /// Copies each persisted new-item entry into the new shop's id and type form; itemInfo is a
        /// value reused for each entry before being added.
        /// </summary>
        public List<UltimateShopNewInfo> GetNew()
        {
            UltimateShopNewInfo itemInfo;
            var list = new List<UltimateShopNewInfo>();

            for (int i = 0; i < data.newItems.Count; i++)
            {
                itemInfo.id = data.newItems[i].id;
                itemInfo.type = OldShopToNew.Category(data.newItems[i].category);

                list.Add(itemInfo);
            }

            return list;
        }

        /// <summary>
        /// Removes every entry of the category; stepping i back after RemoveAt re-checks the
        /// element that moved into the freed slot. For example, [A, A, B] loses both A entries. The
        /// save is then scheduled as SaveSoon.
        /// </summary>
        public void MarkNewItemsAsSeen(UltimateShopItemType category)
        {
            ShopItemCategory needCategory = NewShopToOld.Category(category);

            for (int i = 0; i < data.newItems.Count; i++)
            {
                if (data.newItems[i].category == needCategory)
                {
                    data.newItems.RemoveAt(i);
                    i--;
                }
            }

            gameCore.ScheduleSave(Logic.Serialization.ScheduledSaveType.SaveSoon);
        }

        /// <summary>
        /// Only items whose level equals the player's current level are marked, and only categories
        /// that GetOldShopItemData can map are stored.
        /// </summary>
        private void DetectNewItems(List<UltimateShopItemData> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                int level = gameCore.playerProfile.level;
                if (item.cost.level == level)
                {
                    LogicShop.NewItemType itt;
                    itt.id = item.id;
                    itt.category = GetOldShopItemData(item).category;

                    if (itt.category != ShopItemCategory.UNKNOWN)
                    {
                        data.newItems.Add(itt);
                    }
                    else
                    {
                        Debug.LogError("DetectNewItems : UNKNOWN category");
                    }
                }
            }
        }

        #endregion

        #region Rewarded ad

        /// <summary>
        /// Both the level threshold from balance data and the ad provider must allow a rewarded
        /// video.
        /// </summary>
        public bool IsRewardedVideoAvailable()
        {
            bool levelCheck = gameCore.playerProfile.level >= DataTables.instance.balanceData.Advertisement.startLevel;
            bool adsAvailability = gameCore.advertisements.IsRewardedVideoAvailable();

            return levelCheck && adsAvailability;
        }

        /// <summary>
        /// Adds the separate TV threshold on top of the general rewarded video check.
        /// </summary>
        public bool IsRewardedVideoAvailableForTV()
        {
            return IsRewardedVideoAvailable() && gameCore.playerProfile.level >= DataTables.instance.balanceData.Advertisement.enableOnTVLevel;
        }

        /// <summary>
        /// Returns the result of the advertisement call, while the reward goes through the
        /// callback. A currency name that is null or matches neither check counts as bucks. The
        /// callback gets true only for a Finished result, together with a Cost carrying the
        /// reported count and level 1.
        /// </summary>
        public bool ShowRewardedAd(Action<bool, Cost> callback)
        {
            return gameCore.advertisements.ShowRewardedAd((result, count_, currencyName) =>
            {
                advertisementRewardType = Cost.CostType.BucksOnly;

                if(currencyName != null)
                {
                    if (currencyName.Contains("FitBucks"))
                        advertisementRewardType = Cost.CostType.BucksOnly;
                    else if (currencyName.Contains("Coins"))
                        advertisementRewardType = Cost.CostType.CoinsOnly;
                }

                callback(result == Advertisements.ShowResult.Finished, new Cost(advertisementRewardType, count_, 1));
            });
        }

        /// <summary>
        /// The reward is granted only here, so the Cost from ShowRewardedAd's callback must be
        /// passed in after a successful showing.
        /// </summary>
        public void ConfirmRewardedAd(Cost reward)
        {
            if (reward.type != Cost.CostType.None)
            {
                gameCore.playerProfile.AddReward(reward, new Analytics.MoneyInfo("RewardedVideo", "RewardedVideo"), true);
            }
            else
            {
                Debug.LogWarning("LogicShop:ConfirmRewardedAd: trying to claim reward for advertisement without it being set to something.");
            }
        }

        #endregion

        #region IAP

        /// <summary>
        /// Forwards the lookup to the shop logic.
        /// </summary>
        public ShopItemData FindShopItemByIAPProductId(string iapProductId)
        {
            return gameCore.shop.FindShopItemByIAPProductId(iapProductId);
        }

        /// <summary>
        /// Promo products are recognised by "promo" in their IAP id; setting promoPurchaseId to -1
        /// ends the offer so isPromoPurchaseEnable turns false. This line reads promoInfo without a
        /// null check.
        /// </summary>
        void OnIAPPurchase(ShopItemData item)
        {
            if (item.bankItemData != null && item.bankItemData.Value.iapProductId.Contains("promo"))
            {
                data.promoInfo.promoPurchaseId = -1;
            }

            gameCore.ScheduleSave();
            presenter.OnPurchaseIAP();
        }

        /// <summary>
        /// When the countdown reaches zero, the promo is ended here, but the timer is still
        /// returned on that call; later calls return null.
        /// </summary>
        public TimerFloat GetTimeForPromoPurchase()
        {
            if (data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0)
            {
                var t = data.promoInfo.promoTimeLeft;
                if (t.secondsToFinish == 0f)
                    gameCore.shop.persistentData.promoInfo.promoPurchaseId = -1;
                return t;
            }

            return null;
        }

        /// <summary>
        /// wasShow makes the countdown start only the first time, so reopening the shop does not
        /// restart it. currentPromoId indexes promoPurchases to get the offer's duration.
        /// </summary>
        public void InitPromoPurchase()
        {
            if (data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0 && !promoPurchaseWasShow)
            {
                PromoPurchases obj = DataTables.instance.promoPurchases[currentPromoId];
                data.promoInfo.promoTimeLeft = new TimerFloat((float)obj.duration.TotalSeconds);

                data.promoInfo.wasShow = true;
            }
        }

        #endregion
    }
}
