/*
 * Picks random training equipment, exercises, exercise types and difficulty tiers for quests,
 * limited to what the player's level unlocks in the data tables. UpdateAvailability rebuilds the
 * cached exercise-type list and, when the level has changed, the cached equipment list;
 * RandomEquipment and RandomExerciseType also build them lazily when they are empty. Consecutive
 * picks avoid the last one or two choices by keeping their list positions in static fields, so
 * that history is shared by every caller. RandomEquip filters the cached equipment through a
 * caller's predicate. Tiers come from fixed percentage tables driven only by level.
 */
using System;
using System.Collections.Generic;
using Data;
using UnityEngine;
using System.Linq;
using Data.Estate;
using Logic.Core;

//Как это работает
// На уровнях до 7 включительно максимальная сложность тренировки - вторая.
// На последующих уровнях увеличивается вероятность выпадания более тяжелых тренировок.

namespace Logic.Quests
{
    public static class ExerciseEquipSelector
    {
        /// <summary>
        /// Percent chances of tier 1 and tier 2 at fatigue 0, 50 and 100. Tier 3 gets the
        /// remainder, e.g. 90, 5 and 5 at fatigue 0.
        /// </summary>
        private static readonly float TIER_1_PROBABILITY_FATIGUE_0 = 90f;
        private static readonly float TIER_2_PROBABILITY_FATIGUE_0 = 5f;
        private static readonly float TIER_1_PROBABILITY_FATIGUE_50 = 35f;
        private static readonly float TIER_2_PROBABILITY_FATIGUE_50 = 35f;
        private static readonly float TIER_1_PROBABILITY_FATIGUE_100 = 5f;
        private static readonly float TIER_2_PROBABILITY_FATIGUE_100 = 15f;

        /// <summary>
        /// Pairs one equipment entry with the latest result of the caller's predicate.
        /// UpdateRelevancy overwrites the flag on every RandomEquip call.
        /// </summary>
        private class RandomEquipItem
        {
            public bool isRelevant = false;
            public Data.Estate.EstateType equip { get; private set; }

            public RandomEquipItem(Data.Estate.EstateType equip)
            {
                this.equip = equip;
            }
        }

        /// <summary>
        /// equipmentRelevancy and equipmentAvailable are filled together in the same order.
        /// equipmentAvailableLevel records the level they were built for.
        /// </summary>
        static List<RandomEquipItem> equipmentRelevancy = new List<RandomEquipItem>();
        static List<Data.Estate.EstateType> equipmentAvailable = new List<EstateType>();
        static List<Data.ExerciseType> availableExerciseTypes = new List<ExerciseType>();
        static int equipmentAvailableLevel;

        public delegate Boolean Relevancy(Data.Estate.EstateType equip);

        /// <summary>
        /// Positions in equipmentAvailable of the last two RandomEquipment picks, starting at
        /// InvalidId.
        /// </summary>
        static private int prevEquipId1 = Data.Estate.EquipmentData.InvalidId;
        static private int prevEquipId2 = Data.Estate.EquipmentData.InvalidId;

        /// <summary>
        /// The same pick history for RandomExerciseType, as positions in availableExerciseTypes.
        /// </summary>
        static private int prevExerciseType1 = -1;
        static private int prevExerciseType2 = -1;

        /// <summary>
        /// If enough relevant entries pass the filter, count distinct ones are drawn. Otherwise all
        /// of them are returned and the rest are filled by RandomEquipment, which ignores the
        /// predicate and may repeat. Example: count 3 with one relevant piece gives that piece plus
        /// two unfiltered picks. If equipmentRelevancy is still empty, every result comes from
        /// RandomEquipment.
        /// </summary>
        public static List<EstateType> RandomEquip(IGameCore gameCore, bool isSimple, Relevancy func, int count)
        {
            UpdateRelevancy(func);

            List<Data.Estate.EstateType> filteredEquip = new List<Data.Estate.EstateType>();
            List<Data.Estate.EstateType> result = new List<EstateType>();

            foreach (var it in equipmentRelevancy)
            {
                if (it.isRelevant)
                {
                    if (isSimple)
                    {
                        if (it.equip.IsSimple()) filteredEquip.Add(it.equip);
                    }
                    else
                        filteredEquip.Add(it.equip);
                }
            }

            if (filteredEquip.Count >= count)
            {
                while (result.Count < count)
                {
                    // Removing each drawn entry keeps later draws from returning it again.
                    int rand = UnityEngine.Random.Range(0, filteredEquip.Count);
                    result.Add(filteredEquip[rand]);
                    filteredEquip.Remove(filteredEquip[rand]);
                }
            }
            else
            {
                result.AddRange(filteredEquip);

                // Shortfalls are logged only above level 1.
                if (gameCore.playerProfile.level > 1)
                    Debug.LogWarningFormat("RandomEquip : filteredEquip.Count ({0}) < count ({1}), simple = {2}, level = {3}", filteredEquip.Count, count, isSimple, gameCore.playerProfile.level);
                
                for (int i = filteredEquip.Count; i < count; i++)
                {
                    result.Add(RandomEquipment(gameCore));
                }
            }

            return result;
        }

        /// <summary>
        /// needSimple forces tier 1. The first exercise with the rolled tier wins; if none matches,
        /// an error is logged and the first exercise is returned, so equip needs at least one.
        /// </summary>
        public static Exercise RandomExerciseFromEquip(IGameCore gameCore, Data.Estate.EstateType equip, bool needSimple)
        {
            int rand = needSimple ? 1 : RandomTier(gameCore);
            foreach (var ex in equip.exercises)
            {
                if (ex.tier == rand)
                    return ex;
            }

            Debug.LogError("IMPOSIBRU RandomExerciseFromEquip");
            return equip.exercises[0];
        }
        
        private static void UpdateRelevancy(Relevancy func)
        {
            foreach (var item in equipmentRelevancy)
            {
                item.isRelevant = func(item.equip);
            }
        }

        /// <summary>
        /// Uses the same tier matching as RandomExerciseFromEquip, but the equipment comes from
        /// RandomEquipment and exercises are looked up by id in the exercise table.
        /// </summary>
        public static Exercise RandomExercise(IGameCore gameCore)
        {
            Data.Estate.EstateType equip = RandomEquipment(gameCore);

            int tier = RandomTier(gameCore);

            var exercises = DataTables.instance.exercises;
            foreach (int exId in equip.exercisesIds)
            {
                var exercise = exercises[exId];
                if (exercise.tier == tier)
                    return exercise;
            }

            Debug.LogError("RandomExercise : can't find exercise with desired tear");

            return exercises[equip.exercisesIds[0]];
        }

        /// <summary>
        /// Exercise types are rebuilt on every call, equipment only when the level has changed.
        /// Calling this before loading ends logs an error but still runs.
        /// </summary>
        public static void UpdateAvailability(IGameCore gameCore)
        {
            UpdateAvailableExercises(gameCore);
            UpdateAvailableEquipment(gameCore);

            if(!DebugHacks.gamePassedLoading)
            {
                Debug.LogError("calling UpdateAvailability inside loading");
            }
        }

        private static void UpdateAvailableEquipment(IGameCore gameCore)
        {
            if (equipmentAvailable.Count > 0)
            {
                // The cache is reused while it was built for the player's level (a game loaded
                // later may have a lower one); otherwise it is rebuilt from the data table.
                if (equipmentAvailableLevel == gameCore.playerProfile.level)
                    return;

                equipmentAvailable.Clear();
                equipmentRelevancy.Clear();
            }

            equipmentAvailableLevel = gameCore.playerProfile.level;
            foreach (var kvp in Data.DataTables.instance.estateTypes)
            {
                // Keeps only entries whose level requirement the player meets, of Training subtype
                // and with at least one exercise id.
                if (kvp.Value.levelRequirement <= gameCore.playerProfile.level)
                {
                    if (kvp.Value.itemType == EstateType.Subtype.Training && kvp.Value.exercisesIds.Length > 0)
                    {
                        equipmentAvailable.Add(kvp.Value);
                        equipmentRelevancy.Add(new RandomEquipItem(kvp.Value) );
                    }
                }
            }
        }

        private static void UpdateAvailableExercises(IGameCore gameCore)
        {
            // Missing tables are only logged; execution continues.
            if (Data.DataTables.instance == null || Data.DataTables.instance.exercises.Count == 0)
                Debug.LogError("ExerciseEquipSelector used before initializaion");

            // All four types start off. Any exercise whose equipment is unlocked switches on each
            // type with a positive stat, so one piece can enable several types.
            Dictionary<ExerciseType, bool> availableTypes = new Dictionary<ExerciseType, bool>();

            availableExerciseTypes.Clear();

            availableTypes.Add(ExerciseType.Torso, false);
            availableTypes.Add(ExerciseType.Cardio, false);
            availableTypes.Add(ExerciseType.Arms, false);
            availableTypes.Add(ExerciseType.Legs, false);

            foreach (var pair in DataTables.instance.exercises)
            {
                Data.Exercise ex = pair.Value;
                if (ex.equipment != null && ex.equipment.levelRequirement <= gameCore.playerProfile.level)
                {
                    if (ex.equipment.stats.arms > 0) availableTypes[ExerciseType.Arms] = true;
                    if (ex.equipment.stats.cardio > 0) availableTypes[ExerciseType.Cardio] = true;
                    if (ex.equipment.stats.legs > 0) availableTypes[ExerciseType.Legs] = true;
                    if (ex.equipment.stats.torso > 0) availableTypes[ExerciseType.Torso] = true;
                }
            }

            foreach (var p in availableTypes)
            {
                if (p.Value) availableExerciseTypes.Add(p.Key);
            }
        }

        /// <summary>
        /// Builds the cache on first use. Above level 2, a single entry is treated as a stale cache
        /// and rebuilt once. An empty list gives null, and a single entry is returned directly.
        /// </summary>
        public static Data.Estate.EstateType RandomEquipment(IGameCore gameCore)
        {
            if (equipmentAvailable.Count == 0)
                UpdateAvailableEquipment(gameCore);

            if (gameCore.playerProfile.level > 2 && equipmentAvailable.Count == 1)
            {
                Debug.LogError("IMPOSIBRU gameCore.playerProfile.level > 2 && equipmentAvailable.Count == 1");
                UpdateAvailableEquipment(gameCore);
            }

            if (equipmentAvailable.Count == 0)
            {
                Debug.LogError("FATAL ERROR: no available equipment to select");
                return null;
            }
            else if (equipmentAvailable.Count == 1)
            {
                return equipmentAvailable[0];
            }

            // Starting from the previous position forces at least one draw in the loop below. With
            // two entries the result alternates: after position 0 comes 1, and after anything
            // else, including InvalidId, comes 0.
            int rand = prevEquipId1;

            if(equipmentAvailable.Count == 2)
            {
                if (prevEquipId1 == 0) rand = 1;
                else rand = 0;
            }

            if(equipmentAvailable.Count >= 3)
            {
                // Rerolls until the index differs from both recent picks. Example: with three
                // entries and previous picks 2 then 0, only 1 can come out. With three or more
                // entries, at most two are excluded, so the loop ends.
                while (rand == prevEquipId1 || rand == prevEquipId2)
                {
                    rand = UnityEngine.Random.Range(0, equipmentAvailable.Count);
                }
            }

            // Positions are stored rather than entries, so after a rebuild they point at whatever
            // now sits there.
            prevEquipId2 = prevEquipId1;
            prevEquipId1 = rand;

            return equipmentAvailable[rand];
        }

        /// <summary>
        /// Same selection scheme as RandomEquipment, over exercise types. If the list is still
        /// empty after one rebuild, it returns ExerciseType.Unknown.
        /// </summary>
        public static ExerciseType RandomExerciseType(IGameCore gameCore)
        {
            if (availableExerciseTypes.Count == 0)
                UpdateAvailableExercises(gameCore);

            //this should not happen. but it did
            if (availableExerciseTypes.Count == 0)
            {
                Debug.LogError("FATAL ERROR: no available exercise type to select");
                return ExerciseType.Unknown;
            }

            if (availableExerciseTypes.Count == 1)
            {
                return availableExerciseTypes[0];
            }

            int rand = prevExerciseType1;

            if (availableExerciseTypes.Count == 2)
            {
                if (prevExerciseType1 == 0) rand = 1;
                else rand = 0;
            }

            if (availableExerciseTypes.Count >= 3)
            {
                while (rand == prevExerciseType1 || rand == prevExerciseType2)
                {
                    rand = UnityEngine.Random.Range(0, availableExerciseTypes.Count);
                }
            }

            prevExerciseType2 = prevExerciseType1;
            prevExerciseType1 = rand;

            return availableExerciseTypes[rand];
        }

        /// <summary>
        /// Вычисляет тиер тренировки, выпадающей игроку, относительно его уровня.
        /// Чем выше уровень, тем выше вероятность выпадания тренировок старших уровней.
        /// </summary>
        private static int RandomTier(IGameCore gameCore)
        {
            // Levels 5 and below get tier 1. Fatigue is fixed at 0.5, so only the first branch
            // runs and the lerp lands exactly on the fatigue-50 values: 35 for tier 1 and 35 for
            // tier 2.
            int playerLevel = gameCore.playerProfile.level;
            
            const float playerFatigue = 0.5f;

            if (playerLevel <= 5)
            {
                return 1;
            }
            
            float tierPerc1 = 0f;
            float tierPerc2 = 0f;

            if (playerFatigue <= 0.5)
            {
                tierPerc1 = Mathf.Lerp(TIER_1_PROBABILITY_FATIGUE_0, TIER_1_PROBABILITY_FATIGUE_50, playerFatigue*2f);
                tierPerc2 = Mathf.Lerp(TIER_2_PROBABILITY_FATIGUE_0, TIER_2_PROBABILITY_FATIGUE_50, playerFatigue*2f);
            }
            else
            {
                tierPerc1 = Mathf.Lerp(TIER_1_PROBABILITY_FATIGUE_50, TIER_1_PROBABILITY_FATIGUE_100, (playerFatigue - 0.5f)*2f);
                tierPerc2 = Mathf.Lerp(TIER_2_PROBABILITY_FATIGUE_50, TIER_2_PROBABILITY_FATIGUE_100, (playerFatigue - 0.5f)*2f);
            }

            // The integer Range excludes its upper bound, giving 1..99. Values 1–35 give tier 1,
            // 36–70 tier 2, and 71–99 tier 3.
            int rand = UnityEngine.Random.Range(1, 100);
            int maxTier = 1;
            if (rand <= tierPerc1) maxTier = 1;
            else if (rand <= tierPerc1 + tierPerc2) maxTier = 2;
            else maxTier = 3;

            //Для 7 и ниже уровней искусственно занизим вероятность выпадания 3 тира
            if (playerLevel <= 7) maxTier = Mathf.Min(maxTier, 2);

            return maxTier;
        }
    }
}
