/*
 * Visitor quest objective: its type, accumulated experience and coin rewards, the target exercise
 * type or exercise, the reward type and the required equipment upgrade level.
 */
using UnityEngine;
using Newtonsoft.Json;
using Core;

namespace Data.Quests {
    public class VisitorQuestObjectiveData : BaseQuestObjectiveData {
        public VisitorQuestType type = VisitorQuestType.None;

        public int accumulatedExperienceReward = 0;
        public int accumulatedCoinsReward = 0;

        public ExerciseType exerciseType;
        public Exercise exercise;
        public Logic.Quests.QuestRewardType rewardType;
        public int equipmentUpgradeLevel;
    }
}
