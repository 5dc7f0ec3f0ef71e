/*
 * Tracks a daily bonus made of nine item logics, all regenerated from one data-table row chosen by
 * the player's nearest bonus level and the saved day index. A new-day event advances or resets
 * that index, clears the cached mandatory reward and the acceptance flag, rebuilds the items,
 * refreshes the HUD and saves. Unlock grants the chosen item plus the mandatory reward, and Buy
 * pays to open one more item. Both first pass a storage check and then raise every item's unlock
 * price. Only DailyBonusData goes through IPersistent; the items and the rolled mandatory reward
 * live in memory and are rebuilt by UpdateData and GetMandatoryReward.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core.EventSystem;
using Data;
using Logic.Player;
using Logic.Serialization;
using Presentation.Quests;
using View.UI;
using UnityEngine;
using Core.Analytics;
using Logic.ResolveEvents;
using Logic.RankAchievementEvents;
using Logic.Quests;
using Core;

namespace Logic
{
	public class DailyBonusLogic : BaseLogicNested, IPersistent
	{
	    /// <summary>
	    /// Assigned from outside. OnNewDay calls UpdateHUD on it, so it has to be set before the
	    /// first new-day event arrives.
	    /// </summary>
	    public PresentationDailyBonus presenter = null;

        /// <summary>
        /// Number of item slots created by the constructor and by Generate.
        /// </summary>
        static readonly int itemsSize = 9;
        
        public DailyBonusItemLogic[] items { get; private set; }

	    /// <summary>
	    /// Boxed value passed to and from the save system. Deserialize accepts only this exact
	    /// type.
	    /// </summary>
	    struct PersistentData
	    {
            public DailyBonusData data;
	    }

	    private PersistentData persistentData;
	    
        /// <summary>
        /// Used as a position in the level's rows sorted by dayIdx. OnNewDay moves it within 0..4.
        /// </summary>
        public int currentDay { get { return persistentData.data.dayIdx; } }
        public bool acceptedByUser { get {return persistentData.data.acceptedByUser; } }
        
        /// <summary>
        /// Rolled lazily and cached in _mandatoryReward until the next new-day event. It is not
        /// part of PersistentData, so a reload rolls it again.
        /// </summary>
        public Data.Cost mandatoryReward { get { return GetMandatoryReward(); } }
        
        /// <summary>
        /// The subscription made here lasts until Destroy removes it. The slots start empty (null)
        /// until UpdateData fills them.
        /// </summary>
        public DailyBonusLogic(Core.IGameCore gameCore): base(gameCore)
		{
			StaticEvent<NewDayEvent.Delegate, int>.Event += OnNewDay;
				            
			items = new DailyBonusItemLogic[itemsSize];
		}

		public void Destroy()
		{
			StaticEvent<NewDayEvent.Delegate, int>.Event -= OnNewDay;
		}

		/// <summary>
		/// Nothing happens below the first bonus level. Without forceNew, existing items are kept
		/// once the first reports isInited, so repeated calls do not reroll rewards; OnNewDay
		/// passes true to replace them. Every slot is generated from the same day row.
		/// </summary>
		public void UpdateData(bool forceNew = false)
		{
		    if (!IsAvailableByLevel()) return;
		    
	        if (items[0] != null && items[0].isInited && !forceNew)
	            return;
			
			DailyBonusDay dailyBonusDay = GetCurrentDay();
		    
			for (int i = 0; i < items.Length; i++)
			{
				items[i] = new DailyBonusItemLogic();
				items[i].Generate(dailyBonusDay);
			}
		}

		/// <summary>
		/// Resets the saved data and replaces the slots with empty ones, so the next UpdateData
		/// sees items[0] as null and builds new items.
		/// </summary>
		private void Generate()
        {
            persistentData.data = new DailyBonusData();
		    
            items = new DailyBonusItemLogic[itemsSize];
        }
        
        /// <summary>
        /// Returns null below the first bonus level. Otherwise it sorts the rows of the nearest
        /// level by dayIdx and indexes them by the saved day, so that level needs at least dayIdx +
        /// 1 rows; for example, day 3 returns the fourth row.
        /// </summary>
        private Data.DailyBonusDay GetCurrentDay()
        {
            int level = GetNearestLevel();
            
            if (level == -1) return null;
            
            var days = Data.DataTables.instance.dailyBonusDays.Where(day => day.level == level).OrderBy((Data.DailyBonusDay day) => { return day.dayIdx; });
            var array = days.ToArray();
            
            return array[persistentData.data.dayIdx];
        }

        private int[] levelsList;
        
        /// <summary>
        /// Builds the sorted set of distinct levels once and caches it. It then returns the highest
        /// level not above the player's, or -1. Example: with levels 3, 10 and 20, player level 12
        /// gives 10, level 2 gives -1, and level 25 gives 20.
        /// </summary>
        private int GetNearestLevel()
        {
            if (levelsList == null)
            {
                var dict = new Dictionary<int, int>(); //using like a hashSet
                foreach (var day in Data.DataTables.instance.dailyBonusDays)
                {
                    if (!dict.ContainsKey(day.level))
                    {
                        dict.Add(day.level, 0);
                    }
                }
                
                levelsList = dict.Keys.ToArray();    
                Array.Sort(levelsList);
            }
            
            int result = -1;
            
            foreach (var level in levelsList)
            {
                if (level > gameCore.playerProfile.level)  
                    return result;

                result = level;
            }

            return result;
        }

        /// <summary>
        /// Returns true to stop a claim, either on a bad index or when storage cannot take
        /// everything. A BucksOnly item reward is left out, so only the mandatory reward is tested;
        /// otherwise both are merged into one Cost. A full storage also raises StorageIsFull.
        /// </summary>
        private bool InterruptBecauseOfFullStorage(int idx)
        {
            if (idx < 0 || idx >= items.Length)
            {
                Debug.LogError("DailyBonusLogic::Unlock : wrong idx");
                return true;
            }

            Data.Cost cost = null;
            if (items[idx].reward.type == Data.Cost.CostType.BucksOnly)
                cost = mandatoryReward;
            else
                cost = new Data.Cost(items[idx].reward, mandatoryReward);

            if (gameCore.playerProfile.storage.CanAcceptResourcesCompletely(cost.resources))
            {
                return false;
            }
            else
            {
                StaticEvent<StorageIsFull.Delegate>.Send();
                return true;
            }
        }
        
		/// <summary>
		/// Opens only the chosen slot and sets closed and paid on every other slot. It then grants
		/// both rewards, reports the claim and raises prices. Nothing happens if the storage check
		/// stops it.
		/// </summary>
		public void Unlock(int idx)
		{
		    if (InterruptBecauseOfFullStorage(idx))
		        return;
		    
		    for (int i = 0; i < items.Length; i++)
			{
				DailyBonusItemLogic item = items[i];

				item.closed = (i != idx);
				item.paid = (i != idx);
				
				if(i == idx)
                {
					gameCore.playerProfile.AddReward(item.reward, new Analytics.MoneyInfo("DailyBonus", "DailyBonus"), false, false);
					gameCore.playerProfile.AddReward(mandatoryReward, new Analytics.MoneyInfo("DailyBonus", "DailyBonus"), false, false);

					PersistentCore.instance.analytics.GameEvent("DailyBonusComplete", "Level", gameCore.playerProfile.level);
					
					StaticEvent<Player.DailyBonusClaimed.Delegate>.Send();
					
					IncrementPrice();
				}
			}
		}

		/// <summary>
		/// Opens one more slot for its unlockPrice and grants only that item's reward. Nothing
		/// changes if SpendMoney fails.
		/// </summary>
		public void Buy(int idx)
		{
		    if (InterruptBecauseOfFullStorage(idx))
		        return;
		    
			if (idx < items.Length)
			{
				DailyBonusItemLogic item = items[idx];
                if (gameCore.playerProfile.SpendMoney(item.unlockPrice, new Analytics.MoneyInfo("DailyBonus", "DailyBonus"), false))
                {
                    item.paid = false;
                    item.closed = false;
                    
                    gameCore.playerProfile.AddReward(item.reward, new Analytics.MoneyInfo("DailyBonus", "DailyBonus"), false, false);
					IncrementPrice();
				}
			}
			else
			{
				Debug.Log("DailyBonusLogic::Buy wrong idx");
            }
		}

		/// <summary>
		/// Each Unlock and each successful Buy adds 4 to every slot. Example: a price of 10 becomes
		/// 14 after Unlock and 18 after one Buy.
		/// </summary>
		public void IncrementPrice()
		{
			for (int i = 0; i < items.Length; i++)
			{
			    items[i].unlockPrice.value += 4;
			}
		}
		
        /// <summary>
        /// Exactly one passed day advances the cycle, with 4 wrapping to 0; any other count
        /// restarts at 0. Clearing _mandatoryReward makes the next read roll a new box. The forced
        /// UpdateData rerolls the items before the HUD refresh and the same-frame save.
        /// </summary>
        private void OnNewDay(int days)
        {
            if (days == 1)
            {
                persistentData.data.dayIdx++;
                persistentData.data.dayIdx %= 5;
            }
            else
            {
                persistentData.data.dayIdx = 0;
            }

            _mandatoryReward = null;
            persistentData.data.acceptedByUser = false;
            
            UpdateData(true);

            presenter.UpdateHUD();
            
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }


	    private Data.Cost _mandatoryReward;
        private Data.Cost GetMandatoryReward()
        {
            if (_mandatoryReward != null) return _mandatoryReward;

            _mandatoryReward = GetCurrentDay().mandatoryBox.randomReward.reward;
            return _mandatoryReward;
        }

        /// <summary>
        /// Marks acceptance only if at least one slot is open. Closing while every slot is closed
        /// or null leaves the bonus available. The break limits the save and the GetDailyBonus
        /// event to one per call.
        /// </summary>
        public void OnCloseByUserClick()
        {
            foreach (var item in items)
            {
                if (item != null && !item.closed)
                {
                    persistentData.data.acceptedByUser = true;

                    //instantly save state
                    gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                    
                    StaticEvent<RankAchievementEvents.GetDailyBonus.Delegate>.Send();
                    break;
                }
            }
        }
        
        public bool IsAvailableByLevel()
        {
            return GetNearestLevel() != -1;
        }
        
        public bool IsAvailable()
        {
            // Available only from the first bonus level on, and only until the window was closed
            // with an open slot.
            if (!IsAvailableByLevel()) return false;
            if (persistentData.data.acceptedByUser) return false;

            return true;
        }
        
	    string IPersistent.propertyName { get { return "DailyBonus"; } }
	    Type IPersistent.propertyType { get {return typeof(PersistentData); } }

	    void IPersistent.InitDefaultData()
	    {
	    }

	    /// <summary>
	    /// Anything other than a boxed PersistentData is refused and reported as false.
	    /// </summary>
	    bool IPersistent.Deserialize(System.Object obj)
	    {
	        if (obj is PersistentData)
	        {
	            persistentData = (PersistentData)obj;
	            return true;
	        }
	        return false;
	    }

	    object IPersistent.Serialize()
	    {
	        return persistentData;
	    }

	    /// <summary>
	    /// Fresh data is set before loading, so earlier state does not survive a failed load.
	    /// </summary>
	    void IPersistent.OnPreLoad()
	    {        
            persistentData.data = new DailyBonusData();
	    }

	    /// <summary>
	    /// On failure, both the data and the slots are reset through Generate. On success, the
	    /// slots are left as they are.
	    /// </summary>
	    void IPersistent.OnLoaded(bool success)
	    {
	        if (success)
	        {
	        }
	        else
	        {
	            persistentData.data = new DailyBonusData();
                
                Generate();
	        }
	    }

	    void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
	    {
	    }

	    /// <summary>
	    /// A skipped load starts from the same fresh state as a failed one.
	    /// </summary>
	    void IPersistent.OnLoadSkipped()
	    {
	        Generate();
	    }
	}
}
