using System.Collections.Generic;
using System.Linq;

namespace Data
{
    /// <summary>
    /// Experience an exercise gives to each body stat.
    /// </summary>
    public struct Stats
    {
        public int torso;
        public int cardio;
        public int arms;
        public int legs;

        /// <summary>
        /// One stat and its value; statIndex is the stat's ExerciseType as a number.
        /// </summary>
        public struct SortedStat
        {
            public int statIndex;
            public int statValue;

            public SortedStat(ExerciseType stat, int value)
            {
                statIndex = (int)stat;
                statValue = value;
            }
        }

        /// <summary>
        /// All four stats, highest value first; equal values keep the order torso, cardio, arms,
        /// legs.
        /// </summary>
        public List<SortedStat> GetSorted()
        {
            List<SortedStat> all = new List<SortedStat>
            {
                new SortedStat(ExerciseType.Torso, torso),
                new SortedStat(ExerciseType.Cardio, cardio),
                new SortedStat(ExerciseType.Arms, arms),
                new SortedStat(ExerciseType.Legs, legs),
            };
            return all.OrderByDescending(stat => stat.statValue).ToList();
        }
    }
}
