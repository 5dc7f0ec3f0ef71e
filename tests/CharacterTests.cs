using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Core.EventSystem;
using Data;
using Data.Person;
using Data.Room;
using Logic.Characters;
using Logic.Core;
using Logic.Estate;
using Logic.Facades;
using Logic.Helpers;
using Logic.Player;
using Logic.Rooms;
using Logic.Serialization;
using Logic.Shop;
using UnityEngine;
using Xunit;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The character manager's and its facades' rules: state changes, sportsmen leaving, a rank task
    /// claimed once and the rank reward, assistants' work and level-up threshold. Each test builds
    /// the logic object as the game-mode prefab holds it, on a new game, with the shipped tables.
    /// </summary>
    [Collection("Engine")]
    public class CharacterTests : IDisposable
    {
        readonly LogicObject fixture;
        readonly GameObject logic;
        readonly PlayerProfileManager profile;
        readonly LogicCharacterManagerGame characters;

        public CharacterTests()
        {
            fixture = new LogicObject("CharacterTests", typeof(GameCore), typeof(PlayerProfileManager), typeof(RoomManager), typeof(EquipmentManager),
                typeof(LogicShop), typeof(LogicCharacterManagerGame), typeof(LogicAssistants), typeof(LogicRankAchievements));
            logic = fixture.logic;
            profile = logic.GetComponent<PlayerProfileManager>();
            characters = logic.GetComponent<LogicCharacterManagerGame>();
        }

        public void Dispose()
        {
            fixture.Dispose();
        }

        [Fact]
        public void SettingTheStateAPersonHasChangesNothing()
        {
            int id = characters.CreateSportsman(SportsmanType.Sportsman_0, PersonAppearance.Gender.Female, "Ann", false);
            var sportsman = (PersonSportsman)characters.GetPerson(id);
            Assert.Equal(PersonState.Idle, sportsman.state);
            Assert.Equal("SportClub", sportsman.roomName);
            Assert.Equal(1, characters.GetSportsmanCount(SportsmanType.Sportsman_0, null, PersonState.Idle));

            var leavings = 0;
            Action<Person> onLeaving = p => { if (p.id == id) leavings++; };
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Person>.Event += onLeaving;
            try
            {
                // A sportsman told to leave leaves once, although leaving sets the state again.
                characters.SetCharacterState(sportsman, PersonState.Leaving);
                Assert.Equal(PersonState.Leaving, sportsman.state);
                Assert.Equal(1, leavings);

                characters.SetCharacterState(sportsman, PersonState.Leaving);
                Assert.Equal(1, leavings);
                Assert.Equal(0, characters.GetSportsmanCount(SportsmanType.Sportsman_0, null, PersonState.Idle));
                Assert.Same(sportsman, characters.GetSportsman(null, "SportClub"));
            }
            finally
            {
                StaticEvent<CharacterLeavingRoomEvent.Delegate, Person>.Event -= onLeaving;
            }
        }

        [Fact]
        public void AKilledPersonIsSentencedAndItsDataLeavesTheSave()
        {
            int first = characters.CreateSportsman(SportsmanType.Sportsman_1, PersonAppearance.Gender.Male, null, false);
            int second = characters.CreateSportsman(SportsmanType.Sportsman_1, PersonAppearance.Gender.Male, null, false);
            Assert.NotEqual(first, second);
            Assert.False(string.IsNullOrEmpty(characters.GetPerson(first).name));

            Assert.Equal(1, characters.RemoveSportsmen(SportsmanType.Sportsman_1, 1));
            Assert.Equal(1, characters.GetSportsmanCount(SportsmanType.Sportsman_1, null, PersonState.Idle));

            // Killed from anywhere (a task's update included), the person stays until the end of
            // the manager's next tick.
            var deaths = new List<int>();
            Action<int> onDeath = deaths.Add;
            StaticEvent<CharacterDeathEvent.Delegate, int>.Event += onDeath;
            try
            {
                characters.KillCharacterRequest(second);
                Assert.Equal(PersonState.Sentenced, characters.GetPerson(second).state);
                Assert.Empty(deaths);

                TickCharacters();
                Assert.Null(characters.GetPerson(second));
                Assert.Equal(new[] { second }, deaths.ToArray());
                var saved = (PersonsPersistentData)((IPersistent)characters).Serialize();
                Assert.Equal(new[] { first }, saved.personsData.Select(p => p.id).ToArray());
            }
            finally
            {
                StaticEvent<CharacterDeathEvent.Delegate, int>.Event -= onDeath;
            }
        }

        [Fact]
        public void SportsmenComeBackFromTheSaveButPreviewAssistantsDoNot()
        {
            int sportsman = characters.CreateSportsman(SportsmanType.Sportsman_2, PersonAppearance.Gender.Female, "Ann", false);
            int preview = characters.CreateTmpAssistant(new PersonAppearance());
            characters.sportsmenCapacityLevel = 1;

            var other = fixture.SaveAndLoadAgain();

            var restored = other.GetComponent<LogicCharacterManagerGame>();
            var restoredSportsman = (PersonSportsman)restored.GetPerson(sportsman);
            Assert.Equal("Ann", restoredSportsman.name);
            Assert.Equal(SportsmanType.Sportsman_2, restoredSportsman.sportsmanType);
            Assert.Equal("SportClub", restoredSportsman.roomName);
            Assert.Null(restored.GetPerson(preview));
            Assert.Equal(1, restored.sportsmenCapacityLevel);
        }

        // One frame of the character manager: every person's tasks, then the removal of the
        // sentenced ones.
        void TickCharacters()
        {
            typeof(LogicCharacterManagerBase).GetMethod("Update", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(characters, null);
        }

        [Fact]
        public void ARankTaskIsClaimedOnceAndTheRankRewardFollows()
        {
            var rank = logic.GetComponent<LogicRankAchievements>();
            Assert.Equal(1, rank.currentRank);
            var rows = DataTables.instance.rankAchievements.Where(r => r.rank == 1).ToArray();
            Assert.Equal(rows.Length, rank.tasks.Count);

            int train = rank.tasks.FindIndex(t => t.type == RankAchievementType.TrainVisitors);
            var task = rank.tasks[train];
            var bucks = profile.fitBucks;

            // Not yet completed: nothing to claim.
            rank.AddProgress(RankAchievementType.TrainVisitors, task.data.task.goal - 1);
            rank.OnCliam(train);
            Assert.False(task.claimed);
            Assert.Equal(bucks, profile.fitBucks);

            rank.AddProgress(RankAchievementType.TrainVisitors, 5);
            Assert.True(task.completed);
            Assert.Equal(task.data.task.goal, task.data.stepsCompleted);
            rank.OnCliam(train);
            rank.OnCliam(train);
            Assert.True(task.completedAndClaimed);
            Assert.Equal(bucks + task.reward, profile.fitBucks);

            // The rank's other tasks; the rank reward only once all are claimed.
            bucks = profile.fitBucks;
            rank.OnCliamLevelUp();
            Assert.Equal(1, rank.currentRank);
            foreach (var other in rank.tasks.Where(t => !t.claimed))
            {
                if (other.type == RankAchievementType.ReachLevel)
                    profile.AddExperience(ExpirienceLevels.levelUpsData[other.data.task.goal - 1] - profile.experience);
                else
                    rank.AddProgress(other.type, other.data.task.goal);
            }
            for (int i = 0; i < rank.tasks.Count; i++)
                rank.OnCliam(i);
            Assert.Equal(1f, rank.completedRatio);

            bucks = profile.fitBucks;
            rank.OnCliamLevelUp();
            Assert.Equal(2, rank.currentRank);
            Assert.Equal(bucks + DataTables.instance.rankReward[1].reward, profile.fitBucks);
            Assert.True(rank.tasks.All(t => t.data.task.rank == 2 && !t.claimed));
        }

        [Fact]
        public void AnAssistantWorksWithItsClientsAndTrainsAtItsTableThreshold()
        {
            var assistants = logic.GetComponent<LogicAssistants>();
            var hire = DataTables.instance.assistentHireInfos.First(h => h.mySkillTypes.Contains(AssistentSkillType.SelfLevelUpExpReduce));
            int id = assistants.CreateAssistant(hire, new PersonAppearance(), new MoneyInfo("Test", "Hire"), "Max");
            var data = assistants.GetAssistantData(id);
            Assert.Equal(AssistantState.Idle, data.assistantState);

            // The level's exp, lowered by the skill's percent.
            var row = DataTables.instance.assistantLevelUpDatas.First(r => r.level == 1);
            var reduce = DataTables.instance.assistentSkillInfos.First(s => s.assistantLevel == 1 && s.effectType == AssistentSkillType.SelfLevelUpExpReduce).effectAmount;
            int threshold = row.expToLevelUp - row.expToLevelUp * reduce / 100;
            Assert.Equal(threshold, assistants.GetLevelUpExp(id));
            Assert.Equal(row.maxClients, assistants.GetMaxClients(id));

            // Work: no more clients than the level allows.
            Assert.False(assistants.TryStartWork(id, row.maxClients + 1));
            Assert.True(assistants.TryStartWork(id, row.maxClients));
            Assert.Equal(AssistantState.Work, data.assistantState);
            int[] clients = assistants.GetAssistentClients(id);
            Assert.Equal(row.maxClients, clients.Length);
            Assert.Same(assistants.GetAsstant(id), assistants.GetAssistentForClient(clients[0]));
            Assert.True(characters.IsAssistantClient(clients[0]));

            // The game closed past the end of the work: on load the whole reward is in, the coins
            // capped by the level's maxCoins.
            var clientData = clients.Select(c => (PersonAssistantClientData)characters.GetPerson(c).data).ToArray();
            foreach (var client in clientData)
                client.exerciseEndTime = DateTime.UtcNow.AddSeconds(-1);
            data.workData.workFininshTime = DateTime.UtcNow.AddSeconds(-1);
            var revenue = DataTables.instance.assistentSkillInfos.Where(s => s.assistantLevel == 1 && s.effectType == AssistentSkillType.RavenueIncrease && hire.mySkillTypes.Contains(s.effectType)).Sum(s => s.effectAmount);
            int coins = Math.Min(row.maxCoins, Mathf.FloorToInt(clientData.Sum(c => c.workoutExercise.profits.coins * (100 + revenue) / 100f)));
            int experience = clientData.Sum(c => c.workoutExercise.profits.exp);
            assistants.CollectOfflineWorkReward(((PersonsPersistentData)((IPersistent)characters).Serialize()).personsData);
            Assert.Equal(AssistantState.WorkMax, data.assistantState);
            Assert.Equal(coins, assistants.GetColletcedCoinsReward(id));

            var playerCoins = profile.coins;
            Assert.True(assistants.TryCollectReward(id));
            Assert.False(assistants.TryCollectReward(id));
            Assert.Equal(playerCoins + coins, profile.coins);
            Assert.Equal(experience, data.experience);
            Assert.Equal(AssistantState.Idle, data.assistantState);
            Assert.True(clients.All(c => characters.GetPerson(c).state == PersonState.Leaving));

            // Training needs the level's experience: refused below it; no level-up without a
            // completed level-up quest. (The quest itself comes from the quests facade, which runs
            // bound to its presenter only.)
            data.experience = threshold - 1;
            Assert.False(assistants.TryTrainAssistant(id));
            Assert.False(assistants.TryLevelUp(id));
            Assert.Equal(1, data.level);
            Assert.Equal(AssistantState.Idle, data.assistantState);
        }
    }
}
