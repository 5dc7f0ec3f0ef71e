using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Data.Quests;
using Logic.Core;
using Logic.Facades;
using Logic.Facades.LaneQuest;
using Logic.Player;
using Logic.Quests;
using Logic.QuestsEvents;
using Logic.Serialization;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The quest rules: a quest completes once and is claimed once, an objective stops at its
    /// goal, a timer runs out once, and the sport lane goes from a round to its cooldown and back
    /// (paying the round's sequence reward). Built like the game-mode logic prefab holds them
    /// (GameCore with the player profile and the lane quest facade), on a new game, with the
    /// shipped tables.
    /// </summary>
    [Collection("Engine")]
    public class QuestTests : IDisposable
    {
        readonly LogicObject fixture;
        readonly PlayerProfileManager profile;
        readonly SportLaneQuestLogic lane;

        public QuestTests()
        {
            fixture = new LogicObject("QuestTests", typeof(PlayerProfileManager), typeof(SportLaneQuestLogic), typeof(GameCore));
            profile = fixture.logic.GetComponent<PlayerProfileManager>();
            lane = fixture.logic.GetComponent<SportLaneQuestLogic>();
        }

        public void Dispose()
        {
            // The lane states run their timers on objects of their own.
            GameObject coroutiner;
            while ((coroutiner = GameObject.Find("~LaneQuestsCoroutiner")) != null)
                Object.DestroyImmediate(coroutiner);
            fixture.Dispose();
        }

        static Exercise[] TwoExercisesOfDifferentMachines()
        {
            return DataTables.instance.exercises.Values
                .Where(e => e.equipment != null && e.equipment.itemType == EstateType.Subtype.Training)
                .GroupBy(e => e.equipment.id)
                .Select(g => g.First())
                .Take(2)
                .ToArray();
        }

        static VisitorQuestLogic VisitorQuest(IPlayerProfileManager profile, params Exercise[] wishes)
        {
            var quest = new VisitorQuestLogic(new VisitorQuestData(7), profile);
            foreach (var exercise in wishes)
            {
                quest.AddObjective(new VisitorQuestObjectiveData
                {
                    type = VisitorQuestType.Exercise,
                    exercise = exercise,
                    iterationsGoal = 1,
                    rewardType = QuestRewardType.Coins
                });
            }
            return quest;
        }

        [Fact]
        public void AQuestCompletesOnceAndIsClaimedOnce()
        {
            var wishes = TwoExercisesOfDifferentMachines();
            var quest = VisitorQuest(profile, wishes);
            var completions = 0;
            var claims = 0;
            var claimedSeenByCallback = false;
            quest.OnQuestCompleted_Callback = q => completions++;
            quest.OnQuestClaimed_Callback = q => { claims++; claimedSeenByCallback = q.claimed; };

            // The visitor takes only the machine and tier of its current wish.
            Assert.True(quest.CanUseEquipment(wishes[0].equipment, wishes[0].tier));
            Assert.False(quest.CanUseEquipment(wishes[1].equipment, wishes[1].tier));
            Assert.Equal(QuestStage.New, quest.questStage);

            // An exercise the wish is not about counts for nothing; nothing is claimable yet.
            Assert.False(quest.OnExerciseDone(wishes[1]));
            Assert.False(quest.Claim());
            Assert.True(quest.OnExerciseDone(wishes[0]));
            Assert.False(quest.completed);
            Assert.Equal(0, completions);
            Assert.Equal("1/2", quest.progress);

            Assert.True(quest.OnExerciseDone(wishes[1]));
            Assert.True(quest.completed);
            Assert.Equal(1, completions);
            Assert.Equal(QuestStage.Completed, quest.questStage);
            Assert.False(quest.OnExerciseDone(wishes[1]));
            Assert.Equal(1, completions);

            // The reward is what the exercises earned, paid in coins.
            Assert.Equal(wishes.Sum(e => e.profits.coins), quest.reward.coins);
            Assert.Equal(wishes.Sum(e => e.profits.exp), quest.reward.experience);
            Assert.NotEqual(QuestRewardType.BecameSportsmen, quest.reward.rewardType);

            Assert.True(quest.Claim());
            Assert.True(quest.claimed);
            Assert.True(claimedSeenByCallback);
            Assert.False(quest.Claim());
            Assert.Equal(1, claims);

            // A daily quest likewise: one completion at its goal, one claim.
            var daily = new DailyQuestLogic(new DailyQuestData { dailyQuestType = DailyQuestType.ExerciseTotal, iterationsGoal = 3, rewardCoins = 40 });
            var dailyCompletions = 0;
            daily.OnQuestCompleted_Callback = q => dailyCompletions++;
            daily.CompleteSteps(2);
            Assert.False(daily.completed);
            daily.CompleteSteps(5);
            daily.CompleteSteps(1);
            Assert.True(daily.completed);
            Assert.Equal(1, dailyCompletions);
            Assert.Equal("3/3", daily.progress);
            Assert.True(daily.Claim());
            Assert.False(daily.Claim());
        }

        [Fact]
        public void AnObjectiveStopsAtItsGoal()
        {
            var data = new VisitorQuestObjectiveData { type = VisitorQuestType.Stats, exerciseType = ExersiseType.Cardio, iterationsGoal = 3 };
            var objective = new VisitorQuestObjectiveLogic(data);
            var reached = 0;
            objective.OnObjectiveCompletedCallback = o => reached++;

            objective.CompleteSteps(2);
            Assert.Equal(2, objective.iterationsDone);
            Assert.False(objective.completed);
            Assert.Equal(0, reached);

            objective.CompleteSteps(5);
            Assert.Equal(3, objective.iterationsDone);
            Assert.True(objective.completed);
            Assert.Equal(1, reached);

            objective.CompleteSteps(1);
            Assert.Equal(3, data.iterationsDone);
            Assert.Equal(1, reached);

            // A sport objective is counted the same way.
            var sport = new SportObjectiveLogic<SportObjectiveData>(new SportObjectiveData { sportsmanType = Data.Person.SportsmanType.Sportsman_1, iterationsGoal = 2 });
            sport.CompleteSteps(10);
            Assert.Equal(2, sport.iterationsDone);
        }

        [Fact]
        public void ATimedQuestRunsOutOnce()
        {
            var subscribed = new List<IBaseQuestLogicTime>();
            var unsubscribed = new List<IBaseQuestLogicTime>();
            Action<IBaseQuestLogicTime> onSubscribe = q => subscribed.Add(q);
            Action<IBaseQuestLogicTime> onUnsubscribe = q => unsubscribed.Add(q);
            StaticEvent<SubsciribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += onSubscribe;
            StaticEvent<UnSubsciribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event += onUnsubscribe;
            try
            {
                // A claimed daily quest waits out its cooldown, ticked every frame until it ends.
                var daily = new DailyQuestLogic(new DailyQuestData { dailyQuestType = DailyQuestType.VideoAd, iterationsGoal = 1 });
                var runOuts = 0;
                daily.OnTimeRunOut_Callback = q => runOuts++;
                daily.CompleteSteps(1);
                Assert.True(daily.Claim());
                Assert.NotNull(daily.timer);
                Assert.False(string.IsNullOrEmpty(daily.refreshTime));
                Assert.Same(daily, subscribed.Single());

                IBaseQuestLogicTime ticked = daily;
                ticked.UpdateTime();
                Assert.Equal(0, runOuts);

                daily.timer.FastForward(DailyQuestLogic.questCooldownSeconds);
                ticked.UpdateTime();
                Assert.Equal(1, runOuts);
                Assert.Same(daily, unsubscribed.Single());
                ticked.UpdateTime();
                Assert.Equal(1, runOuts);

                // A kicked visitor's slot waits too, and paying its skip price ends the wait.
                var slot = VisitorQuest(profile, TwoExercisesOfDifferentMachines());
                var slotRunOuts = 0;
                slot.OnTimeRunOut_Callback = q => slotRunOuts++;
                slot.OnVisitorKick();
                Assert.NotNull(slot.timer);
                Assert.False(slot.CanUseEquipment(slot.currentObjective.exercise.equipment, slot.currentObjective.exercise.tier));
                var price = slot.PriceToSkip().value;
                Assert.True(price > 0);
                var bucks = profile.fitBucks;
                slot.OnTrySkipQuest();
                Assert.Equal(bucks - price, profile.fitBucks);
                ((IBaseQuestLogicTime)slot).UpdateTime();
                Assert.Equal(1, slotRunOuts);
            }
            finally
            {
                StaticEvent<SubsciribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= onSubscribe;
                StaticEvent<UnSubsciribeTimeUpdate.Delegate, IBaseQuestLogicTime>.Event -= onUnsubscribe;
            }
        }

        static void ClaimAll(LaneQuestLogic laneQuest)
        {
            foreach (var quest in laneQuest.GetQuestList().ToList())
            {
                quest.ForceComplete();
                Assert.True(quest.Claim());
            }
        }

        [Fact]
        public void TheLaneRoundGoesToCooldownAndBack()
        {
            IPersistent persistent = lane;

            // A new game starts with the tutorial quest; claiming it starts the cooldown, with the
            // claimed quest still on the board.
            var tutorial = lane.currentLaneQuest;
            Assert.Equal(LaneQuestState.Tutorial, tutorial.state);
            Assert.Single(tutorial.GetQuestList());
            ClaimAll(tutorial);

            var cooldown = lane.currentLaneQuest;
            Assert.Equal(LaneQuestState.WaitForNewQuests, cooldown.state);
            Assert.True(cooldown.GetQuestList().Single().claimed);
            Assert.True(cooldown.currentStateTimer.secondsToFinish > 0);

            // The cooldown ends: the next round is made once and waits for the board.
            persistent.OnPostLoad(TimeSpan.FromSeconds(LaneQuestManagerCooldownState.CooldownSeconds));
            var next = (LaneQuestManager.LaneQuestPersistentData)persistent.Serialize();
            var expectedCount = DataTables.instance.laneQuestsCounts.Where(r => r.startLevel <= profile.level).OrderBy(r => r.startLevel).Last().questsCount;
            Assert.Equal(expectedCount, next.questDatas.Length);
            var firstRound = next.questDatas;
            persistent.OnPostLoad(TimeSpan.FromSeconds(10));
            Assert.Same(firstRound, ((LaneQuestManager.LaneQuestPersistentData)persistent.Serialize()).questDatas);
            Assert.Equal(LaneQuestState.WaitForNewQuests, lane.currentLaneQuest.state);

            lane.FinishCooldownStateIfCan();
            var round = lane.currentLaneQuest;
            Assert.Equal(LaneQuestState.ProgressAccumulation, round.state);
            Assert.Equal(expectedCount, round.GetQuestList().Count);
            Assert.All(round.GetQuestList(), q => Assert.False(q.claimed));
            Assert.Equal(0f, lane.progress);

            // Claiming every quest of the round ends it with its sequence reward paid, and the
            // next cooldown starts.
            var bucks = profile.fitBucks;
            var platinum = profile.storage.GetResourcesCount(ResourceType.Platinum);
            ClaimAll(round);
            Assert.Equal(LaneQuestState.WaitForNewQuests, lane.currentLaneQuest.state);
            Assert.False(((LaneQuestManager.LaneQuestPersistentData)persistent.Serialize()).isLastProgressAccumulationFailed);
            var reward = lane.sequenceReward;
            Assert.NotNull(reward);
            if (reward.type == Cost.CostType.BucksOnly)
                Assert.Equal(bucks + expectedCount, profile.fitBucks);
            else
                Assert.Equal(platinum + expectedCount, profile.storage.GetResourcesCount(ResourceType.Platinum));
        }
    }
}
