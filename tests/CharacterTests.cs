/*
 * These tests drive LogicCharacterManagerGame inside a LogicObject that also holds the core,
 * profile, room, equipment, shop and assistant components. The constructor builds a new object for
 * each test, and Dispose tears it down. The tests watch the manager through static events for
 * leaving, death, birth and moving. Each test subscribes inside try and unsubscribes in finally,
 * so a failing assert cannot leave a handler behind for later tests in the "Engine" collection.
 * TickCharacters runs one manager frame by reflection. Save round trips go either through
 * SaveAndLoadAgain or through the fixture's saveGame with the save file edited on disk.
 */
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
    /// save, sportsmen restored from it, idle people chatting (after time away too). Each test
    /// builds the logic object as the game-mode prefab holds it, on a new game, with the shipped
    /// tables.
    /// </summary>
    [Collection("Engine")]
    public class CharacterTests : IDisposable
    {
        /// <summary>
        /// Owns every component of the test; disposing it ends the game state the test built.
        /// </summary>
        readonly LogicObject fixture;
        /// <summary>
        /// The manager under test, taken from the fixture's logic object after it is built.
        /// </summary>
        readonly LogicCharacterManagerGame characters;

        public CharacterTests()
        {
            // A new object is made for each test, so people created in one test never appear in
            // another.
            fixture = new LogicObject("CharacterTests", typeof(GameCore), typeof(PlayerProfileManager), typeof(RoomManager), typeof(EquipmentManager),
                typeof(LogicShop), typeof(LogicCharacterManagerGame), typeof(LogicAssistants));
            characters = fixture.logic.GetComponent<LogicCharacterManagerGame>();
        }

        public void Dispose()
        {
            // xUnit makes a new instance of the class for each test and calls Dispose after it, so
            // this runs once per test.
            fixture.Dispose();
        }

        [Fact]
        public void SettingTheStateAPersonHasChangesNothing()
        {
            int id = characters.CreateSportsman(SportsmanType.Sportsman_0, PersonAppearance.Gender.Female, "Ann", false);
            var sportsman = (PersonSportsman)characters.GetPerson(id);
            Assert.Equal(PersonState.Idle, sportsman.state);
            Assert.Equal("SportClub", sportsman.roomName);
            // Counts idle Sportsman_0 people; every call in these tests passes null for the second
            // filter.
            Assert.Equal(1, characters.GetSportsmanCount(SportsmanType.Sportsman_0, null, PersonState.Idle));

            var leavings = 0;
            // Only events for this person are counted, so anyone else leaving cannot change the
            // number.
            Action<Person> onLeaving = p => { if (p.id == id) leavings++; };
            // The event is static and shared by every test, hence the removal in finally.
            StaticEvent<CharacterLeavingRoomEvent.Delegate, Person>.Event += onLeaving;
            try
            {
                // A sportsman told to leave leaves once, although leaving sets the state again.
                characters.SetCharacterState(sportsman, PersonState.Leaving);
                Assert.Equal(PersonState.Leaving, sportsman.state);
                Assert.Equal(1, leavings);

                // Setting Leaving a second time is the duplicate case: the leaving count must stay
                // at 1.
                characters.SetCharacterState(sportsman, PersonState.Leaving);
                Assert.Equal(1, leavings);
                // A leaving sportsman no longer counts as idle, yet the next line shows it is
                // still found in SportClub.
                Assert.Equal(0, characters.GetSportsmanCount(SportsmanType.Sportsman_0, null, PersonState.Idle));
                Assert.Same(sportsman, characters.GetSportsman(null, "SportClub"));
            }
            finally
            {
                // Removed even when an assert throws, so the handler cannot fire in a later test.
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

            // RemoveSportsmen returns how many it took, here 1 of the 2, which leaves 1 idle.
            Assert.Equal(1, characters.RemoveSportsmen(SportsmanType.Sportsman_1, 1));
            Assert.Equal(1, characters.GetSportsmanCount(SportsmanType.Sportsman_1, null, PersonState.Idle));

            // Killed from anywhere (a task's update included), the person stays until the end of
            // the manager's next tick.
            var deaths = new List<int>();
            // Records the dead ids in the order the event raises them.
            Action<int> onDeath = deaths.Add;
            StaticEvent<CharacterDeathEvent.Delegate, int>.Event += onDeath;
            try
            {
                // The request only marks the person Sentenced; no death event is raised yet.
                characters.KillCharacterRequest(second);
                Assert.Equal(PersonState.Sentenced, characters.GetPerson(second).state);
                Assert.Empty(deaths);

                // One frame runs the tasks and then drops the sentenced person, which raises the
                // death event exactly once.
                TickCharacters();
                Assert.Null(characters.GetPerson(second));
                Assert.Equal(new[] { second }, deaths.ToArray());
                // The serialized data holds only the first id: the killed person is gone from the
                // save, while the other sportsman is still written.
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
            // A temporary assistant, the kind the hire window shows as a preview; the reload below
            // must not bring it back.
            int preview = characters.CreateTmpAssistant(new PersonAppearance());
            // Set away from its start value so the round trip is seen to carry it.
            characters.sportsmenCapacityLevel = 1;

            // Saves this object and returns a second logic object loaded from that save.
            var other = fixture.SaveAndLoadAgain();

            var restored = other.GetComponent<LogicCharacterManagerGame>();
            var restoredSportsman = (PersonSportsman)restored.GetPerson(sportsman);
            Assert.Equal("Ann", restoredSportsman.name);
            Assert.Equal(SportsmanType.Sportsman_2, restoredSportsman.sportsmanType);
            Assert.Equal("SportClub", restoredSportsman.roomName);
            // The preview assistant's id has no person after the load.
            Assert.Null(restored.GetPerson(preview));
            Assert.Equal(1, restored.sportsmenCapacityLevel);
        }

        [Fact]
        public void IdlePeopleChatAndAfterTimeAwayOnlyWithPeopleAlreadyBack()
        {
            var born = new List<int>();
            var walks = new List<string>();
            // Holds the completion callback of the latest move, so the test can report an arrival
            // itself.
            Action<int, bool> arrive = null;
            // Ids in the order people are born into the world, whether new or restored.
            Action<Person, bool, Data.Room.CharacterDestination> onBirth = (p, restored, at) => born.Add(p.id);
            Action<Person, Data.Room.CharacterDestination, bool, int, Action<int, bool>> onMove = (p, to, run, priority, done) =>
            {
                // A walk to a person who is not back in the world yet never arrives.
                walks.Add(p.name + " to " + characters.GetPerson(to.characterId).name + (born.Contains(to.characterId) ? "" : " before she is back"));
                arrive = done;
            };
            StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Data.Room.CharacterDestination>.Event += onBirth;
            StaticEvent<MoveCharacterEvent.Delegate, Person, Data.Room.CharacterDestination, bool, int, Action<int, bool>>.Event += onMove;
            try
            {
                // With the greeting emote and the random walk both at zero chance, only the
                // interaction walk can add to walks.
                characters.idleSettings.idleGreetingEmoteChancePerSecond = 0f;
                characters.idleSettings.idleWalkChancePerSecond = 0f;
                var ann = characters.GetPerson(characters.CreateSportsman(SportsmanType.Sportsman_0, PersonAppearance.Gender.Female, "Ann", false));
                var bea = characters.GetPerson(characters.CreateSportsman(SportsmanType.Sportsman_0, PersonAppearance.Gender.Female, "Bea", false));
                // Distinct tiles for the two, so Ann has somewhere to walk to.
                ann.data.position = new Data.Room.RoomCoordinates(1, 1);
                bea.data.position = new Data.Room.RoomCoordinates(2, 2);

                // Idle long enough, Ann walks to Bea; once there both chat until the emote time is over.
                ann.UpdateTask(20f);
                Assert.Equal(new[] { "Ann to Bea" }, walks);
                // Reports Ann's arrival through the captured callback; Bea then joins the
                // interaction.
                arrive(ann.id, true);
                Assert.Equal(Person.IdleType.IdleInteraction, bea.idleType);
                // Advancing Ann by the longest emote time ends the chat for both of them.
                ann.UpdateTask(characters.idleSettings.idleInteractionMaxEmoteTime);
                Assert.Equal(Person.IdleType.Idle, ann.idleType);
                Assert.Equal(Person.IdleType.Idle, bea.idleType);

                // An hour away: both come back idle, and Ann walks to Bea once Bea is back too.
                fixture.saveGame.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                fixture.saveGame.TrySave();
                var file = System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, "save.json");
                var save = Newtonsoft.Json.Linq.JObject.Parse(System.IO.File.ReadAllText(file));
                // Moves the stored save time back one hour, written in round-trip "o" format, so
                // the load treats the player as away for an hour.
                save["saveTime"] = DateTime.UtcNow.AddHours(-1).ToString("o");
                System.IO.File.WriteAllText(file, save.ToString());
                // Cleared so that only events raised by the load are checked.
                born.Clear();
                walks.Clear();
                Assert.Equal(SaveGame.LoadResult.Success, fixture.saveGame.Load(false, false, null));
                // Both people are born back in creation order, Ann first.
                Assert.Equal(new[] { ann.id, bea.id }, born);
                Assert.Equal(new[] { "Ann to Bea" }, walks);
            }
            finally
            {
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Data.Room.CharacterDestination>.Event -= onBirth;
                StaticEvent<MoveCharacterEvent.Delegate, Person, Data.Room.CharacterDestination, bool, int, Action<int, bool>>.Event -= onMove;
            }
        }

        // One frame of the character manager: every person's tasks, then the removal of the
        // sentenced ones.
        void TickCharacters()
        {
            // The Update method is a non-public instance method on LogicCharacterManagerBase, so
            // it is reached by reflection and invoked with no arguments.
            typeof(LogicCharacterManagerBase).GetMethod("Update", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(characters, null);
        }
    }
}
