using Data;
using Data.Estate;
using Data.Quests;

namespace Logic.Quests
{
    /// <summary>
    /// One wish of a visitor: a given exercise (type Exercise) or stat points of one kind (type
    /// Stats). What the exercises done for it earn is kept in the data until the quest is
    /// claimed.
    /// </summary>
    public class VisitorQuestObjectiveLogic : BaseQuestObjectiveLogic<VisitorQuestObjectiveData>
    {
        public VisitorQuestObjectiveLogic(VisitorQuestObjectiveData data) : base(data)
        {
        }

        public VisitorQuestType type
        {
            get { return data.type; }
        }

        public Exercise exercise
        {
            get { return data.exercise; }
        }

        public ExerciseType exerciseType
        {
            get { return data.exerciseType; }
        }

        public override QuestReward reward
        {
            get
            {
                return new QuestReward()
                {
                    rewardType = data.rewardType,
                    coins = data.accumulatedCoinsReward,
                    experience = data.accumulatedExperienceReward
                };
            }
        }

        /// <summary>
        /// Whether this equipment at that tier serves the wish: the wished exercise's machine at
        /// its tier, or for a stat any machine that trains the stat.
        /// </summary>
        public bool Accepts(EstateType estateType, int tier)
        {
            if (estateType == null)
                return false;

            switch (type)
            {
                case VisitorQuestType.Exercise:
                    return exercise != null && exercise.equipment != null && exercise.equipment.id == estateType.id && exercise.tier == tier;
                case VisitorQuestType.Stats:
                    return StatPoints(estateType.stats, exerciseType) > 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The steps a finished exercise makes: one for the wished exercise, its stat points for a
        /// stat, none otherwise.
        /// </summary>
        public int StepsFor(Exercise done)
        {
            if (done == null)
                return 0;

            switch (type)
            {
                case VisitorQuestType.Exercise:
                    return exercise != null && done.id == exercise.id ? 1 : 0;
                case VisitorQuestType.Stats:
                    return StatPoints(done.stats, exerciseType);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Counts a finished exercise: its profits go to the objective's reward, and the steps it
        /// makes to its progress. False when the exercise does not serve this objective.
        /// </summary>
        public bool OnExerciseDone(Exercise done)
        {
            int steps = StepsFor(done);
            if (steps <= 0 || completed)
                return false;

            data.accumulatedCoinsReward += done.profits.coins;
            data.accumulatedExperienceReward += done.profits.exp;
            CompleteSteps(steps);
            return true;
        }

        public static int StatPoints(Stats stats, ExerciseType statType)
        {
            switch (statType)
            {
                case ExerciseType.Cardio:
                    return stats.cardio;
                case ExerciseType.Torso:
                    return stats.torso;
                case ExerciseType.Arms:
                    return stats.arms;
                case ExerciseType.Legs:
                    return stats.legs;
                default:
                    return 0;
            }
        }
    }
}
