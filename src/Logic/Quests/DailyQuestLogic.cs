using System;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Data.Quests;

namespace Logic.Quests
{
    /// <summary>
    /// One daily quest: count something the club does (exercises, stats, visitor quests, the
    /// daily bonus, an ad) up to a goal. Once claimed it waits out a cooldown, after which its
    /// manager puts a new quest in its place. The main daily quest counts the other daily quests
    /// completed and pays resources as well.
    /// </summary>
    public class DailyQuestLogic : BaseQuestLogic<DailyQuestData>
    {
        /// <summary>
        /// Seconds from a claim to the next quest: the main quest's and the others'.
        /// </summary>
        public static readonly float mainQuestCooldownSeconds = 4f * 60f * 60f;
        public static readonly float questCooldownSeconds = 60f * 60f;

        public DailyQuestLogic(DailyQuestData data) : base(data)
        {
        }

        public DailyQuestType dailyQuestType
        {
            get { return data.dailyQuestType; }
        }

        public Exercise exercise
        {
            get { return data.exercise; }
        }

        public EstateType equipment
        {
            get { return data.equipment; }
        }

        public int relatedId
        {
            get { return data.relatedId; }
        }

        public ResourceType rewardResource
        {
            get { return data.rewardResource; }
        }

        public ResourceType GetRepairResource()
        {
            return data.repairResource;
        }

        public override int iterationsGoal
        {
            get { return data.iterationsGoal; }
        }

        public override QuestReward reward
        {
            get { return new QuestReward() { rewardType = QuestRewardType.Standart, coins = data.rewardCoins, experience = data.rewardExperience }; }
        }

        /// <summary>
        /// The main quest's title is a localization key (its view item localizes it); the others'
        /// are text.
        /// </summary>
        public string title
        {
            get
            {
                if (dailyQuestType == DailyQuestType.DailyQuest)
                    return "dailyQuestTitle_DailyQuest";
                return Loc.Get("dailyQuestTitle_" + dailyQuestType);
            }
        }

        /// <summary>
        /// What to do, with the goal and the exercise, machine, tier or stat filled in.
        /// </summary>
        public string subTitle
        {
            get
            {
                string subject = string.Empty;
                switch (dailyQuestType)
                {
                    case DailyQuestType.Exercise:
                        subject = exercise != null ? Loc.Get(exercise.locNameId) : string.Empty;
                        break;
                    case DailyQuestType.Equipment:
                        subject = equipment != null ? Loc.Get(equipment.locNameId) : string.Empty;
                        break;
                    case DailyQuestType.ExerciseTier:
                        subject = relatedId.ToString();
                        break;
                    case DailyQuestType.Stats:
                        subject = ((ExerciseType)relatedId).ToString();
                        break;
                }
                return Loc.Get("dailyQuestDescription_" + dailyQuestType, iterationsGoal, subject);
            }
        }

        /// <summary>
        /// Adds that many steps, stopping at the goal.
        /// </summary>
        public void CompleteSteps(int steps)
        {
            for (int i = 0; i < steps && !completed; i++)
                CompleteStep();
        }

        /// <summary>
        /// The cooldown starts before the claim is reported, so the claim's listeners already see
        /// the quest waiting.
        /// </summary>
        public override bool Claim()
        {
            if (!completed || claimed)
                return false;

            StartTimer(dailyQuestType == DailyQuestType.DailyQuest ? mainQuestCooldownSeconds : questCooldownSeconds);
            return base.Claim();
        }
    }
}
