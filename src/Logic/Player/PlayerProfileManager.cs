using System;
using System.Collections.Generic;
using System.Linq;
using Core.EventSystem;
using Data;
using Data.PlayerProfile;
using Logic.Facades;
using Logic.Facades.Interfaces.PlayerProfile;
using Logic.Helpers;
using Logic.Serialization;
using UnityEngine;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Player
{
    /// <summary>
    /// The player's profile: coins, bucks, fit points, experience and level (thresholds from the
    /// playerLevels table), the storage of resources, and their save block. Every change is told
    /// to the presenter through the events it binds by name and to everyone through
    /// PlayerProfileUpdatedEvent.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Player/Player Profile Manager")]
    [DisallowMultipleComponent]
    public class PlayerProfileManager : BaseLogicFacade, IPlayerProfileManager, ILogicPlayerProfile, IPersistent
    {
        PlayerProfilePersistentData persistentData;
        LogicStorage storage_;
        Cost levelUpReward_ = new Cost();

        public event Action<int, bool> onAddExpEvent;
        public event Action<int, bool> onAddCoinsEvent;
        public event Action<int, bool> onAddFitBucksEvent;
        public event Action onLevelUpEvent;
        public event Action onPostLoadEvent;
        public event Action onPlayerProfileUpdatedEvent;
        public event Action<Cost, bool> onNotEnoughMoneyEvent;

        public int level { get { return persistentData.data.level; } }
        public int coins { get { return persistentData.data.coins; } }
        public int fitBucks { get { return persistentData.data.fitBucks; } }
        public int experience { get { return persistentData.data.experience; } }
        public int fitPoints { get { return persistentData.data.fitPoints; } }
        public Cost levelUpReward { get { return levelUpReward_; } }
        public global::Core.Timer.TimerFloat fatigue { get { return persistentData.data.fatigue; } }
        public LogicStorage storage { get { return storage_; } }
        public global::Core.Advertisement.AdvertisementsData adverticementsData { get { return persistentData.adverticementsData; } }

        public bool alreadyRateUs
        {
            get { return persistentData.data.alreadyRateUs; }
            set
            {
                persistentData.data.alreadyRateUs = value;
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        public bool wasFBConnected
        {
            get { return persistentData.data.wasConnectToFacebook; }
            set
            {
                persistentData.data.wasConnectToFacebook = value;
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        void Awake()
        {
            // The storage exists from the start: the presenter hands it its storage presenter
            // when the bridge binds, before the save is loaded.
            persistentData = CreateDefaultData();
            storage_ = new LogicStorage(gameCore, persistentData.storageData);
        }

        void OnDestroy()
        {
            storage_.OnDestroy();
        }

        public bool IsAnyTutorial()
        {
            return gameCore.quests != null && gameCore.quests.tutorial.isRunning;
        }

        #region Spending

        /// <summary>
        /// True when the cost can be paid now. With forceFitBucks what is missing (resources, and
        /// coins of a coin price) may be paid with bucks, so the bucks for the whole shortage must
        /// be there.
        /// </summary>
        public bool CanSpend(Cost cost, bool forceFitBucks = false)
        {
            if (cost == null)
                return true;

            switch (cost.type)
            {
                case Cost.CostType.None:
                    return true;
                case Cost.CostType.CoinsOnly:
                case Cost.CostType.Dollar:
                    if (coins >= cost.value)
                        return true;
                    return forceFitBucks && fitBucks >= Cost.CoinsToFitBucks(cost.value - coins);
                case Cost.CostType.BucksOnly:
                case Cost.CostType.Crystal:
                    return fitBucks >= cost.value;
                case Cost.CostType.ResourcesOnly:
                case Cost.CostType.ResourcesAndCoins:
                    if (forceFitBucks)
                        return fitBucks >= GetBucksForShortage(cost);
                    return storage.CanSpendResources(cost.resources) && (cost.type == Cost.CostType.ResourcesOnly || coins >= cost.value);
            }

            return false;
        }

        /// <summary>
        /// What is missing to pay the cost: the coins or bucks lacking in value and the resources
        /// lacking in resources; a cost that can be paid gives an empty cost of the same type.
        /// </summary>
        public Cost GetShortageCost(Cost cost)
        {
            var shortage = new Cost(cost.type, 0, cost.level);
            switch (cost.type)
            {
                case Cost.CostType.CoinsOnly:
                case Cost.CostType.Dollar:
                case Cost.CostType.ResourcesAndCoins:
                    shortage.value = Math.Max(0, cost.value - coins);
                    break;
                case Cost.CostType.BucksOnly:
                case Cost.CostType.Crystal:
                    shortage.value = Math.Max(0, cost.value - fitBucks);
                    break;
            }

            foreach (var resource in storage.GetResourcesShortage(cost.resources))
            {
                shortage.AddResource(resource.Key, resource.Value);
            }

            return shortage;
        }

        /// <summary>
        /// Pays the cost. When it cannot be paid, onNotEnoughMoneyEvent is raised and nothing is
        /// taken. With spendBucksIfNecessary, what is missing is bought with bucks: the resources
        /// in stock and the coins owned are spent and the rest is paid in bucks.
        /// </summary>
        public bool SpendMoney(Cost cost, MoneyInfo info, bool spendBucksIfNecessary = true)
        {
            if (cost == null || cost.type == Cost.CostType.None)
                return true;

            if (!CanSpend(cost, spendBucksIfNecessary))
            {
                if (onNotEnoughMoneyEvent != null)
                    onNotEnoughMoneyEvent(cost, spendBucksIfNecessary);
                return false;
            }

            var data = persistentData.data;
            switch (cost.type)
            {
                case Cost.CostType.CoinsOnly:
                case Cost.CostType.Dollar:
                    {
                        var coinsPaid = Math.Min(cost.value, data.coins);
                        var bucksPaid = Cost.CoinsToFitBucks(cost.value - coinsPaid);
                        data.coins -= coinsPaid;
                        data.fitBucks -= bucksPaid;
                        ReportSpending("Coins", coinsPaid, info);
                        ReportSpending("FitBucks", bucksPaid, info);
                    }
                    break;
                case Cost.CostType.BucksOnly:
                case Cost.CostType.Crystal:
                    data.fitBucks -= cost.value;
                    ReportSpending("FitBucks", cost.value, info);
                    break;
                case Cost.CostType.ResourcesOnly:
                case Cost.CostType.ResourcesAndCoins:
                    {
                        var bucksPaid = spendBucksIfNecessary ? GetBucksForShortage(cost) : 0;
                        foreach (var resource in cost.resources)
                        {
                            var inStock = storage.GetResourcesCount(resource.Key);
                            var fromStock = Math.Min(inStock, resource.Value);
                            if (fromStock > 0)
                                storage.SpendResource(resource.Key, info, fromStock, false, false);
                        }

                        if (cost.type == Cost.CostType.ResourcesAndCoins)
                        {
                            var coinsPaid = Math.Min(cost.value, data.coins);
                            data.coins -= coinsPaid;
                            ReportSpending("Coins", coinsPaid, info);
                        }

                        data.fitBucks -= bucksPaid;
                        ReportSpending("FitBucks", bucksPaid, info);
                    }
                    break;
            }

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            NotifyProfileUpdated();
            return true;
        }

        /// <summary>
        /// Bucks that buy what the stock lacks of the cost: the missing resources, and the missing
        /// coins of a ResourcesAndCoins cost.
        /// </summary>
        int GetBucksForShortage(Cost cost)
        {
            return storage.GetExtraBucksPrice(cost, null, true).value;
        }

        void ReportSpending(string currency, int amount, MoneyInfo info)
        {
            if (amount > 0 && info != null)
                global::Core.PersistentCore.instance.analytics.SpendMoneyEvent(currency, amount, info.itemType, info.itemId);
        }

        void ReportEarning(string currency, int amount, MoneyInfo info)
        {
            if (amount > 0 && info != null)
                global::Core.PersistentCore.instance.analytics.AddMoneyEvent(currency, amount, info.itemType, info.itemId);
        }

        #endregion

        #region Earning

        public void AddCoins(int count, MoneyInfo info, bool useFx = true, bool scheduleSave = true)
        {
            if (count <= 0)
                return;

            persistentData.data.coins += count;
            ReportEarning("Coins", count, info);
            if (scheduleSave)
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            if (onAddCoinsEvent != null)
                onAddCoinsEvent(count, useFx);
            NotifyProfileUpdated();
        }

        public void AddFitBucks(int count, MoneyInfo info, bool useFx = true, bool scheduleSave = true)
        {
            if (count <= 0)
                return;

            persistentData.data.fitBucks += count;
            ReportEarning("FitBucks", count, info);
            if (scheduleSave)
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            if (onAddFitBucksEvent != null)
                onAddFitBucksEvent(count, useFx);
            NotifyProfileUpdated();
        }

        public void AddFitPoints(int count)
        {
            if (count <= 0)
                return;

            persistentData.data.fitPoints += count;
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            NotifyProfileUpdated();
        }

        public bool AddResource(ResourceType resource, int count, MoneyInfo info, bool force = false)
        {
            return storage.AddResource(resource, count, force, info);
        }

        /// <summary>
        /// Grants a reward cost: its value as coins or bucks by its type, and its resources into
        /// the storage (callers check the storage room first, so they go in even past capacity).
        /// </summary>
        public void AddReward(Cost reward, MoneyInfo info, bool useFx = true, bool scheduleSave = true)
        {
            if (reward == null)
                return;

            switch (reward.type)
            {
                case Cost.CostType.CoinsOnly:
                case Cost.CostType.Dollar:
                case Cost.CostType.ResourcesAndCoins:
                    AddCoins(reward.value, info, useFx, scheduleSave);
                    break;
                case Cost.CostType.BucksOnly:
                case Cost.CostType.Crystal:
                    AddFitBucks(reward.value, info, useFx, scheduleSave);
                    break;
            }

            foreach (var resource in reward.resources.ToList())
            {
                storage.AddResource(resource.Key, resource.Value, true, info);
            }
        }

        /// <summary>
        /// Adds experience and raises the level past every threshold of the playerLevels table
        /// now reached; each new level grants its reward and raises the level-up events.
        /// </summary>
        public void AddExperience(int count, bool useFx = true)
        {
            if (count <= 0)
                return;

            var data = persistentData.data;
            data.experience += count;

            if (onAddExpEvent != null)
                onAddExpEvent(count, useFx);

            var tableLevel = ExperienceLevels.GetLevelByTable(data.experience);
            // Past the last threshold the player stays at the table's last level.
            var reachedLevel = tableLevel < 0 ? ExperienceLevels.levelUpsData.Length : tableLevel;

            while (data.level < reachedLevel)
            {
                data.level++;
                LevelUp(data.level);
            }

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            NotifyProfileUpdated();
        }

        void LevelUp(int newLevel)
        {
            var reward = GetLevelUpReward(newLevel);
            levelUpReward_ = reward;
            AddReward(reward, new MoneyInfo("LevelUp", newLevel.ToString()), false, false);

            global::Core.PersistentCore.instance.analytics.GameEvent("LevelUp", "Level", newLevel);
            global::Core.PersistentCore.instance.analytics.SetCustomDimension(0, global::Core.Analytics.Analytics.CustomDimension.Level, newLevel);

            StaticEvent<LevelUpEvent.Delegate, int>.Send(newLevel);
            if (onLevelUpEvent != null)
                onLevelUpEvent();
        }

        /// <summary>
        /// The reward of a level is read from its playerLevels row: coins from the "coins" column
        /// and resources from columns named after a ResourceType (e.g. "Expand_01").
        /// </summary>
        public static Cost GetLevelUpReward(int newLevel)
        {
            var reward = new Cost(Cost.CostType.CoinsOnly, 0, newLevel);
            var rows = DataTables.instance.playerLevels.rows;
            var rowIndex = newLevel - 1;
            if (rowIndex >= 0 && rowIndex < rows.Length)
            {
                var row = rows[rowIndex];
                reward.value = row.GetInt("coins", 0);
                foreach (ResourceType resource in Enum.GetValues(typeof(ResourceType)))
                {
                    if (resource != ResourceType.None)
                        reward.AddResource(resource, row.GetInt(resource.ToString(), 0));
                }
                if (reward.resources.Count > 0)
                    reward.type = Cost.CostType.ResourcesAndCoins;
            }
            return reward;
        }

        #endregion

        void NotifyProfileUpdated()
        {
            if (onPlayerProfileUpdatedEvent != null)
                onPlayerProfileUpdatedEvent();
            StaticEvent<PlayerProfileUpdatedEvent.Delegate>.Send();
        }

        PlayerProfilePersistentData CreateDefaultData()
        {
            var result = new PlayerProfilePersistentData();
            result.data = new PlayerProfileData(0f);
            result.storageData = new StorageData();
            result.adverticementsData = new global::Core.Advertisement.AdvertisementsData();
            return result;
        }

        /// <summary>
        /// Hands the loaded (or new) blocks to the storage and tells the presenter.
        /// </summary>
        void ApplyLoadedData()
        {
            if (persistentData.data == null)
                persistentData.data = new PlayerProfileData(0f);
            if (persistentData.storageData == null)
                persistentData.storageData = new StorageData();
            if (persistentData.adverticementsData == null)
                persistentData.adverticementsData = new global::Core.Advertisement.AdvertisementsData();

            storage_.Reinit(persistentData.storageData);
            storage_.CheckDataIntegrity();
        }

        void NotifyLoaded()
        {
            storage_.PostInit();
            if (onPostLoadEvent != null)
                onPostLoadEvent();
            NotifyProfileUpdated();
        }

        #region IPersistent

        public string propertyName { get { return propertyType.Name; } }

        public Type propertyType { get { return typeof(PlayerProfilePersistentData); } }

        void IPersistent.InitDefaultData()
        {
            persistentData = CreateDefaultData();
        }

        bool IPersistent.Deserialize(object obj)
        {
            if (obj == null)
                return true;
            if (!(obj is PlayerProfilePersistentData))
                return false;

            persistentData = (PlayerProfilePersistentData)obj;
            return true;
        }

        object IPersistent.Serialize()
        {
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            ApplyLoadedData();
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // The rewarded-video period runs on while the game is away.
            adverticementsData.SpendTime((float)timePassedSinceSave.TotalSeconds);
            NotifyLoaded();
        }

        void IPersistent.OnLoadSkipped()
        {
            ApplyLoadedData();
            NotifyLoaded();
        }

        #endregion
    }
}
