/*
 * Assistant person record: it saves state, skill types, experience and work data, and holds a
 * level-up quest that is not saved. skills is recomputed from DataTables on each read.
 */
using System.Linq;
using Core;
using Data.Quests;
using Logic.Characters;
using Logic.Quests;
using Newtonsoft.Json;

namespace Data.Person
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PersonAssistantData : PersonData
    {
        [JsonProperty]
        public AssistantState assistantState;
        [JsonProperty]
        public AssistentSkillType[] skillTypes;
        [JsonProperty]
        public int experience;

        [JsonProperty]
        public AssistantWorkData workData;

        /// <summary>
        /// Has no JsonProperty, so it is not saved and stays null after loading until it is
        /// assigned.
        /// </summary>
        public VisitorQuestLogic levelUpQuest;

        public PersonAssistantData(int id, int level, string roomName) : base(id, level, roomName) { }

        [JsonConstructor]
        protected PersonAssistantData() { }

        public AssistentSkillInfo[] skills
        {
            // Picks the skill rows whose level equals the assistant's current level and whose
            // effect type is in skillTypes, so a level change changes the result.
            get { return DataTables.instance.assistentSkillInfos.Where(i => i.assistantLevel == level && skillTypes.Contains(i.effectType)).ToArray(); }
        }

        public void SetAssistantState(AssistantState newAssistantState)
        {
            // Setting the same state again sends no event.
            if (assistantState == newAssistantState)
                return;

            assistantState = newAssistantState;
            global::Core.EventSystem.StaticEvent<AssistantChangeStateEvent.Delegate, PersonAssistantData>.Send(this);
        }
    }
}
