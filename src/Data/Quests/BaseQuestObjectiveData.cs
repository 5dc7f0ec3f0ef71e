/*
 * Base for quest objectives. OptOut serialization saves both public iteration counters without
 * markers.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace Data.Quests {
    [JsonObject(MemberSerialization = MemberSerialization.OptOut)]
    public abstract class BaseQuestObjectiveData {
        protected BaseQuestObjectiveData(){}

        public int iterationsDone;
        public int iterationsGoal;
    }
}
