/*
 * Sportsman variant of person data that adds a sportsman type and the sport exercise in progress.
 * Both are saved through the same opt-in JSON scheme as the base class.
 */
using Data.Person;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Data.Person {
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class PersonSportsmanData : Data.Person.PersonData {
        

        public PersonSportsmanData(int id, int level, string roomName, SportsmanType sportsmenType) : base(id, level, roomName) {
            this.sportsmanType = sportsmenType;
            // A new sportsman has no sport exercise yet, which is marked by
            // SportExercise.InvalidId.
            this.currentSportExerciseId = SportExercise.InvalidId;
        }

        [JsonConstructor]
        protected PersonSportsmanData() {}

        [JsonProperty] public SportsmanType sportsmanType;
        [JsonProperty] public int currentSportExerciseId;
    }
}
