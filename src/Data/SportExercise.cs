using System;
using Data.Person;
using Data.PlayerProfile;

namespace Data
{
    /// <summary>
    /// One training of the sport club: on sport equipment equipmentId, using the equipment's
    /// exercise at index exerciseTier, a sportsman of type trainFrom spends one needResource and
    /// becomes trainTo after duration.
    /// </summary>
    public class SportExercise
    {
        public const int InvalidId = -1;

        public int id = InvalidId;
        public int equipmentId;
        public int exerciseTier;
        public SportsmanType trainFrom;
        public SportsmanType trainTo;
        public ResourceType needResource;
        public TimeSpan duration;
        /// <summary>
        /// Set when the tables are linked: the trainTo sportsman's name id, or "".
        /// </summary>
        [FileSystem.CSVName("")]
        public string sportLocNameId;
    }
}
