/*
 * A PersonData that adds an assistant name, saved through opt-in JSON.
 */
using Newtonsoft.Json;

namespace Data.Person
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PersonAssistantClientData : PersonData
    {
        [JsonProperty]
        public string assistantName;

        public PersonAssistantClientData(int id, int level, string roomName) : base(id, level, roomName) { }

        [JsonConstructor]
        protected PersonAssistantClientData() { }
    }
}
