/*
 * A Unity component that creates the visitor-quest, daily-quest, tutorial and daily-bonus
 * subsystems in Awake. It routes their callbacks and global static events to reward payouts, save
 * scheduling, statistics, analytics and presenter refreshes, and it ticks registered timed quests
 * every frame. For saving and loading, the IPersistent members forward to the one subsystem
 * selected by persistentEnumeratorIdx, and IPersistentMulti.Reset and MoveNext step that cursor
 * through the four subsystems. Start and every callback use the presenter supplied through the
 * bridge subscription, and OnDestroy removes the subscriptions made in Awake and Start.
 */
using System;
using System.Collections.Generic;
using Data.Person;
using Data.Quests;
using Logic.Characters;
using Logic.Quests;
using Logic.Serialization;
using Presentation.Facades;
using UnityEngine;
using Bridge;
using Core;
using Core.Analytics;
using Logic.QuestsEvents;
using Logic.Statistics;

namespace Logic.Facades
{
	[AddComponentMenu("Kingdom/Presentation/Facades/Logic Quests")]
	[DisallowMultipleComponent]
	[BindBridgeInterface(typeof(PresentationQuests))]
	public class LogicQuests : BaseLogicFacade, IPersistent, IPersistentMulti
	{
		/// <summary>
		/// Assigned by the bridge subscription below; Start and all view refreshes dereference it.
		/// </summary>
		private PresentationQuests presenter;
		private StatisticsLogic statistics;
		private NextDayDetector nextDayDetector;

		public VisitorQuestsManager visitorQuests { get; private set; }
		public DailyQuestManager dailyQuests { get; private set; }
		public TutorManager tutorial { get; private set; }
		public DailyBonusLogic dailyBonus { get; private set; }

		/// <summary>
		/// Entry order fixes each subsystem's persistence slot: 0 visitorQuests, 1 dailyQuests, 2
		/// dailyBonus, 3 tutorial, so reordering changes which subsystem receives each slot's data.
		/// </summary>
		private IPersistent[] persistentInterfaces;
		/// <summary>
		/// Shared cursor for every IPersistent member; MoveNext keeps it between 0 and Length - 1.
		/// </summary>
		private int persistentEnumeratorIdx = 0;

		/// <summary>
		/// Resolved from the current subsystem, so walking the cursor yields a different name and
		/// type per slot.
		/// </summary>
		string IPersistent.propertyName
		{
			get { return persistentInterfaces[persistentEnumeratorIdx].propertyName; }
		}

		Type IPersistent.propertyType
		{
			get { return persistentInterfaces[persistentEnumeratorIdx].propertyType; }
		}

		[BindBridgeSubscribe]
		private void Subscribe(PresentationQuests presentationQuests)
		{
			presenter = presentationQuests;
		}

		private void Awake()
		{
			tutorial = new TutorManager(gameCore);
			visitorQuests = new VisitorQuestsManager(gameCore);
			dailyQuests = new DailyQuestManager(gameCore);

			dailyBonus = new DailyBonusLogic(gameCore);

			persistentInterfaces = new IPersistent[4] { visitorQuests, dailyQuests, dailyBonus, tutorial };

			nextDayDetector = new NextDayDetector();

			dailyQuests.OnQuestCompleted_Callback = OnDailyQuestCompleted;
			dailyQuests.OnQuestClaimed_Callback = OnDailyQuestClaimed;
			dailyQuests.OnTimeRunOut_Callback = OnDailyQuestTimerRunOut;

			visitorQuests.OnQuestCompleted_Callback = OnVisitorQuestCompleted;
			visitorQuests.OnQuestClaimed_Callback = OnVisitorQuestClaimed;

			statistics = gameCore.statistics;

			// These statistics events are how daily quests learn about exercise, stat and
			// quest-completion progress.
			statistics.OnStatisticsUpdated_EndExercise += dailyQuests.OnStatisticsUpdated_EndExercise;
			statistics.OnStatisticsUpdated_StatsUp += dailyQuests.OnStatisticsUpdated_StatsUp;
			statistics.OnStatisticsUpdated_QuestCompleted += dailyQuests.OnStatisticsUpdated_QuestCompleted;

			global::Core.EventSystem.StaticEvent<Characters.CharacterBirthEvent.Delegate, Person, bool, Data.Room.CharacterDestination>.Event += OnPersonBirthEvent;
			global::Core.EventSystem.StaticEvent<Characters.CharacterDeathEvent.Delegate, int>.Event += OnPersonDeathEvent;
			global::Core.EventSystem.StaticEvent<Characters.CharacterEnteredRoomEvent.Delegate, Person>.Event += OnCharacterEnteredRoomEvent;

			global::Core.EventSystem.StaticEvent<Player.DailyBonusClaimed.Delegate>.Event += dailyQuests.DailyBonusClaimed;

			global::Core.EventSystem.StaticEvent<QuestsEvents.SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += SubscribeTimeUpdate;
			global::Core.EventSystem.StaticEvent<QuestsEvents.UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += UnSubscribeTimeUpdate;
		}

		/// <summary>
		/// Filled and emptied only through the Subscribe/UnSubscribe time-update static events;
		/// Update ticks every entry.
		/// </summary>
		private List<IBaseQuestLogicTime> questTimers = new List<IBaseQuestLogicTime>();

		void Start()
		{
			presenter.visitorQuests.UpdateView();
			presenter.dailyQuests.UpdateContent();

			// Subscribed here rather than in Awake and removed at the end of OnDestroy.
			gameCore.advertisements.onRewardedVideoWatched += dailyQuests.VideoAdWatched;
		}

		private void OnDestroy()
		{
			visitorQuests.OnDestroy();

			statistics.OnDestroy();

			dailyBonus.Destroy();
			dailyBonus = null;

			tutorial.OnDestroy();
			tutorial = null;
			persistentInterfaces = null;

			// Removal works with fresh method-group delegates because delegate equality compares
			// target and method, and dailyQuests is still referenced at this point.
			statistics.OnStatisticsUpdated_EndExercise -= dailyQuests.OnStatisticsUpdated_EndExercise;
			statistics.OnStatisticsUpdated_StatsUp -= dailyQuests.OnStatisticsUpdated_StatsUp;
			statistics.OnStatisticsUpdated_QuestCompleted -= dailyQuests.OnStatisticsUpdated_QuestCompleted;

			global::Core.EventSystem.StaticEvent<Characters.CharacterBirthEvent.Delegate, Person, bool, Data.Room.CharacterDestination>.Event -= OnPersonBirthEvent;
			global::Core.EventSystem.StaticEvent<Characters.CharacterDeathEvent.Delegate, int>.Event -= OnPersonDeathEvent;
			global::Core.EventSystem.StaticEvent<Characters.CharacterEnteredRoomEvent.Delegate, Person>.Event -= OnCharacterEnteredRoomEvent;

			global::Core.EventSystem.StaticEvent<Player.DailyBonusClaimed.Delegate>.Event -= dailyQuests.DailyBonusClaimed;

			global::Core.EventSystem.StaticEvent<QuestsEvents.SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= SubscribeTimeUpdate;
			global::Core.EventSystem.StaticEvent<QuestsEvents.UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= UnSubscribeTimeUpdate;

			gameCore.advertisements.onRewardedVideoWatched -= dailyQuests.VideoAdWatched;
		}

		/// <summary>
		/// Matches by reference and logs instead of adding again, so a quest is ticked at most once
		/// per frame.
		/// </summary>
		private void SubscribeTimeUpdate(IBaseQuestLogicTime quest)
		{
			foreach (var baseQuestLogicTime in questTimers)
			{
				if (baseQuestLogicTime == quest)
				{
					UnityEngine.Debug.LogError("trying to add quest second time");
					return;
				}
			}

			questTimers.Add(quest);
		}

		/// <summary>
		/// Returning straight after Remove avoids continuing a foreach over a list it has just
		/// changed, which would throw; a quest that is not registered only logs an error.
		/// </summary>
		private void UnSubscribeTimeUpdate(IBaseQuestLogicTime quest)
		{
			foreach (var baseQuestLogicTime in questTimers)
			{
				if (baseQuestLogicTime == quest)
				{
					questTimers.Remove(baseQuestLogicTime);
					return;
				}
			}
			UnityEngine.Debug.LogError("Can't unsubscribe");
		}

		private void Update()
		{
			// An index loop re-reads Count on each pass, so changes to the list made during
			// UpdateTime do not throw as a foreach would.
			for (int i = 0; i < questTimers.Count; i++)
				questTimers[i].UpdateTime();
		}

		public VisitorQuestLogic NewVisitorQuest(VisitorQuestData visitorQuestData)
		{
			// Passes a fixed 0.5f and the player's current level to the generator.
			return visitorQuests.GenerateRandomQuest(visitorQuestData, 0.5f, playerProfile.level);
		}

		/// <summary>
		/// Coins and experience are paid for every daily quest; the DailyQuest subtype also grants
		/// resources sized from the same numbers.
		/// </summary>
		public void OnDailyQuestClaimed(BaseQuestLogic<Data.Quests.DailyQuestData> quest)
		{
			var dailyQuestLogic = quest as DailyQuestLogic;

			if (quest.reward.coins > 0)
			{
				playerProfile.AddCoins(quest.reward.coins, new Analytics.MoneyInfo("DailyQuest", "DailyQuest"), true);
			}
			if (quest.reward.experience > 0)
			{
				playerProfile.AddExperience(quest.reward.experience);
			}

			// Example: reward 50 coins and 20 experience gives 50 coins, 20 experience, 50 of
			// rewardResource and 20 of the repair resource.
			if (dailyQuestLogic.dailyQuestType == DailyQuestType.DailyQuest)
			{
				playerProfile.AddResource(dailyQuestLogic.rewardResource, dailyQuestLogic.reward.coins, new Analytics.MoneyInfo("DailyQuest", dailyQuestLogic.rewardResource.ToString()));
				playerProfile.AddResource(dailyQuestLogic.GetRepairResource(), dailyQuestLogic.reward.experience, new Analytics.MoneyInfo("DailyQuest", dailyQuestLogic.GetRepairResource().ToString()));
			}
			if (quest.type == QuestType.Daily)
				presenter.dailyQuests.UpdateContent();
			Sound.instance.Claim();
		}

		public void OnVisitorQuestClaimed(BaseQuestLogic<VisitorQuestData> quest)
		{
			// Coins are paid unless the reward is BecameSportsmen, whose coin value is not paid
			// out.
			if (quest.reward.coins > 0)
				if (quest.reward.rewardType != QuestRewardType.BecameSportsmen)
				{
					playerProfile.AddCoins(quest.reward.coins, new Analytics.MoneyInfo("ClientQuest", "ClientQuest"), true);
				}
			if (quest.reward.experience > 0)
			{
				playerProfile.AddExperience(quest.reward.experience);
			}
			// The visitor is looked up by visitorId and becomes a Sportsman_0 with the same
			// appearance and name.
			if (quest.reward.rewardType == QuestRewardType.BecameSportsmen)
			{
				Person person = gameCore.personManager.GetPerson(((VisitorQuestLogic)quest).visitorId);
				gameCore.sportsmen.CreateSportsman(SportsmanType.Sportsman_0, person.data.appearance, person.data.name);
			}
			if (quest.type == QuestType.Visitor)
				presenter.visitorQuests.UpdateView();

			Sound.instance.Claim();

			// Sent on every visitor claim, whatever the reward type.
			global::Core.EventSystem.StaticEvent<RankAchievementEvents.TrainVisitor.Delegate>.Send();
		}

		/// <summary>
		/// Completion forces a save this frame before recording the statistic and logging analytics
		/// with the player level.
		/// </summary>
		public void OnDailyQuestCompleted(BaseQuestLogic<DailyQuestData> quest)
		{
			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			statistics.OnQuestCompleted(quest.type);
			if (quest.type == QuestType.Daily)
				presenter.dailyQuests.UpdateContent();

			PersistentCore.instance.analytics.GameEvent("DailyQuestComplete", "Level", gameCore.playerProfile.level);
		}

		public void OnVisitorQuestCompleted(BaseQuestLogic<VisitorQuestData> quest)
		{
			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			statistics.OnQuestCompleted(quest.type);
			if (quest.type == QuestType.Visitor)
				presenter.visitorQuests.UpdateView();

			PersistentCore.instance.analytics.GameEvent("VisitorQuestComplete", "Level", gameCore.playerProfile.level);
		}

		/// <summary>
		/// Saves on expiry, but refreshes the daily view only when the quest is a DailyQuestLogic.
		/// </summary>
		public void OnDailyQuestTimerRunOut(BaseQuestLogic<DailyQuestData> quest)
		{
			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

			if (quest is DailyQuestLogic)
			{
				presenter.dailyQuests.UpdateContent();
			}
		}

		private void OnPersonBirthEvent(Person person, bool restored, Data.Room.CharacterDestination spawnDestination)
		{
			// Births restored from a save do not refresh the visitor view; new arrivals do.
			if (!restored)
			{
				presenter.visitorQuests.UpdateView();
			}
		}

		private void OnCharacterEnteredRoomEvent(Person person)
		{
			presenter.visitorQuests.UpdateView();
		}

		private void OnPersonDeathEvent(int id)
		{
			presenter.visitorQuests.UpdateView();
		}

		public VisitorQuestLogic GetVisitorQuest(int characterId)
		{
			return visitorQuests.GetVisitorQuest(characterId);
		}

		/// <summary>
		/// Unlike the other members, this does not forward to the current subsystem.
		/// </summary>
		void IPersistent.InitDefaultData()
		{
		}

		/// <summary>
		/// Delegates to whichever subsystem the cursor currently selects.
		/// </summary>
		bool IPersistent.Deserialize(object obj)
		{
			return persistentInterfaces[persistentEnumeratorIdx].Deserialize(obj);
		}

		object IPersistent.Serialize()
		{
			return persistentInterfaces[persistentEnumeratorIdx].Serialize();
		}

		void IPersistent.OnPreLoad()
		{
			persistentInterfaces[persistentEnumeratorIdx].OnPreLoad();
		}

		void IPersistent.OnLoaded(bool success)
		{
			persistentInterfaces[persistentEnumeratorIdx].OnLoaded(success);
		}

		void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
		{
			persistentInterfaces[persistentEnumeratorIdx].OnPostLoad(timePassedSinceSave);
			// After the last slot (tutorial, index 3) has post-loaded, the next-day detector runs
			// once with the elapsed time since the save.
			if (persistentEnumeratorIdx == persistentInterfaces.Length - 1)
			{
				nextDayDetector.OnPostLoad(timePassedSinceSave);
			}
		}

		void IPersistent.OnLoadSkipped()
		{
			persistentInterfaces[persistentEnumeratorIdx].OnLoadSkipped();
		}

		/// <summary>
		/// After Reset the cursor is 0; MoveNext returns true three times (moving to 1, 2, 3) and
		/// then false, so a caller that processes the current slot before each MoveNext visits all
		/// four subsystems.
		/// </summary>
		bool IPersistentMulti.MoveNext()
		{
			if (persistentEnumeratorIdx < persistentInterfaces.Length - 1)
			{
				persistentEnumeratorIdx++;
				return true;
			}
			else
				return false;
		}

		void IPersistentMulti.Reset()
		{
			persistentEnumeratorIdx = 0;
		}
	}
}
