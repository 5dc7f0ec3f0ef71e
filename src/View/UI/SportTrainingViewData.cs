using System.Collections.Generic;
using Data;
using Data.Person;
using Logic.Facades;
using Logic.Player;
using UnityEngine;

namespace View.UI
{
    /// <summary>
    /// The trainings one piece of sport equipment offers, as the training window lists them: who
    /// is trained into whom, how many such sportsmen are free, the resource used and how many the
    /// storage holds, and how long it takes.
    /// </summary>
    public class SportTrainingViewData
    {
        public class ExerciseViewData
        {
            public string name;
            public Sprite trainFromIcon;
            public Sprite trainToIcon;
            public int sportsmenCount;
            public Sprite resourceIcon;
            public int resourceCount;
            public string duration;
        }

        public string headerText = string.Empty;
        public readonly List<ExerciseViewData> exercises = new List<ExerciseViewData>();

        public SportTrainingViewData(List<SportExercise> sportExercises, LogicStorage storage, LogicSportsmen sportsmanManager, LogicSportAgency sportAgencyLogic)
        {
            foreach (SportExercise exercise in sportExercises)
            {
                exercises.Add(new ExerciseViewData
                {
                    name = Loc.Get(string.IsNullOrEmpty(exercise.sportLocNameId) ? "sportsman" + (int)exercise.trainTo + "Name" : exercise.sportLocNameId),
                    trainFromIcon = SportLaneQuestInfoViewData.GetSportsmanSprite(exercise.trainFrom),
                    trainToIcon = SportLaneQuestInfoViewData.GetSportsmanSprite(exercise.trainTo),
                    sportsmenCount = sportsmanManager.GetSportsmanCount(exercise.trainFrom, null, PersonState.Idle, PersonState.ExerciseComplete),
                    resourceIcon = Cost.GetSprite(exercise.needResource),
                    resourceCount = storage.GetResourcesCount(exercise.needResource),
                    duration = PrintHelper.GetShortTimeString(exercise.duration)
                });
            }
        }
    }
}
