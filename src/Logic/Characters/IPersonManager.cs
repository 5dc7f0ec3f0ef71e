/*
 * Contract between the character manager and its callers: persons keyed by int id, the selected
 * id, and requests to select, deselect, kill or change the state of a person, together with
 * creating and removing sportsmen and assistants, each of which returns an int.
 */
using Core.Collections;
using Data;
using Data.Person;
using Logic.Core;
using Logic.Facades;

namespace Logic.Characters
{
    /// <summary>
    /// What persons, tasks and facades need from the character manager: the live persons, the
    /// selection, state changes and the sportsmen and assistants it creates and removes.
    /// </summary>
    public interface IPersonManager
    {
        IGameCore gameCore { get; }
        AutoKeyIntDictionary<Person> persons { get; }
        int selectedCharacterId { get; }
        IdleSettings idleSettings { get; }
        LogicSportsmen sportsmen { get; }
        int sportsmenCapacityLevel { get; set; }

        void SetCharacterState(Person person, PersonState state);
        bool SelectCharacterRequest(int id);
        void DeselectCharacterIfSelectedRequest(int id);
        /// <summary>
        /// EquipmentManager.UseEquipmentRequest treats a null Person from here as a failed request,
        /// and before that it checks that personManager itself is not null.
        /// </summary>
        Person GetPerson(int id);
        void KillCharacterRequest(int id);

        void UpdateSportsmanAppearance(ref PersonAppearance appearance, SportsmanType sportsmanType);
        PersonSportsman[] GetSportsmen();
        int CreateSportsman(SportsmanType sportsmanType, PersonAppearance.Gender gender, string name, bool needEnteringState);
        int CreateSportsman(SportsmanType sportsmanType, PersonAppearance appearance, string name);
        int RemoveSportsmen(SportsmanType sportsmanType, int count);
        /// <summary>
        /// sportsmanType is nullable and states is a params array, so callers can pass no type and
        /// any number of states, from none to several.
        /// </summary>
        int GetSportsmanCount(SportsmanType? sportsmanType, string roomName, params PersonState[] states);
        PersonSportsman GetSportsman(SportsmanType? sportsmanType, string roomName, params PersonState[] states);

        int CreateTmpAssistant(PersonAppearance appearance);
        int CreateAssistant(PersonAppearance appearance, string name, AssistentSkillType[] skillTypes);
        int CreateAssistantClient(string assistantName, Exercise exercise, System.TimeSpan duration);
    }
}
