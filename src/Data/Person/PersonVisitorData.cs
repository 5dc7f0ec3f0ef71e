/*
 * Visitor variant of person data that also saves the visitor's quest. Json.NET restores it through
 * the protected constructor, and the field defaults to null.
 */
using Data.Quests;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Data.Person 
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class PersonVisitorData : Data.Person.PersonData
    {
        public PersonVisitorData(int id, int level, string roomName, Data.Quests.VisitorQuestData visitorQuestData) : base(id, level, roomName) {
            this.visitorQuestData = visitorQuestData;
        }

        [JsonConstructor]
        protected PersonVisitorData() {}

        [JsonProperty] public Data.Quests.VisitorQuestData visitorQuestData = null;
    }
}
