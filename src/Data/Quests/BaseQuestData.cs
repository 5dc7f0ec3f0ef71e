/*
 * Common saved state for quests: type, iterations done, an optional timer, and claimed and new
 * flags. Instances are reference-tracked in JSON.
 */
using UnityEngine;
using Data.Person;
using Core.Timer;
using Newtonsoft.Json;
using View;

namespace Data.Quests {
    [JsonObject(MemberSerialization = MemberSerialization.OptIn, IsReference = true)]
    public abstract class BaseQuestData {
        protected BaseQuestData() {
        }

        [JsonProperty]
        public QuestType type;

        [JsonProperty]
        public int iterationsDone;

        [JsonProperty]
        public TimerFloat timer;

        [JsonProperty]
        public bool claimed = false;

        [JsonProperty]
        public bool isNew = true;

        /// <summary>
        /// Formats the timer's timeSpan through PrintHelper, or returns an empty string when no
        /// timer is set.
        /// </summary>
        public string GetTime() {
            if (timer != null) {
                return PrintHelper.GetTimeString(timer.timeSpan);
            }

            return string.Empty;
        }
    }
}
