using Data.Estate;
using Data.PlayerProfile;
using Newtonsoft.Json;

namespace Data.Quests
{
    /// <summary>
    /// A daily quest as saved: its kind, goal and what it is about (an exercise, a machine, a tier
    /// or stat in relatedId), and its reward.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class DailyQuestData : BaseQuestData
    {
        [JsonProperty]
        public DailyQuestType dailyQuestType;

        [JsonProperty]
        public int iterationsGoal = 1;

        /// <summary>
        /// The exercise tier (ExerciseTier) or the stat as an ExerciseType number (Stats).
        /// </summary>
        [JsonProperty]
        public int relatedId;

        [JsonProperty]
        public Exercise exercise;

        [JsonProperty]
        public EstateType equipment;

        [JsonProperty]
        public int rewardCoins;

        [JsonProperty]
        public int rewardExperience;

        /// <summary>
        /// The main daily quest's two resources: the one it rewards and the one that repairs
        /// machines.
        /// </summary>
        [JsonProperty]
        public ResourceType rewardResource;

        [JsonProperty]
        public ResourceType repairResource;

        public DailyQuestData()
        {
            type = QuestType.Daily;
        }
    }
}
