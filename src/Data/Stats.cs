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
        /// One stat and its value; statIndex is the stat's ExersiseType as a number.
        /// </summary>
        public struct SortedStat
        {
            public int statIndex;
            public int statValue;

            public SortedStat(ExersiseType stat, int value)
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
                new SortedStat(ExersiseType.Torso, torso),
                new SortedStat(ExersiseType.Cardio, cardio),
                new SortedStat(ExersiseType.Arms, arms),
                new SortedStat(ExersiseType.Legs, legs),
            };
            return all.OrderByDescending(stat => stat.statValue).ToList();
        }
    }
}
