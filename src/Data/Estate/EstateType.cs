/*
 * Describes one catalog type of equipment loaded from a balance CSV. CSVName attributes map
 * columns either to fields or to private setters, and those setters fill fixed three-slot arrays.
 * exercisesIds holds the ids from columns ex1 to ex3, while exercises holds resolved Exercise
 * objects whose position gives the tier that GetExerciseTier reports.
 */
using System;
using System.Linq;
using Logic.Serialization.Converters;
using Newtonsoft.Json;

namespace Data.Estate
{
    [JsonConverter(typeof(EstateTypeJsonConverter))]
    public class EstateType
    {
        public int id;
        public string locNameId;

        /// <summary>
        /// Parses the value case-insensitively, so 'training' and 'Training' both give
        /// Subtype.Training. An unknown name returns false instead of throwing and leaves itemType
        /// unchanged.
        /// </summary>
        [FileSystem.CSVName("ItemType")]
        private bool SetItemType(string value)
        {
            try
            {
                itemType = (Subtype)Enum.Parse(typeof(Subtype), value, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Stays Training when the column is missing or fails to parse.
        /// </summary>
        public Subtype itemType = Subtype.Training;
        public int resourceId;
        [FileSystem.CSVName("level requirement")]
        public int levelRequirement;
        [FileSystem.CSVName("assemble time")]
        public TimeSpan assemblyTime;
        [FileSystem.CSVName("")]
        public int[] exercisesIds = new int[] { -1, -1, -1 };
        [FileSystem.CSVName("")]
        public Stats stats;
        [FileSystem.CSVName("")]
        public Cost price = null;
        public int style;
        public Exercise[] exercises;
        /// <summary>
        /// Filled from the three gymSize columns; -1 marks a slot that no column has set.
        /// </summary>
        public int[] countForGymSize = new int[] { -1, -1, -1 };

        [FileSystem.CSVName("ex1")]
        private void AddExercise1(int value)
        {
            exercisesIds[0] = value;
        }

        [FileSystem.CSVName("ex2")]
        private void AddExercise2(int value)
        {
            exercisesIds[1] = value;
        }

        [FileSystem.CSVName("ex3")]
        private void AddExercise3(int value)
        {
            exercisesIds[2] = value;
        }

        /// <summary>
        /// Returns the index of the first exercise whose id matches, e.g. 1 when it sits in the
        /// second slot, or -1 when none matches. exercises must be non-null.
        /// </summary>
        public int GetExerciseTier(Exercise exercise)
        {
            for (int i = 0; i < exercises.Length; i++)
            {
                if (exercises[i].id == exercise.id)
                    return i;
            }

            return -1;
        }

        [FileSystem.CSVName("gymSize for second")]
        private void AddSizeCount1(int value)
        {
            countForGymSize[0] = value;
        }

        [FileSystem.CSVName("gymSize for third")]
        private void AddSizeCount2(int value)
        {
            countForGymSize[1] = value;
        }

        [FileSystem.CSVName("gymSize for fourth")]
        private void AddSizeCount3(int value)
        {
            countForGymSize[2] = value;
        }


        /// <summary>
        /// The comparison is inclusive: with a threshold of 5, a requirement of 5 is simple and 6
        /// is not.
        /// </summary>
        public bool IsSimple()
        {
            var threshold = DataTables.instance.balanceData.Quests.VisitorQuests.simpleEquipmentLevelThreshold;
            return levelRequirement <= threshold;
        }

        public enum Subtype
        {
            Training, // тренажер
            Decor, // просто декор
            ActiveDecor, //декор, предоставляющий услугу (каприн успокаивает...)
            Chair, // сидение
            Door, // дошка для пинков
            AdvertisingTV, // телевизор с рекламой
            Sport, //площадка для сдачи экзаменов на пояса
        }

        public EstateType()
        {
        }

        /// <summary>
        /// source.exercises must be non-null. Each exercise is copied, but every copy still points
        /// at the source's EstateType through its equipment field. exercisesIds and countForGymSize
        /// are the same array objects as in the source, so writing a slot in one instance changes
        /// the other.
        /// </summary>
        public EstateType(EstateType source)
        {
            id = source.id;
            locNameId = source.locNameId;
            itemType = source.itemType;
            resourceId = source.resourceId;
            levelRequirement = source.levelRequirement;
            assemblyTime = source.assemblyTime;
            exercisesIds = source.exercisesIds;
            stats = source.stats;
            price = source.price;
            style = source.style;
            exercises = source.exercises.Select(e => new Exercise(e)).ToArray();
            countForGymSize = source.countForGymSize;
        }
    }
}
