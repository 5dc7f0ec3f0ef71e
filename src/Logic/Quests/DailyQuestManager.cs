/*
 * Keeps the daily quests as one main quest plus a fixed number of other quests, counts progress
 * reported by the statistics, the daily bonus and ads, and replaces each claimed quest once its
 * cooldown ends. The list _quests and the collection questDatas are changed together through
 * AddQuest and RemoveQuest. Deserialize rebuilds saved quests and restores their timer ticks,
 * OnPostLoad advances their cooldowns, and OnGameStarted then fills any empty slots and puts the
 * main quest first. Serialize writes quests in list order, so the slot order survives a reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Data.Quests;
using Logic.Characters;
using Logic.Core;
using Logic.Helpers;
using Logic.Serialization;
using Presentation.Quests;
using UnityEngine;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Quests
{
    /// <summary>
    /// The daily quests: the main quest first, then a few quests of other kinds. Each counts what
    /// the statistics, the daily bonus and the ads report; a claimed quest waits out its cooldown
    /// (or is skipped for bucks) and is then replaced by a new quest of its slot.
    /// </summary>
    public class DailyQuestManager : BaseQuestManager<DailyQuestLogic, DailyQuestData>, IPersistent
    {
        /// <summary>
        /// The saved form: just the quest data, in slot order; the logic objects are rebuilt from
        /// it on load.
        /// </summary>
        public class PersistentData
        {
            public List<DailyQuestData> quests = new List<DailyQuestData>();
        }

        /// <summary>
        /// Daily quests open at this level.
        /// </summary>
        public static readonly int availableFromLevel = 2;

        /// <summary>
        /// Quests besides the main one; the main quest asks for this many completed.
        /// </summary>
        public static readonly int otherQuestsCount = 3;

        /// <summary>
        /// Optional view; every use checks for null, and it is refreshed after each counted step
        /// and when the game starts.
        /// </summary>
        public PresentationQuestsDaily presenter;

        /// <summary>
        /// Handed to AddQuest and RemoveQuest alongside _quests, and emptied with it in Clear;
        /// saving reads _quests instead.
        /// </summary>
        readonly List<DailyQuestData> questDatas = new List<DailyQuestData>();

        public DailyQuestManager(IGameCore gameCore) : base(gameCore)
        {
            // Subscribed in the constructor so the first game start after loading fills the slots.
            gameCore.onGameStarted += OnGameStarted;
        }

        /// <summary>
        /// Empty slots get quests once everything is loaded (a new quest may look at the daily
        /// bonus, which loads after the quests).
        /// </summary>
        void OnGameStarted(bool isNewPlayer)
        {
            // Runs after Deserialize has restored saved quests, so only missing slots get new
            // quests.
            FillQuests();
            if (presenter != null)
                presenter.UpdateContent();
        }

        #region API
        public bool IsAvailableByLevel()
        {
            return playerProfile.level >= availableFromLevel;
        }

        public bool IsAvailableDailyBonus()
        {
            return gameCore.quests != null && gameCore.quests.dailyBonus != null && gameCore.quests.dailyBonus.IsAvailable();
        }

        public float GetStorageCapacityRatio()
        {
            return playerProfile.storage.capacityRatio;
        }

        public string GetStorageCapacityRatioStr()
        {
            return playerProfile.storage.capacityRatioStr;
        }

        /// <summary>
        /// Null when the machine is null or has no exercises; otherwise its first listed exercise.
        /// </summary>
        public Exercise GetFirstExercise(EstateType equipment)
        {
            return equipment != null && equipment.exercises != null && equipment.exercises.Length > 0 ? equipment.exercises[0] : null;
        }

        public void SaveLazily()
        {
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        /// <summary>
        /// Keeps the main quest at the top of the list.
        /// </summary>
        public void CheckItemsOrder()
        {
            // FindIndex gives -1 when there is no main quest and 0 when it already leads; only a
            // larger index moves it. For example [A, B, Main, C] becomes [Main, A, B, C].
            int mainIdx = _quests.FindIndex(q => q.dailyQuestType == DailyQuestType.DailyQuest);
            if (mainIdx > 0)
            {
                DailyQuestLogic main = _quests[mainIdx];
                _quests.RemoveAt(mainIdx);
                _quests.Insert(0, main);
            }
        }

        /// <summary>
        /// A completed, unclaimed quest can be claimed when the storage takes the main quest's
        /// resources (the other quests pay no resources), after the reward of every level its
        /// experience reaches, which is paid first.
        /// </summary>
        public bool CanClaimQuest(DailyQuestLogic quest)
        {
            // Unfinished quests and quests claimed before cannot be claimed.
            if (quest == null || !quest.completed || quest.claimed)
                return false;

            if (quest.dailyQuestType != DailyQuestType.DailyQuest)
                return true;

            // Amounts are summed per resource, so two entries naming the same resource count
            // together.
            var resources = new Dictionary<ResourceType, int>();
            AddCount(resources, quest.rewardResource, quest.reward.coins);
            AddCount(resources, quest.GetRepairResource(), quest.reward.experience);
            var levels = ExperienceLevels.levelUpsData;
            // Walks up from the next level while that level's threshold in the table is within the
            // experience after the reward, stopping at the end of the table. At level 4, with 90
            // experience and a reward of 20, level 5 is included when its threshold is at most
            // 110.
            for (int level = playerProfile.level + 1; level <= levels.Length && levels[level - 1] <= playerProfile.experience + quest.reward.experience; level++)
            {
                foreach (var resource in Player.PlayerProfileManager.GetLevelUpReward(level).resources)
                    AddCount(resources, resource.Key, resource.Value);
            }
            // With nothing to store the storage is not asked at all.
            return resources.Count == 0 || playerProfile.storage.CanAcceptResourcesCompletely(resources);
        }

        static void AddCount(Dictionary<ResourceType, int> resources, ResourceType resource, int count)
        {
            // None and non-positive amounts are skipped, so they never add a key.
            if (resource == ResourceType.None || count <= 0)
                return;
            int current;
            // TryGetValue leaves current at 0 for a missing resource, so the first amount simply
            // becomes the entry.
            resources.TryGetValue(resource, out current);
            resources[resource] = current + count;
        }

        /// <summary>
        /// Pays bucks for the rest of a claimed quest's cooldown; true when paid, and the caller
        /// then ends the timer.
        /// </summary>
        public bool SkipQuest(DailyQuestLogic quest)
        {
            // No cost is charged without a timer or once the timer has already run out.
            if (quest == null || quest.timer == null || quest.timer.secondsToFinish <= 0)
                return false;

            // The remaining time is cut to whole seconds before pricing: 59.9 seconds are priced
            // as 59.
            var cost = new Cost(Cost.CostType.BucksOnly, DynamicPrice.GetSkipCost((int)quest.timer.secondsToFinish));
            return playerProfile.SpendMoney(cost, new MoneyInfo("DailyQuest", "Skip"), false);
        }
        #endregion

        #region Progress sources
        public void OnStatisticsUpdated_EndExercise(Person person, Exercise exercise)
        {
            if (exercise == null)
                return;

            // The loop runs over a copy, so a quest that completes during a step does not disturb
            // it.
            foreach (DailyQuestLogic quest in ActiveQuests())
            {
                switch (quest.dailyQuestType)
                {
                    case DailyQuestType.Exercise:
                        // Exercises are matched by id, not by reference.
                        if (quest.exercise != null && quest.exercise.id == exercise.id)
                            Step(quest, 1);
                        break;
                    case DailyQuestType.ExerciseTier:
                        // Any exercise whose tier equals the quest's stored tier counts.
                        if (exercise.tier == quest.relatedId)
                            Step(quest, 1);
                        break;
                    case DailyQuestType.ExerciseTotal:
                        // Every finished exercise counts, whatever it was.
                        Step(quest, 1);
                        break;
                    case DailyQuestType.Equipment:
                        // Machines are matched by id; an exercise with no machine never counts.
                        if (quest.equipment != null && exercise.equipment != null && exercise.equipment.id == quest.equipment.id)
                            Step(quest, 1);
                        break;
                }
            }
        }

        public void OnStatisticsUpdated_StatsUp(ExerciseType stat, int points)
        {
            foreach (DailyQuestLogic quest in ActiveQuests())
            {
                // All points of the stat are added in one call, and the quest caps them at its
                // goal.
                if (quest.dailyQuestType == DailyQuestType.Stats && quest.relatedId == (int)stat)
                    Step(quest, points);
            }
        }

        /// <summary>
        /// Visitor quests count for the visitor kind; the other daily quests for the main quest.
        /// </summary>
        public void OnStatisticsUpdated_QuestCompleted(QuestType questType)
        {
            // Only visitor and daily quest completions are counted; other quest types are ignored.
            DailyQuestType counted;
            if (questType == QuestType.Visitor)
                counted = DailyQuestType.VisitorQuest;
            else if (questType == QuestType.Daily)
                counted = DailyQuestType.DailyQuest;
            else
                return;

            foreach (DailyQuestLogic quest in ActiveQuests())
            {
                if (quest.dailyQuestType == counted)
                    Step(quest, 1);
            }
        }

        public void DailyBonusClaimed()
        {
            foreach (DailyQuestLogic quest in ActiveQuests())
            {
                if (quest.dailyQuestType == DailyQuestType.ClaimDailyReward)
                    Step(quest, 1);
            }
        }

        public void VideoAdWatched()
        {
            foreach (DailyQuestLogic quest in ActiveQuests())
            {
                if (quest.dailyQuestType == DailyQuestType.VideoAd)
                    Step(quest, 1);
            }
        }

        /// <summary>
        /// Quests still counting; a snapshot, since a completion can change the list's neighbours.
        /// </summary>
        List<DailyQuestLogic> ActiveQuests()
        {
            // A quest with a timer is waiting out its cooldown and is left out even before its
            // claimed flag is read.
            return _quests.Where(q => !q.completed && !q.claimed && q.timer == null).ToList();
        }

        void Step(DailyQuestLogic quest, int steps)
        {
            // Every counted step schedules a save and refreshes the view, even when the quest was
            // already near its goal.
            quest.CompleteSteps(steps);
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
            if (presenter != null)
                presenter.UpdateContent();
        }
        #endregion

        #region Slots
        /// <summary>
        /// A claimed quest's cooldown is over: a new quest takes its place, at the same position.
        /// </summary>
        protected override void OnTimeRunOut(BaseQuestLogic<DailyQuestData> quest)
        {
            // The old position is read before removal so the replacement can be put back in the
            // same slot.
            DailyQuestLogic old = (DailyQuestLogic)quest;
            int idx = _quests.IndexOf(old);
            RemoveQuest(old, questDatas);

            // The main quest is always replaced by a main quest and the others by another kind of
            // quest.
            DailyQuestLogic next = old.dailyQuestType == DailyQuestType.DailyQuest ? NewMainQuest() : NewQuest();
            AddQuest(next, questDatas);
            // If the old quest was not in the list, or the list is now shorter than its index, the
            // new quest stays where AddQuest left it.
            if (idx >= 0 && idx < _quests.Count)
            {
                _quests.Remove(next);
                _quests.Insert(idx, next);
            }

            // The replacement is already in place when the base handler runs.
            base.OnTimeRunOut(quest);
        }

        void FillQuests()
        {
            // A missing main quest is created first, so it counts toward the slot total.
            if (!_quests.Any(q => q.dailyQuestType == DailyQuestType.DailyQuest))
                AddQuest(NewMainQuest(), questDatas);

            // Fills up to otherQuestsCount + 1 quests, which is 4; each new quest is moved to the
            // end, and NewQuest sees the quests already added, so kinds tend not to repeat.
            while (_quests.Count < otherQuestsCount + 1)
            {
                DailyQuestLogic quest = NewQuest();
                AddQuest(quest, questDatas);
                _quests.Remove(quest);
                _quests.Add(quest);
            }

            // New quests were appended after any loaded ones, so the main quest may need to move
            // to the front.
            CheckItemsOrder();
        }

        DailyQuestLogic NewMainQuest()
        {
            // Integer division: at level 7 the main quest pays 4 coins and 5 experience, and it
            // asks for 3 completed quests.
            var data = new DailyQuestData()
            {
                dailyQuestType = DailyQuestType.DailyQuest,
                iterationsGoal = otherQuestsCount,
                rewardCoins = 2 + playerProfile.level / 3,
                rewardExperience = 3 + playerProfile.level / 3,
                rewardResource = RandomRewardResource(),
                repairResource = RepairResource()
            };
            return new DailyQuestLogic(data);
        }

        /// <summary>
        /// A quest of a kind none of the other slots has, when possible.
        /// </summary>
        DailyQuestLogic NewQuest()
        {
            var kinds = new List<DailyQuestType>
            {
                DailyQuestType.Exercise,
                DailyQuestType.ExerciseTier,
                DailyQuestType.ExerciseTotal,
                DailyQuestType.Equipment,
                DailyQuestType.Stats,
                DailyQuestType.VisitorQuest,
            };
            // The bonus kind is offered only while a daily bonus can be claimed now, and the ad
            // kind only when ads exist.
            if (IsAvailableDailyBonus())
                kinds.Add(DailyQuestType.ClaimDailyReward);
            if (gameCore.advertisements != null)
                kinds.Add(DailyQuestType.VideoAd);

            // Kinds no slot holds yet; when every kind is taken, any kind may be picked and a
            // duplicate is possible.
            var free = kinds.Where(k => !_quests.Any(q => q.dailyQuestType == k)).ToList();
            if (free.Count == 0)
                free = kinds;

            // Range with integers excludes the upper bound, so every index from 0 to Count - 1 is
            // possible.
            DailyQuestType kind = free[UnityEngine.Random.Range(0, free.Count)];
            int level = playerProfile.level;
            var data = new DailyQuestData() { dailyQuestType = kind };

            switch (kind)
            {
                case DailyQuestType.Exercise:
                    data.exercise = ExerciseEquipSelector.RandomExercise(gameCore);
                    data.iterationsGoal = 2;
                    break;
                case DailyQuestType.ExerciseTier:
                    // Above level 5 the tier is 1 or 2; at level 5 and below it is always 1.
                    data.relatedId = level > 5 ? UnityEngine.Random.Range(1, 3) : 1;
                    data.iterationsGoal = 3;
                    break;
                case DailyQuestType.ExerciseTotal:
                    // At level 6 this asks for 8 exercises.
                    data.iterationsGoal = 5 + level / 2;
                    break;
                case DailyQuestType.Equipment:
                    data.equipment = ExerciseEquipSelector.RandomEquipment(gameCore);
                    data.iterationsGoal = 3;
                    break;
                case DailyQuestType.Stats:
                    data.relatedId = (int)ExerciseEquipSelector.RandomExerciseType(gameCore);
                    // At level 6 this asks for 16 stat points.
                    data.iterationsGoal = 10 + level;
                    break;
                case DailyQuestType.VisitorQuest:
                    // At level 6 this asks for 3 visitor quests.
                    data.iterationsGoal = 2 + level / 4;
                    break;
                // The daily bonus and ad kinds are one action each.
                default:
                    data.iterationsGoal = 1;
                    break;
            }

            // A quest about an exercise or machine that cannot be had becomes a plain count.
            if ((kind == DailyQuestType.Exercise && data.exercise == null) || (kind == DailyQuestType.Equipment && data.equipment == null)
                || (kind == DailyQuestType.Stats && data.relatedId == (int)ExerciseType.Unknown))
            {
                // The goal is recomputed, because the goal set for the abandoned kind does not fit
                // a plain count.
                data.dailyQuestType = DailyQuestType.ExerciseTotal;
                data.iterationsGoal = 5 + level / 2;
            }

            // The goal, clamped to 1..5, multiplies both rewards. At level 4 with a goal of 3 this
            // pays 60 * 3 = 180 coins and 13 * 3 = 39 experience; a goal of 8 still multiplies by
            // 5.
            data.rewardCoins = (20 + 10 * level) * Math.Max(1, Math.Min(data.iterationsGoal, 5));
            data.rewardExperience = (5 + 2 * level) * Math.Max(1, Math.Min(data.iterationsGoal, 5));
            return new DailyQuestLogic(data);
        }

        /// <summary>
        /// One of the enabled storage resources that lane quests may also give.
        /// </summary>
        static ResourceType RandomRewardResource()
        {
            // Only enabled resources that are also marked as lane quest rewards are picked.
            var resources = DataTables.instance.balanceData.Storage.Resources
                .Where(r => !r.Value.disabled && r.Value.availableAsSportLaneQuestReward)
                .Select(r => r.Key)
                .ToArray();
            // None when no resource qualifies.
            return resources.Length > 0 ? resources[UnityEngine.Random.Range(0, resources.Length)] : ResourceType.None;
        }

        /// <summary>
        /// The resource that repairs the club's first training machine type.
        /// </summary>
        static ResourceType RepairResource()
        {
            // The training machine type with the lowest level requirement; None when there is
            // none.
            var training = DataTables.instance.estateTypes.Values
                .Where(e => e.itemType == EstateType.Subtype.Training)
                .OrderBy(e => e.levelRequirement)
                .FirstOrDefault();
            return training != null ? (ResourceType)training.resourceId : ResourceType.None;
        }
        #endregion

        #region IPersistent
        /// <summary>
        /// The key under which this data is saved.
        /// </summary>
        string IPersistent.propertyName
        {
            get { return "DailyQuests"; }
        }

        Type IPersistent.propertyType
        {
            get { return typeof(PersistentData); }
        }

        void IPersistent.InitDefaultData()
        {
            // Default data is an empty list; the slots are filled when the game starts.
            Clear();
        }

        bool IPersistent.Deserialize(object obj)
        {
            // Cleared first, so a failed or partial load never keeps old quests.
            Clear();
            PersistentData saved = obj as PersistentData;
            // Data of another type fails the load; missing data or a missing list loads as no
            // quests.
            if (obj != null && saved == null)
                return false;
            if (saved == null || saved.quests == null)
                return true;

            foreach (DailyQuestData data in saved.quests)
            {
                // Null entries are skipped rather than failing the load.
                if (data == null)
                    continue;

                DailyQuestLogic quest = new DailyQuestLogic(data);
                AddQuest(quest, questDatas);
                // Moving each quest to the end keeps the saved slot order.
                _quests.Remove(quest);
                _quests.Add(quest);
                // Restores ticking for quests saved during a cooldown; quests without a timer are
                // not subscribed.
                quest.SubscribeTimeUpdate();
            }
            return true;
        }

        object IPersistent.Serialize()
        {
            // Saves the data in current list order, so the main quest is normally written first.
            return new PersistentData() { quests = _quests.Select(q => q.data).ToList() };
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            if (!success)
                Clear();
        }

        /// <summary>
        /// Cooldowns went on while the game was closed.
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // Each waiting quest's timer is advanced by the time the game was closed, so it may
            // now be finished.
            foreach (DailyQuestLogic quest in _quests)
            {
                if (quest.timer != null)
                    quest.timer.FastForward((float)timePassedSinceSave.TotalSeconds);
            }
        }

        void IPersistent.OnLoadSkipped()
        {
            Clear();
        }

        void Clear()
        {
            // Quests are unsubscribed before they are dropped, so no dropped quest keeps being
            // ticked.
            foreach (DailyQuestLogic quest in _quests)
                quest.UnSubscribeTimeUpdate();
            _quests.Clear();
            questDatas.Clear();
        }
        #endregion
    }
}
