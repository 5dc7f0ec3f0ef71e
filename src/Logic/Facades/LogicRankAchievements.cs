/*
 * Tracks the achievement tasks of the player's current rank and pays their rewards. Tasks are
 * built from the table rows whose rank equals the saved current rank, then wrapped in
 * LogicRankAchievementsTask objects that share the saved task data, so progress added through the
 * wrappers lands in the save. Game events, statistics, ads, time quests and coin gains feed
 * AddProgress, while Update polls the claimable count once a second for the HUD button. Claiming a
 * task pays bucks; once all are claimed, OnClaimLevelUp pays the rank reward, advances currentRank
 * and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core.Analytics;
using Core.EventSystem;
using Data;
using Data.Person;
using Data.Quests;
using Logic.Characters;
using Logic.Facades.Interfaces.PlayerProfile;
using Logic.Player;
using Logic.Serialization;
using Presentation.Facades;
using UnityEngine;

namespace Logic.Facades
{
    /// <summary>
    /// Rank achievements: the tasks of the current rank (from the rankAchievements table), their
    /// progress, the bucks each one pays when claimed, and the rank reward once all are claimed.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Facades/Logic Rank Achievements")]
    [DisallowMultipleComponent]
    [BindBridgeInterface(typeof(PresentationRankAchievements))]
    public class LogicRankAchievements : BaseLogicFacade, IPersistent
    {
        PresentationRankAchievements presenter;
        /// <summary>
        /// tasks_ wraps the same RankAchievementsTaskData objects as this field, so both must be
        /// rebuilt together through BuildTasksOfCurrentRank or WrapTasks. After Deserialize
        /// replaces this field, tasks_ still points at the previous data until OnLoaded rewraps it.
        /// </summary>
        RankAchievementsData persistentData;
        List<LogicRankAchievementsTask> tasks_ = new List<LogicRankAchievementsTask>();

        ILogicPlayerProfile profileEvents;
        /// <summary>
        /// Seconds left until Update next counts claimable tasks; it starts at 0, so the first
        /// Update does the count.
        /// </summary>
        float counterRefreshTime;
        /// <summary>
        /// Claimable count last reported; -1 makes the first count always differ, so the first
        /// Update calls UpdateBtn even when nothing is claimable.
        /// </summary>
        int lastClaimableCount = -1;

        public List<LogicRankAchievementsTask> tasks { get { return tasks_; } }

        public int currentRank { get { return persistentData.currentRank; } }

        /// <summary>
        /// Part of the current rank's tasks already claimed, 0..1.
        /// </summary>
        public float completedRatio
        {
            // Example: 4 tasks with 3 claimed gives 0.75; a rank with no tasks reports 0 instead
            // of dividing by zero.
            get { return tasks_.Count > 0 ? (float)tasks_.Count(t => t.claimed) / tasks_.Count : 0f; }
        }

        public string rankName
        {
            get
            {
                RankReward rankReward;
                // A missing rankReward table or a rank absent from it gives an empty name.
                if (DataTables.instance.rankReward != null && DataTables.instance.rankReward.TryGetValue(currentRank, out rankReward))
                    return Loc.Get(rankReward.name);
                return string.Empty;
            }
        }

        bool allClaimed
        {
            // A rank with no tasks never counts as all claimed, so neither the level-up window nor
            // OnClaimLevelUp can move past an empty rank.
            get { return tasks_.Count > 0 && tasks_.All(t => t.claimed); }
        }

        [BindBridgeSubscribe]
        void Subscribe(PresentationRankAchievements presenter)
        {
            this.presenter = presenter;
        }

        [BindBridgeUnsubscribe]
        void Unsubscribe(PresentationRankAchievements presenter)
        {
            this.presenter = null;
        }

        void Awake()
        {
            // Default data is built here, so the facade has tasks even if no load step runs.
            InitDefaultData();

            // Static events are subscribed here and removed in OnDestroy; each one adds a single
            // step of its matching type.
            RankAchievementEvents.TrainVisitor.Event += OnTrainVisitor;
            RankAchievementEvents.BuySportResource.Event += OnBuySportResource;
            RankAchievementEvents.CompleteLaneQuest.Event += OnCompleteLaneQuest;
            RankAchievementEvents.GetDailyBonus.Event += OnGetDailyBonus;
            SportsmanTypeChangedEvent.Event += OnSportsmanTypeChanged;
        }

        void Start()
        {
            // The gameCore services are hooked in Start, and each is null-checked; OnDestroy
            // removes the same handlers with the same checks.
            if (gameCore.statistics != null)
                gameCore.statistics.OnStatisticsUpdated_QuestCompleted += OnQuestCompleted;
            if (gameCore.advertisements != null)
                gameCore.advertisements.onRewardedVideoWatched += OnRewardedVideoWatched;
            if (gameCore.sportTimeQuest != null)
                gameCore.sportTimeQuest.onQuestCompleted += OnCompleteTimeQuest;
            // The profile is taken from a component on the same GameObject and kept, so OnDestroy
            // unsubscribes from that same instance.
            profileEvents = GetComponent<ILogicPlayerProfile>();
            if (profileEvents != null)
                profileEvents.onAddCoinsEvent += OnAddCoins;
        }

        void OnDestroy()
        {
            RankAchievementEvents.TrainVisitor.Event -= OnTrainVisitor;
            RankAchievementEvents.BuySportResource.Event -= OnBuySportResource;
            RankAchievementEvents.CompleteLaneQuest.Event -= OnCompleteLaneQuest;
            RankAchievementEvents.GetDailyBonus.Event -= OnGetDailyBonus;
            SportsmanTypeChangedEvent.Event -= OnSportsmanTypeChanged;

            if (gameCore != null)
            {
                if (gameCore.statistics != null)
                    gameCore.statistics.OnStatisticsUpdated_QuestCompleted -= OnQuestCompleted;
                if (gameCore.advertisements != null)
                    gameCore.advertisements.onRewardedVideoWatched -= OnRewardedVideoWatched;
                if (gameCore.sportTimeQuest != null)
                    gameCore.sportTimeQuest.onQuestCompleted -= OnCompleteTimeQuest;
            }
            if (profileEvents != null)
                profileEvents.onAddCoinsEvent -= OnAddCoins;
        }

        /// <summary>
        /// Level tasks follow the live game (level, style, equipment…): once a second the HUD
        /// button is refreshed when the number of claimable tasks changed.
        /// </summary>
        void Update()
        {
            // This one-second throttle keeps the task count from running every frame, and the
            // button is refreshed only when the count changed.
            counterRefreshTime -= Time.deltaTime;
            if (counterRefreshTime > 0f)
                return;
            counterRefreshTime = 1f;

            int claimable = tasks_.Count(t => t.completed && !t.claimed);
            if (claimable != lastClaimableCount)
            {
                lastClaimableCount = claimable;
                if (presenter != null)
                    presenter.UpdateBtn();
            }
        }

        /// <summary>
        /// The HUD button shows while the current rank has tasks and no tutorial runs.
        /// </summary>
        public bool isVisibleBtnHUD()
        {
            return tasks_.Count > 0 && !isAnyTutorialRunning;
        }

        /// <summary>
        /// Claims a completed task once: pays its reward; when it was the rank's last task the rank
        /// level-up window is shown.
        /// </summary>
        public void OnClaim(int idx)
        {
            // Out-of-range indexes, unfinished tasks and already claimed ones are ignored, so
            // repeated clicks pay at most once.
            if (idx < 0 || idx >= tasks_.Count)
                return;

            LogicRankAchievementsTask task = tasks_[idx];
            if (!task.completed || task.claimed)
                return;

            // The flag is set on the shared task data so it is saved, and the save is scheduled
            // for this frame, whereas progress changes use SaveSoon.
            task.data.claimed = true;
            if (task.reward > 0)
                playerProfile.AddFitBucks(task.reward, new Analytics.MoneyInfo("RankAchievement", task.type.ToString()));
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            RefreshPresenter();

            // The window offers the rank reward and the next rank number; the reward itself is
            // paid only by OnClaimLevelUp.
            if (allClaimed && presenter != null)
                presenter.RankLevelUp(GetRankReward(currentRank), currentRank + 1);
        }

        /// <summary>
        /// With every task of the rank claimed: pays the rank reward and moves to the next rank's
        /// tasks.
        /// </summary>
        public void OnClaimLevelUp()
        {
            if (!allClaimed)
                return;

            // The reward is read before currentRank is increased: at rank 2, the rank 2 reward is
            // paid and then the rank 3 tasks are built.
            int reward = GetRankReward(currentRank);
            if (reward > 0)
                playerProfile.AddFitBucks(reward, new Analytics.MoneyInfo("RankAchievement", "Rank " + currentRank));

            // If the table has no rows for the new rank, the list comes out empty; OnLoaded builds
            // it again after a later load.
            persistentData.currentRank += 1;
            BuildTasksOfCurrentRank();
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

            // Logged after the increase, so it reports the rank just reached.
            global::Core.PersistentCore.instance.analytics.GameEvent("RankUp", "Rank", currentRank);
            RefreshPresenter();
        }

        /// <summary>
        /// A task found claimed but not completed gets its steps filled up to the goal.
        /// </summary>
        public void FakeCompleteTask(int idx)
        {
            if (idx < 0 || idx >= tasks_.Count)
                return;
            // Adds the full goal as steps whatever the current progress; it neither claims the
            // task nor refreshes the presenter.
            RankAchievementsTaskData data = tasks_[idx].data;
            data.CompleteSteps(data.task.goal);
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        /// <summary>
        /// Adds steps to the unclaimed counting tasks of the type.
        /// </summary>
        public void AddProgress(RankAchievementType type, int steps)
        {
            bool changed = false;
            foreach (LogicRankAchievementsTask task in tasks_)
            {
                // Only unclaimed Iteration tasks take steps, and every matching task gets them, so
                // two tasks of one type both advance.
                if (task.type == type && task.data.type == RankAchievementsTaskData.TaskType.Iteration && !task.claimed)
                {
                    task.data.CompleteSteps(steps);
                    changed = true;
                }
            }

            if (changed)
            {
                // Progress is saved with SaveSoon, unlike claims, which save on this frame.
                gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
                RefreshPresenter();
            }
        }

        /// <summary>
        /// A missing table or rank gives 0, and OnClaimLevelUp then pays nothing.
        /// </summary>
        static int GetRankReward(int rank)
        {
            RankReward rankReward;
            if (DataTables.instance.rankReward != null && DataTables.instance.rankReward.TryGetValue(rank, out rankReward))
                return rankReward.reward;
            return 0;
        }

        void RefreshPresenter()
        {
            // Storing the count here keeps the next Update from firing UpdateBtn a second time for
            // the same change.
            lastClaimableCount = tasks_.Count(t => t.completed && !t.claimed);
            if (presenter != null)
            {
                presenter.UpdateIfVisible();
                presenter.UpdateBtn();
            }
        }

        void BuildTasksOfCurrentRank()
        {
            // A missing rankAchievements table yields an empty task list instead of failing. Each
            // matching row becomes fresh task data with no progress and replaces the previous
            // list.
            RankAchievementTableData[] rows = DataTables.instance.rankAchievements ?? new RankAchievementTableData[0];
            persistentData.tasksData = rows
                .Where(r => r.rank == persistentData.currentRank)
                .Select(r => new RankAchievementsTaskData { task = r })
                .ToList();
            WrapTasks();
        }

        void WrapTasks()
        {
            // Null entries or entries without a task row are skipped in the wrappers but stay in
            // the saved list, so OnClaim indexes refer to tasks_, not tasksData.
            tasks_ = persistentData.tasksData.Where(d => d != null && d.task != null).Select(d => new LogicRankAchievementsTask(d)).ToList();
        }

        #region Progress sources
        /// <summary>
        /// Each of these handlers adds one step; only coin gains add the amount gained.
        /// </summary>
        void OnTrainVisitor() { AddProgress(RankAchievementType.TrainVisitors, 1); }
        void OnBuySportResource() { AddProgress(RankAchievementType.BuySportResource, 1); }
        void OnCompleteLaneQuest() { AddProgress(RankAchievementType.CompleteLaneQuest, 1); }
        void OnGetDailyBonus() { AddProgress(RankAchievementType.GetDailyBonus, 1); }
        void OnRewardedVideoWatched() { AddProgress(RankAchievementType.WatchAd, 1); }
        void OnCompleteTimeQuest() { AddProgress(RankAchievementType.CompleteTimeQuest, 1); }

        void OnSportsmanTypeChanged(PersonSportsman sportsman, SportsmanType newSportsmanType)
        {
            // Every sportsman type change counts as one step, whatever the new type.
            AddProgress(RankAchievementType.TrainSportsmen, 1);
        }

        void OnQuestCompleted(QuestType questType)
        {
            // Only daily quest completions count.
            if (questType == QuestType.Daily)
                AddProgress(RankAchievementType.CompleteDailyActivitiesTotal, 1);
        }

        void OnAddCoins(int valueDelta, bool useFx)
        {
            // Zero or negative deltas are ignored; gaining 150 coins adds 150 steps to EarnCoins
            // tasks.
            if (valueDelta > 0)
                AddProgress(RankAchievementType.EarnCoins, valueDelta);
        }
        #endregion

        #region Persistence
        public string propertyName { get { return propertyType.Name; } }

        public Type propertyType { get { return typeof(RankAchievementsData); } }

        public void InitDefaultData()
        {
            // Builds the tasks for the rank that a new RankAchievementsData starts at.
            persistentData = new RankAchievementsData();
            BuildTasksOfCurrentRank();
        }

        public bool Deserialize(object obj)
        {
            // With no save block, the data built in Awake stays; a block of the wrong type fails
            // the load.
            if (obj == null)
                return true;
            RankAchievementsData loaded = obj as RankAchievementsData;
            if (loaded == null)
                return false;
            persistentData = loaded;
            // A null task list is replaced so that OnLoaded can read its Count.
            if (persistentData.tasksData == null)
                persistentData.tasksData = new List<RankAchievementsTaskData>();
            return true;
        }

        public object Serialize()
        {
            return persistentData;
        }

        public void OnPreLoad()
        {
        }

        public void OnLoaded(bool success)
        {
            // A failed load falls back to fresh data and its rank's tasks.
            if (!success)
            {
                InitDefaultData();
                return;
            }

            // A rank saved without tasks (for instance before the table had rows for it) takes
            // the table's tasks now.
            if (persistentData.tasksData.Count == 0)
                BuildTasksOfCurrentRank();
            else
                WrapTasks();

            // A rank whose tasks were all claimed before the level-up was taken offers it again.
            if (allClaimed && presenter != null)
                presenter.RankLevelUp(GetRankReward(currentRank), currentRank + 1);
        }

        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
        }

        public void OnLoadSkipped()
        {
        }
        #endregion
    }
}
