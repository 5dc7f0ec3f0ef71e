/*
 * Describes one exercise done on equipment, read from a CSV row. Private setters tagged with
 * CSVName write single columns into the profits and stats members, and turn the interrupt column
 * into an InterruptType. The copy constructor copies every field but keeps the same equipment
 * reference; EstateType's copy constructor uses it when it copies its exercises.
 */
using System;
using Data.Estate;
using Logic.Serialization.Converters;
using Newtonsoft.Json;

namespace Data
{
    [JsonConverter(typeof(ExerciseJsonConverter))]
    public class Exercise
    {
        public EstateType equipment;
        public int id;
        public string locNameId;
        [FileSystem.CSVName("icon_id")]
        public int icon;
        /// <summary>
        /// The tier is read from the icon2_id column, and IsSimple treats tier 1 as simple.
        /// </summary>
        [FileSystem.CSVName("icon2_id")]
        public int tier;
        [FileSystem.CSVName("character anim")]
        public int characterAnimation;
        [FileSystem.CSVName("equipment anim")]
        public int equipmentSubAnimation;
        [FileSystem.CSVName("workstation lvl")]
        public int workstationLevel;
        [FileSystem.CSVName("duration")]
        public TimeSpan duration;
        [FileSystem.CSVName("energy cost")]
        public int energyCost;
        [FileSystem.CSVName("")]
        public Profits profits;
        /// <summary>
        /// profits is a struct field, so these setters change its members in place on this
        /// instance.
        /// </summary>
        [FileSystem.CSVName("profit coins")]
        private void ParseProfitsCoins(int coins)
        {
            profits.coins = coins;
        }
        [FileSystem.CSVName("profit exp")]
        private void ParseProfitsExp(int exp)
        {
            profits.exp = exp;
        }

        [FileSystem.CSVName("FitPoints")]
        private void ParseProfitsFitPoints(int fitpoints)
        {
            profits.fitpoints = fitpoints;
        }
		[FileSystem.CSVName("")]
		public Stats stats;
        [FileSystem.CSVName("Torso exp")]
        private void ParseStatsTorso(int value)
        {
            stats.torso = value;
        }

        [FileSystem.CSVName("Cardio exp")]
        private void ParseStatsCardio(int value)
        {
            stats.cardio = value;
        }

        [FileSystem.CSVName("Arms exp")]
        private void ParseStatsArms(int value)
        {
            stats.arms = value;
        }

        [FileSystem.CSVName("Legs exp")]
        private void ParseStatsLegs(int value)
        {
            stats.legs = value;
        }

        public enum InterruptType
        {
            Uninterruptable,
            ForBucks,
            ForFree
        };

        public InterruptType interruptType;

        /// <summary>
        /// Matching is exact and case-sensitive: 'for_free' gives ForFree, while 'For_Free' or an
        /// empty cell throws an ArgumentException that names the 'Interrupt option' column.
        /// </summary>
        [FileSystem.CSVName("Interrupt option")]
        private void ParseInterruptType(string value)
        {
            if (value == "uninterruptable")
                interruptType = InterruptType.Uninterruptable;
            else if (value == "for_free")
                interruptType = InterruptType.ForFree;
            else if (value == "for_bucks")
                interruptType = InterruptType.ForBucks;
            else
                throw new ArgumentException(string.Format("Invalid value '{0}'.", value), "Interrupt option");
        }

        public struct Profits
        {
            public int coins;
            public int exp;
            public int fitpoints;
        };

        public Exercise()
        {
        }

        public Exercise(Exercise source)
        {
            equipment = source.equipment;
            id = source.id;
            locNameId = source.locNameId;
            icon = source.icon;
            tier = source.tier;
            characterAnimation = source.characterAnimation;
            equipmentSubAnimation = source.equipmentSubAnimation;
            workstationLevel = source.workstationLevel;
            duration = source.duration;
            energyCost = source.energyCost;
            profits = source.profits;
            stats = source.stats;
            interruptType = source.interruptType;
        }

        public bool IsSimple()
        {
            return tier == 1;
        }

        /// <summary>
        /// Defers to the equipment's level-requirement check, so equipment must be set.
        /// </summary>
        public bool IsEquipSimple()
        {
            return equipment.IsSimple();
        }
    }
}
