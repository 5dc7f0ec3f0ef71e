using System;
using System.Collections.Generic;
using System.Linq;
using Core.EventSystem;
using Data.Person;
using Logic.Characters;
using Logic.Core;
using Logic.Estate;
using Logic.Facades;
using Logic.Player;
using Logic.Rooms;
using Logic.Serialization;
using Logic.Shop;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The character manager's rules: state changes, sportsmen leaving, a killed person leaving the
    /// save, sportsmen restored from it. Each test builds the logic object as the game-mode prefab
    /// holds it, on a new game, with the shipped tables.
    /// </summary>
    [Collection("Engine")]
    public class CharacterTests : IDisposable
    {
        readonly LogicObject fixture;
        readonly LogicCharacterManagerGame characters;

        public CharacterTests()
        {
            fixture = new LogicObject("CharacterTests", typeof(GameCore), typeof(PlayerProfileManager), typeof(RoomManager), typeof(EquipmentManager),
                typeof(LogicShop), typeof(LogicCharacterManagerGame), typeof(LogicAssistants));
            characters = fixture.logic.GetComponent<LogicCharacterManagerGame>();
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
    }
}
