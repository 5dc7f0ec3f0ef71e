using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core;
using Core.Analytics;
using Core.EventSystem;
using Data;
using Data.Person;
using Data.PlayerProfile;
using Data.Room;
using Logic;
using Logic.Core;
using Logic.Facades.LaneQuest;
using Logic.Quests;
using Logic.QuestsEvents;
using Logic.RankAchievementEvents;
using Logic.Rooms;
using Logic.Serialization;
using Presentation.Facades;
using UnityEngine;
using UnityEngine.Events;

namespace Logic.Facades
{
	[BindBridgeInterface(typeof(SportLaneQuestPresenter))]
	[AddComponentMenu("Kingdom/Logic/Facades/Sport Lane Quest")]
	public class SportLaneQuestLogic : BaseLogicFacade, IPersistent
	{
		private SportLaneQuestPresenter presenter;

		private LaneQuestManager questManagerInstance;

		private Cost _sequenceReward;

		private IEnumerator destroyRewardJob;

		/// <summary>
		/// Created lazily on first access, so gameCore must be set by the time anything touches it.
		/// </summary>
		private LaneQuestManager questManager
		{
			get
			{
				LaneQuestManager result;
				if ((result = this.questManagerInstance) == null)
				{
					result = (this.questManagerInstance = new LaneQuestManager(this.gameCore));
				}
				return result;
			}
		}

		public event Action onQuestsUpdated;

		public event Action<string, RoomData, IRoomSetupDataInfo> onRoomSizeUpdated;

		public event Action OnExerciseFinish
		{
			add
			{
				this.gameCore.sportsmanTraining.OnExerciseFinish += value;
			}
			remove
			{
				this.gameCore.sportsmanTraining.OnExerciseFinish -= value;
			}
		}

		public bool isClubInEditMode
		{
			get
			{
				return this.gameCore.equipmentManager.isInEditMode;
			}
		}

		public bool isTutorialQuest
		{
			get
			{
				return this.questManager.isCurrentQuestTutorial;
			}
		}

		public LogicSportsmen sportsmanManager
		{
			get
			{
				return this.gameCore.personManager.sportsmen;
			}
		}

		public LaneQuestLogic currentLaneQuest
		{
			get
			{
				return this.questManager.GetCurrentLaneQuest();
			}
		}

		/// <summary>
		/// True only once the sport club room has an expand stage above zero.
		/// </summary>
		public bool canUseMyFeature
		{
			get
			{
				int roomExpandStage = this.gameCore.roomManager.GetRoomExpandStage(this.gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub));
				return roomExpandStage > 0;
			}
		}

		public LogicSportAgency sportAgencyLogic
		{
			get
			{
				return this.gameCore.sportAgency;
			}
		}

		public string propertyName
		{
			get
			{
				return this.propertyType.Name;
			}
		}

		public Type propertyType
		{
			get
			{
				return typeof(LaneQuestManager.LaneQuestPersistentData);
			}
		}

		public bool isLaneQuestTutorialRunning
		{
			get
			{
				return this.gameCore.quests.tutorial.IsTutorialRunning<TutorSequenceLaneQuests>();
			}
		}

		public float progress
		{
			get
			{
				return this.GetProgress();
			}
		}

		private List<SingleSportLaneQuest> quests
		{
			get
			{
				return this.currentLaneQuest.GetQuestList();
			}
		}

		public Cost sequenceReward
		{
			get
			{
				return this._sequenceReward;
			}
		}

		private void Start()
		{
			// Adds the event's current delegate value, not a link to it, so handlers added to
			// onRoomSizeUpdated after Start are never called from this static event.
			StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event += this.onRoomSizeUpdated;
			this.questManager.onQuestsUpdated.AddListener(delegate
			{
				if (this.onQuestsUpdated != null)
				{
					this.onQuestsUpdated();
				}
			});
		}

		private void OnDestroy()
		{
			StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Event -= this.onRoomSizeUpdated;
			this.presenter = null;
		}

		[BindBridgeSubscribe]
		private void Subscribe(SportLaneQuestPresenter presenter)
		{
			this.presenter = presenter;
		}

		/// <summary>
		/// Does nothing if a removal is already pending or no sequence reward exists, so repeat
		/// calls do not restart the countdown.
		/// </summary>
		public void DestroyRewardInSeconds(float seconds)
		{
			if (this.destroyRewardJob != null)
			{
				return;
			}
			if (this._sequenceReward == null)
			{
				return;
			}
			this.destroyRewardJob = this.DestroyRewardJob(seconds);
			base.StartCoroutine(this.destroyRewardJob);
		}

		public void ResetSequenceReward()
		{
			this._sequenceReward = null;
		}

		public void GenerateSequenceReward()
		{
			this._sequenceReward = this.GetRandomSequenceReward();
			if (this._sequenceReward != null)
				this.playerProfile.AddReward(this._sequenceReward, new Analytics.MoneyInfo("LaneQuest", "SequenceReward"), false);
		}

		/// <summary>
		/// Sums the shortfall over all objectives, with each term clamped at 0 so a surplus of one
		/// type cannot offset a deficit of another. Example: goals 3 and 2 with 5 and 0 available
		/// give 0 + 2 = 2.
		/// </summary>
		public int GetNeededSportsmensCount(SingleSportLaneQuest quest)
		{
			return Enumerable.Sum<SportObjectiveLogic<SportObjectiveData>>(quest.objectives, (SportObjectiveLogic<SportObjectiveData> o) => Mathf.Max(0, o.iterationsGoal - this.sportsmanManager.GetSportsmanCount(o.sportsmanType, null, new PersonState[]
			{
				PersonState.Idle,
				PersonState.Entering,
				PersonState.ExerciseComplete
			})));
		}

		/// <summary>
		/// Checks run in order: the quest exists, enough sportsmen are present, then storage can
		/// hold the resource rewards. Each failure throws before anything changes.
		/// </summary>
		public void Claim(int questIndex)
		{
			SingleSportLaneQuest quest = this.currentLaneQuest.GetQuest(questIndex);
			if (quest == null)
			{
				throw new NullReferenceException();
			}
			int neededSportsmensCount = this.GetNeededSportsmensCount(quest);
			if (neededSportsmensCount > 0)
			{
				throw new NeedMoreSportsmensException();
			}
			// ToDictionary throws if two resource rewards share an itemId.
			Dictionary<ResourceType, int> dictionary = (from r in quest.rewards
			where r.rewardType == SportQuestRewardType.Resource
			select r).ToDictionary((SportQuestReward r) => r.itemId, (SportQuestReward r) => r.count);
			if (dictionary != null && dictionary.Count > 0 && !this.gameCore.playerProfile.storage.CanAcceptResourcesCompletely(dictionary))
			{
				throw new NeedMoreStorageException();
			}
			this.ClaimReward(quest);
		}

		/// <summary>
		/// Pays for the missing sportsmen at 10 premium currency each, then claims. Example: 3
		/// missing costs 30. With none missing the price is 0.
		/// </summary>
		public void BuyCompleteAndClaim(int questIndex)
		{
			SingleSportLaneQuest quest = this.currentLaneQuest.GetQuest(questIndex);
			if (quest == null)
			{
				throw new NullReferenceException();
			}
			int neededSportsmensCount = this.GetNeededSportsmensCount(quest);
			int price = neededSportsmensCount * 10;
			if (price > this.playerProfile.fitBucks)
			{
				throw new NeedMoreBucksException();
			}
			Dictionary<ResourceType, int> dictionary = (from r in quest.rewards
			where r.rewardType == SportQuestRewardType.Resource
			select r).ToDictionary((SportQuestReward r) => r.itemId, (SportQuestReward r) => r.count);
			// The storage check runs before the money is spent, so a full storage never charges
			// the player.
			if (dictionary != null && dictionary.Count > 0 && !this.gameCore.playerProfile.storage.CanAcceptResourcesCompletely(dictionary))
			{
				this.gameCore.playerProfile.storage.ShowUpgradeWindow();
				throw new NeedMoreStorageException();
			}
			Analytics.MoneyInfo info = new Analytics.MoneyInfo("LaneQuest", quest.questTypeId);
			this.playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, price, 0), info, false);
			this.ClaimReward(quest);
		}

		public void AddRandomNeededSportsman(SingleSportLaneQuest quest, LogicSportsmen manager)
		{
			SportObjectiveLogic<SportObjectiveData> sportObjectiveLogic = null;
			if (quest != null && quest.objectives != null)
			{
				foreach (SportObjectiveLogic<SportObjectiveData> current in quest.objectives)
				{
					int sportsmanCount = manager.GetSportsmanCount(current.sportsmanType, this.gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub), new PersonState[]
					{
						PersonState.Idle,
						PersonState.Entering,
						PersonState.ExerciseComplete
					});
					// Picks the first objective whose club sportsmen count is below its goal.
					if (sportsmanCount - current.iterationsGoal < 0)
					{
						sportObjectiveLogic = current;
						break;
					}
				}
			}
			if (sportObjectiveLogic == null)
			{
				return;
			}
			this.gameCore.personManager.sportsmen.CreateSportsman(sportObjectiveLogic.sportsmanType, PersonAppearance.Gender.Female, new Analytics.MoneyInfo("", ""), null, true);
		}

		public bool SkipCooldown()
		{
			Cost skipCooldownCost = this.GetSkipCooldownCost();
			if (this.playerProfile.SpendMoney(skipCooldownCost, new Analytics.MoneyInfo("LaneQuest", "SkipCooldown"), false))
			{
				// Skipping advances the quest timers by the full remaining span of the current
				// state timer.
				this.questManager.PushTimer(this.questManager.GetCurrentLaneQuest().currentStateTimer.timeSpan);
				return true;
			}
			return false;
		}

		public Cost GetSkipCooldownCost()
		{
			int skipCost = DynamicPrice.GetSkipCost((int)this.questManager.GetCurrentLaneQuest().currentStateTimer.secondsToFinish);
			return new Cost(Cost.CostType.BucksOnly, skipCost, 0);
		}

		public void FinishCooldownStateIfCan()
		{
			this.questManager.FinishCooldownStateIfCan();
		}

		public void SetAutoFinishCooldownCondition(Func<bool> condition)
		{
			this.questManager.canAutoFinishCooldown = condition;
		}

		public void StartTutorQuest()
		{
			this.questManager.StartTutorialQuest();
		}

		void IPersistent.InitDefaultData()
		{
		}

		/// <summary>
		/// A null object counts as a successful load with nothing to restore. Any other type is
		/// rejected.
		/// </summary>
		bool IPersistent.Deserialize(object obj)
		{
			if (obj == null)
			{
				return true;
			}
			if (!(obj is LaneQuestManager.LaneQuestPersistentData))
			{
				return false;
			}
			this.questManager.RestoreData((LaneQuestManager.LaneQuestPersistentData)obj);
			return true;
		}

		object IPersistent.Serialize()
		{
			return this.questManager.GetPersistentData();
		}

		void IPersistent.OnPreLoad()
		{
		}

		void IPersistent.OnLoaded(bool success)
		{
		}

		/// <summary>
		/// Time spent away from the game is applied to the quest timers after load.
		/// </summary>
		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
		{
			this.questManager.PushTimer(timePassedSinceSave);
		}

		void IPersistent.OnLoadSkipped()
		{
		}

		/// <summary>
		/// Removes the objective sportsmen, grants each reward, then marks the quest complete and
		/// claimed. The claimed event sends the index the quest had before claiming.
		/// </summary>
		private void ClaimReward(SingleSportLaneQuest quest)
		{
			foreach (SportObjectiveLogic<SportObjectiveData> current in quest.objectives)
			{
				this.sportsmanManager.RemoveSportsmen(current.sportsmanType, current.iterationsGoal, new Analytics.MoneyInfo("LaneQuest", current.sportsmanType.ToString()));
			}
			Analytics.MoneyInfo info = new Analytics.MoneyInfo("LaneQuest", quest.questTypeId);
			foreach (SportQuestReward reward in quest.rewards)
			{
				switch (reward.rewardType)
				{
				case SportQuestRewardType.Coin:
					this.playerProfile.AddCoins(reward.count, info, false, false);
					continue;
				case SportQuestRewardType.Resource:
					this.playerProfile.AddResource(reward.itemId, reward.count, info, true);
					continue;
				case SportQuestRewardType.Experience:
					this.playerProfile.AddExperience(reward.count, false);
					continue;
				case SportQuestRewardType.FitPoints:
					this.playerProfile.AddFitPoints(reward.count);
					continue;
				case SportQuestRewardType.Fitbucks:
					this.playerProfile.AddFitBucks(reward.count, new Analytics.MoneyInfo("LaneQuest", "Reward"), false, false);
					continue;
				}
				// Reached only for reward types not handled above; the reward is skipped.
				Debug.LogError("Error RewardType " + reward.rewardType);
			}
			LaneQuestLogic laneQuest = this.currentLaneQuest;
			int index = this.currentLaneQuest.GetQuestList().IndexOf(quest);
			quest.ForceComplete();
			quest.Claim();
			StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>.Send(laneQuest, index);
			PersistentCore.instance.analytics.GameEvent("SportLaneQuestComplete");
			StaticEvent<CompleteLaneQuest.Delegate>.Send();
		}

		/// <summary>
		/// Returns null when there are no quests. Otherwise it gives, with even odds, premium
		/// currency or platinum equal to the quest count. Example: 4 quests give 4 of one.
		/// </summary>
		private Cost GetRandomSequenceReward()
		{
			int count = this.quests.Count;
			if (count <= 0)
			{
				return null;
			}
			Cost cost = new Cost();
			if (UnityEngine.Random.value >= 0.5f)
			{
				cost.type = Cost.CostType.BucksOnly;
				cost.value = count;
			}
			else
			{
				cost.type = Cost.CostType.ResourcesOnly;
				cost.AddResource(ResourceType.Platinum, count);
			}
			return cost;
		}

		private float GetProgress()
		{
			int total = Enumerable.Count<SingleSportLaneQuest>(this.quests);
			// An empty list logs an error and reports full progress (1), so there is no division
			// by zero.
			int claimed = Enumerable.Count<SingleSportLaneQuest>(this.quests, (SingleSportLaneQuest q) => q.claimed);
			if (total == 0)
			{
				Debug.LogError("SportLaneQuestLogic::GetProgress total quests count == 0");
				return 1f;
			}
			return (float)claimed / (float)total;
		}

		/// <summary>
		/// Calls presenter before the null check, so it assumes Subscribe has already run.
		/// </summary>
		private IEnumerator DestroyRewardJob(float seconds)
		{
			this.presenter.TakeRewardFX(seconds);
			yield return new WaitForSeconds(seconds);
			this.destroyRewardJob = null;
			this._sequenceReward = null;
			if (this.presenter != null)
			{
				this.presenter.UpdateReward();
			}
		}
	}
}
