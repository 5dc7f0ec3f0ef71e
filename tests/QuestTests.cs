/*
 * Checks the quest rules against the shipped tables: a quest completes and is claimed only once,
 * and step counts stop at their goal. Each test gets a fresh logic object holding a player profile
 * manager and a GameCore. Quests are driven through OnExerciseDone or CompleteSteps. Counters
 * hooked into the completion and claim callbacks show how often each one fires.
 */
using System;
using System.Linq;
using Data;
using Data.Estate;
using Data.Quests;
using Logic.Core;
using Logic.Facades;
using Logic.Player;
using Logic.Quests;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The quest rules: a quest completes once and is claimed once, and an objective stops at its
    /// goal. Built like the game-mode logic prefab holds them (GameCore with the player profile),
    /// on a new game, with the shipped tables.
    /// </summary>
    [Collection("Engine")]
    public class QuestTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so each test gets
        /// its own fixture and profile.
        /// </summary>
        readonly LogicObject fixture;
        readonly PlayerProfileManager profile;

        public QuestTests()
        {
            fixture = new LogicObject("QuestTests", typeof(PlayerProfileManager), typeof(GameCore));
            profile = fixture.logic.GetComponent<PlayerProfileManager>();
        }

        public void Dispose()
        {
            fixture.Dispose();
        }

        /// <summary>
        /// Keeps the first exercise for each distinct training-machine id, so the two results
        /// always use different machines. The tests index both results, so they assume the tables
        /// hold at least two such machines.
        /// </summary>
        static Exercise[] TwoExercisesOfDifferentMachines()
        {
            return DataTables.instance.exercises.Values
                .Where(e => e.equipment != null && e.equipment.itemType == EstateType.Subtype.Training)
                .GroupBy(e => e.equipment.id)
                .Select(g => g.First())
                .Take(2)
                .ToArray();
        }

        /// <summary>
        /// Builds a quest with one objective per exercise, in argument order. Each objective needs
        /// a single iteration and pays coins.
        /// </summary>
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
            // The callbacks only increment counters, so the assertions below can tell whether an
            // event fired once or repeatedly.
            quest.OnQuestCompleted_Callback = q => completions++;
            quest.OnQuestClaimed_Callback = q => { claims++; claimedSeenByCallback = q.claimed; };

            // The visitor takes only the machine and tier of its current wish.
            Assert.True(quest.CanUseEquipment(wishes[0].equipment, wishes[0].tier));
            // The second wish is not usable yet, so wishes are taken one at a time in order.
            Assert.False(quest.CanUseEquipment(wishes[1].equipment, wishes[1].tier));
            Assert.Equal(QuestStage.New, quest.questStage);

            // An exercise the wish is not about counts for nothing; nothing is claimable yet.
            Assert.False(quest.OnExerciseDone(wishes[1]));
            Assert.False(quest.Claim());
            Assert.True(quest.OnExerciseDone(wishes[0]));
            Assert.False(quest.completed);
            Assert.Equal(0, completions);
            // Progress reads done over total objectives: one of two wishes is met.
            Assert.Equal("1/2", quest.progress);

            Assert.True(quest.OnExerciseDone(wishes[1]));
            Assert.True(quest.completed);
            Assert.Equal(1, completions);
            Assert.Equal(QuestStage.Completed, quest.questStage);
            // Once completed, a further matching exercise returns false and the completion
            // callback does not fire again.
            Assert.False(quest.OnExerciseDone(wishes[1]));
            Assert.Equal(1, completions);

            // The reward is what the exercises earned, paid in coins.
            Assert.Equal(wishes.Sum(e => e.profits.coins), quest.reward.coins);
            Assert.Equal(wishes.Sum(e => e.profits.exp), quest.reward.experience);
            Assert.NotEqual(QuestRewardType.BecameSportsmen, quest.reward.rewardType);

            Assert.True(quest.Claim());
            Assert.True(quest.claimed);
            // The claim callback already sees claimed as true, so the flag is set before the
            // callback runs.
            Assert.True(claimedSeenByCallback);
            Assert.False(quest.Claim());
            Assert.Equal(1, claims);

            // A daily quest likewise: one completion at its goal, one claim.
            var daily = new DailyQuestLogic(new DailyQuestData { dailyQuestType = DailyQuestType.ExerciseTotal, iterationsGoal = 3, rewardCoins = 40 });
            var dailyCompletions = 0;
            daily.OnQuestCompleted_Callback = q => dailyCompletions++;
            daily.CompleteSteps(2);
            Assert.False(daily.completed);
            // The counts reach 2, then 7, then 8 against a goal of 3. The total is held at the
            // goal, so progress reads "3/3" and completion fires only at the crossing.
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
            var data = new VisitorQuestObjectiveData { type = VisitorQuestType.Stats, exerciseType = ExerciseType.Cardio, iterationsGoal = 3 };
            var objective = new VisitorQuestObjectiveLogic(data);
            var reached = 0;
            objective.OnObjectiveCompletedCallback = o => reached++;

            objective.CompleteSteps(2);
            Assert.Equal(2, objective.iterationsDone);
            Assert.False(objective.completed);
            Assert.Equal(0, reached);

            // 2 done plus 5 requested would be 7, but the count stops at the goal of 3.
            objective.CompleteSteps(5);
            Assert.Equal(3, objective.iterationsDone);
            Assert.True(objective.completed);
            Assert.Equal(1, reached);

            objective.CompleteSteps(1);
            // The count is read back from the data object, so the objective stores its progress
            // there. The extra step past the goal neither raises it nor fires the callback again.
            Assert.Equal(3, data.iterationsDone);
            Assert.Equal(1, reached);

            // A sport objective is counted the same way.
            var sport = new SportObjectiveLogic<SportObjectiveData>(new SportObjectiveData { sportsmanType = Data.Person.SportsmanType.Sportsman_1, iterationsGoal = 2 });
            // Ten steps against a goal of 2 leave iterationsDone at 2.
            sport.CompleteSteps(10);
            Assert.Equal(2, sport.iterationsDone);
        }
    }
}
