using System;
using Core;
using Data;
using Data.Estate;
using Data.Estate.Info;
using Data.Quests;
using Logic.Player;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Quests
{
    /// <summary>
    /// The quest a visitor brings to the club (or an assistant's level-up workout): wishes done in
    /// order, each paying what its exercises earned. A kicked visitor leaves the quest behind as
    /// a slot that stays taken until its timer runs out or the player pays to skip it.
    /// </summary>
    public class VisitorQuestLogic : BaseQuestLogicWithObjectives<VisitorQuestData, VisitorQuestObjectiveLogic, VisitorQuestObjectiveData>
    {
        /// <summary>
        /// Seconds a kicked visitor's slot stays taken.
        /// </summary>
        public static readonly float kickedSlotSeconds = 120f;

        readonly IPlayerProfileManager playerProfile;

        public VisitorQuestLogic(VisitorQuestData data, IPlayerProfileManager playerProfile) : base(data)
        {
            this.playerProfile = playerProfile;
        }

        public int visitorId
        {
            get { return data.visitorId; }
        }

        public string visitorName { get; set; }

        public void AddObjective(VisitorQuestObjectiveData objectiveData)
        {
            AddObjective(new VisitorQuestObjectiveLogic(objectiveData));
        }

        /// <summary>
        /// The visitor takes only the machine and tier its current wish asks for; with every wish
        /// done, or while the slot waits after a kick, nothing.
        /// </summary>
        public bool CanUseEquipment(EstateType estateType, int tier)
        {
            if (timer != null)
                return false;

            VisitorQuestObjectiveLogic objective = currentObjective;
            return objective != null && objective.Accepts(estateType, tier);
        }

        /// <summary>
        /// Counts a finished exercise toward the current wish; false when it does not serve it.
        /// </summary>
        public bool OnExerciseDone(Exercise exercise)
        {
            if (timer != null)
                return false;

            VisitorQuestObjectiveLogic objective = currentObjective;
            return objective != null && objective.OnExerciseDone(exercise);
        }

        /// <summary>
        /// The visitor was sent away: the quest becomes a waiting slot.
        /// </summary>
        public void OnVisitorKick()
        {
            StartTimer(kickedSlotSeconds);
        }

        /// <summary>
        /// Bucks that end the slot's wait now; nothing to pay without a timer.
        /// </summary>
        public Cost PriceToSkip()
        {
            int seconds = timer != null ? (int)Math.Ceiling(timer.secondsToFinish) : 0;
            return new Cost(Cost.CostType.BucksOnly, DynamicPrice.GetSkipCost(seconds));
        }

        /// <summary>
        /// Pays the skip price and ends the slot's wait; the run-out then frees the slot.
        /// </summary>
        public void OnTrySkipQuest()
        {
            if (timer == null || timer.secondsToFinish <= 0)
                return;

            if (playerProfile.SpendMoney(PriceToSkip(), new MoneyInfo("ClientQuest", "SkipVisitorSlot"), false))
                timer.Complete();
        }

        /// <summary>
        /// What the quest will pay: the earnings of the wishes so far plus, for each wish still
        /// open, its exercise's profits for the steps left. A stat wish has no set exercise: for
        /// the current one the selected machine's first exercise that trains the stat is counted.
        /// </summary>
        public QuestReward CalculateEstimatedRewards(IEquipmentInfo selectedEquipment)
        {
            QuestReward estimate = new QuestReward() { rewardType = reward.rewardType };
            VisitorQuestObjectiveLogic current = currentObjective;

            foreach (VisitorQuestObjectiveLogic objective in objectives)
            {
                QuestReward earned = objective.reward;
                estimate.coins += earned.coins;
                estimate.experience += earned.experience;

                if (objective.completed)
                    continue;

                Exercise exercise = objective.exercise;
                if (objective.type == VisitorQuestType.Stats)
                {
                    exercise = null;
                    if (objective == current && selectedEquipment != null && selectedEquipment.estateType != null && selectedEquipment.estateType.exercises != null)
                    {
                        foreach (Exercise candidate in selectedEquipment.estateType.exercises)
                        {
                            if (candidate != null && objective.StepsFor(candidate) > 0)
                            {
                                exercise = candidate;
                                break;
                            }
                        }
                    }
                }

                int steps = exercise != null ? objective.StepsFor(exercise) : 0;
                if (steps <= 0)
                    continue;

                int left = objective.iterationsGoal - objective.iterationsDone;
                int exercisesLeft = (left + steps - 1) / steps;
                estimate.coins += exercise.profits.coins * exercisesLeft;
                estimate.experience += exercise.profits.exp * exercisesLeft;
            }

            return estimate;
        }
    }
}
