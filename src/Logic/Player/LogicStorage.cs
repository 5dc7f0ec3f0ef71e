/*
 * Wraps the player's StorageData and keeps storage capacity: each resource type has a capacity
 * cost in the balance tables, and adds are checked against free capacity unless forced or
 * costless. A successful add or spend schedules a save on this frame, records analytics when info
 * is given, then notifies both the static StorageUpdatedEvent and the instance onStorageUpdated
 * event. The constructor relays LevelUpEvent through onLevelUp, so OnDestroy must run to
 * unsubscribe.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Analytics;
using Data;
using Data.PlayerProfile;
using Logic.Serialization;

namespace Logic.Player
{
	public class LogicStorage : BaseLogicNested
	{
		public event StorageUpdated     onStorageUpdated;
		/// <summary>
		/// Replaced wholesale by Reinit; every capacity and count property reads through it.
		/// </summary>
		private Data.PlayerProfile.StorageData data;

		public event System.Action<int> onLevelUp;

		public Presentation.PresentationStorage presenter { private get; set; }

		public int                                      countTotal => data.countTotal;
		public int                                      capacity => data.capacity;
		public string                                   capacityRatioStr => data.capacityRatioStr;
		public string                                   capacityNextRatioStr => data.capacityNextRatioStr;
		public float                                    capacityRatio => data.capacityRatio;
		public int                                      capacityNext => data.capacityNext;
		public List<StorageItemInfo>                    allItems => data.items;
		public bool                                     isFull { get { return capacity <= countTotal; } }
		/// <summary>
		/// Clamped at zero because forced or costless adds can push countTotal past capacity.
		/// </summary>
		public int                                      capacityAvailable { get { return System.Math.Max(capacity - countTotal, 0); } }
		public Cost                                     capacityUpgradeCost => data.capacityUpgradeCost;
		public bool                                     canUpgrade => data.canUpgrade;

		public LogicStorage(Logic.Core.IGameCore gameCore, StorageData data) : base(gameCore)
		{
			this.data = data;

			// The static event holds this handler, and so this instance, until OnDestroy removes
			// it.
			LevelUpEvent.Event += OnLevelUp;
		}

		public void OnDestroy()
		{
			LevelUpEvent.Event -= OnLevelUp;
		}

		private void OnLevelUp(int level)
		{
			onLevelUp?.Invoke(level);
		}

		public bool IsAvailable()
		{
			// The storage unlocks at player level 5.
			return gameCore.playerProfile.level >= 5;
		}

		public void Reinit (StorageData data)
		{
			// Only swaps the data and raises no update, so a caller that needs listeners refreshed
			// can follow with PostInit.
			this.data = data;
		}

		public void PostInit ()
		{
			// Pushes the current state to listeners without changing anything, for use once
			// handlers are attached.
			onStorageUpdated?.Invoke(countTotal, capacity, capacityRatio, data.haveNewItem);
		}

		public bool CanAcceptResourcesCompletely(Dictionary<ResourceType, int> requiredResources)
		{
			// Sums value times capacity cost, for example 3 units at cost 2 plus 1 unit at cost 0
			// gives 6, then compares that with free capacity; an empty request still fails when
			// the storage is already over capacity, because free capacity is then negative.
			var totalCapacityCost = 0;
			foreach (var requiredResource in requiredResources)
            {
				// One unknown or disabled resource rejects the whole request.
				if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(requiredResource.Key, out var resourceBalance) || resourceBalance.disabled)
				{
					UnityEngine.Debug.LogWarningFormat("Cannot accept resource to storage: {0}, balance data inavailable or resource is disabled.", requiredResource.Key);
					return false;
				}
				totalCapacityCost += requiredResource.Value * resourceBalance.capacityCost;
            }
			var freeCapacity = capacity - countTotal;
			return totalCapacityCost <= freeCapacity;
		}

		public bool AddResource (ResourceType id, int value, bool force, Analytics.MoneyInfo info)
		{
			// Zero returns success before the balance lookup, so it succeeds even for unknown
			// resources, with no save or event.
			if (value == 0)
				return true;

			if (!DataTables.instance.balanceData.Storage.Resources.TryGetValue(id, out var resourceBalance) || resourceBalance.disabled)
			{
				UnityEngine.Debug.LogErrorFormat("Trying to add wrong resource to storage: {0}, balance data inavailable or resource is disabled.", id);
				return false;
			}

			// Forced or zero-cost resources skip the capacity check, so the stored total may end
			// above capacity.
			if (force || resourceBalance.capacityCost == 0)
			{
				data.Add(id, value);
			}
			else
			{
				// A full storage rejects the add, so nothing is saved, reported or sent.
				if (isFull) return false;

				var availableCapacity = capacity - countTotal;
				var toAddCapacity	  = value * resourceBalance.capacityCost;
				if (toAddCapacity <= availableCapacity)
					data.Add(id, value);
				else
				{
					// Adds only what fits, for example 7 free capacity at cost 2 adds 3 items, and
					// analytics get that count; when not one item fits, nothing is added.
					value = UnityEngine.Mathf.FloorToInt(availableCapacity * (1f / resourceBalance.capacityCost));
					if (value == 0) return false;
					data.Add(id, value);
					UnityEngine.Debug.LogWarning("Added resource partially");
				}
			}

			// The add has happened by now, whole or partial, so the save, analytics and both
			// notifications follow every success.
			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

			if (info != null)
				PersistentCore.instance.analytics.AddMoneyEvent(resourceBalance.category, value, info.itemType, info.itemId);

			StorageUpdatedEvent.Send(countTotal, capacity, capacityRatio);
			onStorageUpdated?.Invoke(countTotal, capacity, capacityRatio, data.haveNewItem);
			
			return true;
		}
		
		public bool CanSpendResources(Dictionary<ResourceType, int> resources)
		{
			foreach(var resourceCost in resources)
			{
				var countInStock = GetResourcesCount(resourceCost.Key);
				if (resourceCost.Value > countInStock) return false;
			}
			return true;
		}

		public bool SpendResource(ResourceType id, Analytics.MoneyInfo info = null, int count = 1, bool force = false, bool buyWithConversion = false)
		{
			var analyticsStringRealName		= id == ResourceType.Platinum ? "Platinum" : "GameRes";
			var analyticsStringConvertedName= id == ResourceType.Platinum ? "Platinum" : "GameRes";

			// A resource with no entry fails the spend, but when buyWithConversion is set and info
			// is given the analytics spend is still recorded.
			if (!data.resources.ContainsKey(id))
			{
				if (buyWithConversion && info != null)
					PersistentCore.instance.analytics.SpendMoneyEvent(analyticsStringConvertedName, count, info.itemType, info.itemId);
				return false;
			}
			var storageCount = data.resources[id];

			var needCount = count;
			// force lets the spend exceed stock, for example 2 in stock and count 5 gives -3.
			if (storageCount < needCount && !force) return false;

			data.resources[id] = storageCount - needCount;
			// Entries at or below zero are removed, so the forced case above leaves no entry at
			// all.
			if (data.resources[id] <= 0) data.resources.Remove(id);

			var analyticsString = !buyWithConversion ? analyticsStringRealName : analyticsStringConvertedName;

			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

			// Analytics gets the requested count, even when force spent more than was in stock.
			if (info != null)
				PersistentCore.instance.analytics.SpendMoneyEvent(analyticsString, count, info.itemType, info.itemId);

			StorageUpdatedEvent.Send(countTotal, capacity, capacityRatio);
			onStorageUpdated?.Invoke(countTotal, capacity, capacityRatio, data.haveNewItem);

			return true;
		}
		public Cost GetExtraBucksPrice(Cost cost, List<ResourceType> lackingRes, bool includeCoins = true)
		{
			// Prices only what is missing: short resources convert to bucks, a coin shortfall
			// converts for ResourcesAndCoins costs, a BucksOnly cost adds its own value, and the
			// result is a BucksOnly cost.
			var bucks = 0;

			foreach (var resourceCost in cost.resources)
			{
				var resId = resourceCost.Key;
				var resCost = resourceCost.Value;
				var countInStock = GetResourcesCount(resId);
				var count = resCost - countInStock;
				if (count > 0)
				{
					// A matching sport resource adds its bucks value once, whatever the shortfall;
					// other resources cost their unit price times the shortfall, so 5 needed with
					// 2 in stock multiplies the price by 3.
					var sportResData = DataTables.instance.sportResources.FirstOrDefault(r => r.id == resId);
					if (sportResData != null)
					{
						bucks += sportResData.bucks;
					}
					else
					{
						bucks += Cost.ResourcePriceInFitbucks(resId) * count;
					}
					// The list is only appended to, never cleared; pass null to skip collecting.
					if (lackingRes != null) lackingRes.Add(resourceCost.Key);
				}
			}

			// adding coins
			if (cost.type == Cost.CostType.ResourcesAndCoins)
			{
				if (includeCoins)
				{
				if (cost.value > gameCore.playerProfile.coins)
				{
					var coinsToBuy = cost.value - gameCore.playerProfile.coins;
					bucks += Cost.CoinsToFitBucks(coinsToBuy);
				}
			}
			}
			if (cost.type == Cost.CostType.BucksOnly) bucks += cost.value;

			return new Cost(Cost.CostType.BucksOnly, bucks, 0);
		}

		public Dictionary<ResourceType, int> GetResourcesShortage(Dictionary<ResourceType, int> requiredResources)
		{
			// Keeps only resources below the requirement, mapped to the missing amount: 10
			// required with 4 in stock gives 6, an absent resource gives the full 10, and an empty
			// result means nothing is short.
			return
				requiredResources
				.Where(requiredResource => !data.resources.ContainsKey(requiredResource.Key) || data.resources[requiredResource.Key] < requiredResource.Value)
				.Select(requiredResource => new KeyValuePair<ResourceType, int>(requiredResource.Key, !data.resources.ContainsKey(requiredResource.Key) ? requiredResource.Value : requiredResource.Value - data.resources[requiredResource.Key]))
				.ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		public int GetResourcesCount(ResourceType type)
		{
			return data.GetResourcesCount(type);
		}

		public void BuyNextUpgrade ()
		{
			var cost = capacityUpgradeCost;

			// Money is spent first; only on success does the capacity index advance and the
			// presenter, which must already be set, get the old and new capacity and then a full
			// update.
			if(gameCore.playerProfile.SpendMoney(cost, new Analytics.MoneyInfo("Storage", "Storage"), true))
			{
				IncreaseCapacity();

				presenter.OnStorageUpgraded (data.capacityOld, data.capacity);
				presenter.OnStorageUpdated (countTotal, capacity, capacityRatio, data.haveNewItem);

				var eventParameters = new GameEventParam[]
				{
					new GameEventParam("Level", gameCore.playerProfile.level),
					new GameEventParam("Capacity", capacity)
				};

				PersistentCore.instance.analytics.GameEvent("IncreaseStorage", eventParameters);
			}
		}

		private void IncreaseCapacity ()
		{
			// Guarded so the index moves only while data allows an upgrade; otherwise just an
			// error is logged.
			if (canUpgrade)
			{
				data.capacityIdx++;
			}
			else
			{
				UnityEngine.Debug.LogError("Can't upgrade storage");
			}
		}

		public void OnWinStorageOpen()
		{
			// Clears the new-item flag that each storage update passes to listeners.
			data.haveNewItem = false;
		}

		public void ShowUpgradeWindow()
		{
			presenter.ShowUpgradeStorageWindow();
		}

		public void CheckDataIntegrity()
		{
			data.CheckDataIntegrity();
		}
	}
}
