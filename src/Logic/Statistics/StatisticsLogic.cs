using System;
using Data;
using Data.Quests;
using Logic.Characters;

namespace Logic.Statistics
{
    /// <summary>
    /// Counts what happens in the club for the daily quests: every finished exercise, the stats it
    /// raised and every completed quest, each reported through its event.
    /// </summary>
    public class StatisticsLogic
    {
        /// <summary>(person, exercise) for each exercise that ran to its end or was skipped.</summary>
        public event Action<Person, Exercise> OnStatisticsUpdated_EndExercise;

        /// <summary>(stat, points) for each stat a finished exercise raised.</summary>
        public event Action<ExerciseType, int> OnStatisticsUpdated_StatsUp;

        public event Action<QuestType> OnStatisticsUpdated_QuestCompleted;

        public StatisticsLogic()
        {
            CharacterEndedExerciseEvent.Event += OnCharacterEndedExercise;
        }

        public void OnDestroy()
        {
            CharacterEndedExerciseEvent.Event -= OnCharacterEndedExercise;
        }

        public void OnQuestCompleted(QuestType questType)
        {
            if (OnStatisticsUpdated_QuestCompleted != null)
                OnStatisticsUpdated_QuestCompleted(questType);
        }

        void OnCharacterEndedExercise(Person person, Logic.Estate.Equipment equipment, Exercise exercise, bool skipped)
        {
            if (exercise == null)
                return;

            if (OnStatisticsUpdated_EndExercise != null)
                OnStatisticsUpdated_EndExercise(person, exercise);

            ReportStat(ExerciseType.Cardio, exercise.stats.cardio);
            ReportStat(ExerciseType.Torso, exercise.stats.torso);
            ReportStat(ExerciseType.Arms, exercise.stats.arms);
            ReportStat(ExerciseType.Legs, exercise.stats.legs);
        }

        void ReportStat(ExerciseType type, int points)
        {
            if (points > 0 && OnStatisticsUpdated_StatsUp != null)
                OnStatisticsUpdated_StatsUp(type, points);
        }
    }
}
