/*
 * Tracks progress on one rank achievement task and builds its display text. Only task,
 * stepsCompleted and claimed are serialized, because of opt-in serialization. completed, steps and
 * progress are recomputed on every read. Task types listed in the shared static levelTasks set
 * count as Level tasks, and their progress is read live from GameCore through GetCurrentLevel. All
 * other types are Iteration tasks, advanced by calling CompleteSteps. Titles and subtitles come
 * from Loc keys built from the task type's name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Data;
using Data.Estate;
using Logic.Core;
using Newtonsoft.Json;

namespace Data
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RankAchievementsTaskData
    {
        public enum TaskType
        {
            Level,
            Iteration
        }

        /// <summary>
        /// Every construction, including one made by the JSON deserializer, makes sure the shared
        /// set is filled before type is read.
        /// </summary>
        public RankAchievementsTaskData()
        {
            InitLevelTasks();
        }

        [JsonProperty]
        public RankAchievementTableData task;
        [JsonProperty]
        public int stepsCompleted;
        [JsonProperty]
        public bool claimed = false;
        public bool completed { get { return GetCompleted(); } }
        public string steps { get { return GetSteps(); } }
        public float progress { get { return GetProgress(); } }

        /// <summary>
        /// Shared by all instances and used only as a set of keys; every stored value is true.
        /// </summary>
        private static Dictionary<RankAchievementType, bool> levelTasks = new Dictionary<RankAchievementType, bool>();
        public TaskType type { get { return levelTasks.ContainsKey(task.type) ? TaskType.Level : TaskType.Iteration; } }

        private void InitLevelTasks()
        {
            // Makes the Add calls run only once, because adding the same keys again would throw on
            // duplicates.
            if (levelTasks.Count > 0)
                return;

            levelTasks.Add(RankAchievementType.ExpandGym, true);
            levelTasks.Add(RankAchievementType.ReachLevel, true);
            levelTasks.Add(RankAchievementType.ReachStyle, true);
            levelTasks.Add(RankAchievementType.GetDailyBonusDay, true);
            levelTasks.Add(RankAchievementType.ExpandStorage, true);
            levelTasks.Add(RankAchievementType.OpenSportClub, true);
            levelTasks.Add(RankAchievementType.OpenSportRoom, true);
            levelTasks.Add(RankAchievementType.ExpandSportbench, true);
            levelTasks.Add(RankAchievementType.BuyEquip, true);
            levelTasks.Add(RankAchievementType.BuyEquipTotal, true);
            levelTasks.Add(RankAchievementType.BuyDecorTotal, true);
        }

        /// <summary>
        /// Clamps the result at the goal. For example, with goal 10 and 8 steps done,
        /// CompleteSteps(5) leaves stepsCompleted at 10.
        /// </summary>
        public void CompleteSteps(int steps)
        {
            stepsCompleted += steps;
            if (stepsCompleted > task.goal)
                stepsCompleted = task.goal;
        }

        /// <summary>
        /// For a BuyEquip task whose id names a Training estate type, returns that type's locNameId
        /// key without localizing it. A bad id is logged, and every other case returns the fixed
        /// fallback text.
        /// </summary>
        private string GetDescription()
        {
            if (task.type == RankAchievementType.BuyEquip)
            {
                var equipTable = DataTables.instance.estateTypes;
                if (equipTable.ContainsKey(task.id) && equipTable[task.id].itemType == EstateType.Subtype.Training)
                    return equipTable[task.id].locNameId;
                else
                    Debug.LogError("RankAchievementsTaskData : wrong equip id");
            }
            return "implement me";
        }

        /// <summary>
        /// Builds "current/goal" text. For example, a ReachLevel task with goal 20 and player level
        /// 12 gives "12/20". OpenSportRoom tasks and a zero goal give empty text. A completed task
        /// shows "goal/goal" even when the live value is higher.
        /// </summary>
        private string GetSteps()
        {
            if (task.type == RankAchievementType.OpenSportRoom)
                return "";
            int currentValue = 0;
            int goalValue = task.goal;
            if (goalValue == 0)
                return string.Empty;
            if (completed)
                return goalValue.ToString() + "/" + goalValue.ToString();
            if (type == TaskType.Iteration)
                currentValue = stepsCompleted;
            else
                currentValue = GetCurrentLevel();
            return currentValue.ToString() + "/" + goalValue.ToString();
        }

        /// <summary>
        /// Returns a fraction for progress display. A completed task returns 1 before any division
        /// happens. For example, an Iteration task with goal 8 and 2 steps done gives 0.25. An
        /// unfinished OpenSportRoom task stays at 0.
        /// </summary>
        private float GetProgress()
        {
            if (completed)
                return 1f;
            if (task.type == RankAchievementType.OpenSportRoom)
                return 0f;
            else if (type == TaskType.Iteration)
                return (float)stepsCompleted / (float)task.goal;
            else
                return (float)GetCurrentLevel() / (float)task.goal;
        }

        /// <summary>
        /// A BuyEquip task completes when either the live owned count or stepsCompleted reaches the
        /// goal. Every other type needs a positive goal and compares it with stepsCompleted for
        /// Iteration tasks or with the live level for Level tasks.
        /// </summary>
        private bool GetCompleted()
        {
            int goalValue = task.goal;
            if (task.type == RankAchievementType.BuyEquip)
            {
                if (goalValue <= GetCurrentLevel())
                {
                    // Reading completed writes the owned count into the serialized stepsCompleted,
                    // and that count can be above the goal. For example, with goal 3 and 4 owned,
                    // stepsCompleted becomes 4.
                    stepsCompleted = GetCurrentLevel();
                    return true;
                }
                return goalValue <= stepsCompleted;
            }
            else
            {
                if (goalValue > 0)
                {
                    if (type == TaskType.Iteration)
                    {
                        if (goalValue <= stepsCompleted)
                            return true;
                    }
                    else
                    {
                        if (goalValue <= GetCurrentLevel())
                            return true;
                    }
                }                
            }
            return false;
        }

        /// <summary>
        /// Reads the live value for a Level-style task from GameCore, picked by task type. Types
        /// not listed here return 0.
        /// </summary>
        public int GetCurrentLevel()
        {
            if (task.type == RankAchievementType.ExpandGym)
            {
                // Subtracts 5 from the club's expand stage before it is compared with the goal;
                // for example, stage 8 reads as 3.
                return GameCore.GetRoomExpandStage(Room.RoomType.Club) - 5;
            }
            else if (task.type == RankAchievementType.ReachLevel)
            {
                return GameCore.GetPlayerLevel();
            }
            else if (task.type == RankAchievementType.ReachStyle)
            {
                return GameCore.GetRoomStyle();
            }
            else if (task.type == RankAchievementType.GetDailyBonusDay)
            {
                return GameCore.GetDailyBonusDay();
            }
            else if (task.type == RankAchievementType.ExpandStorage)
            {
                return GameCore.GetStorageCapacity();
            }
            else if (task.type == RankAchievementType.OpenSportClub)
            {
                // Reduces the sport club's stage to 0 or 1, so a goal of 1 is met as soon as the
                // stage is positive.
                return GameCore.GetRoomExpandStage(Room.RoomType.SportClub) <= 0 ? 0 : 1;
            }
            else if (task.type == RankAchievementType.OpenSportRoom)
            {
                return GameCore.GetRoomExpandStage(Room.RoomType.SportClub);
            }
            else if (task.type == RankAchievementType.ExpandSportbench)
            {
                return GameCore.GetSportsmenCapacity();
            }
            else if (task.type == RankAchievementType.BuyEquip)
            {
                // Counts the id as Training equipment first and, only if that count is zero, as
                // Sport equipment.
                int count = GameCore.GetEquipCount(task.id, EstateType.Subtype.Training);
                if (count == 0)
                    count = GameCore.GetEquipCount(task.id, EstateType.Subtype.Sport);
                return count;
            }
            else if (task.type == RankAchievementType.BuyEquipTotal)
            {
                // The total passes -1 as the id instead of task.id.
                return GameCore.GetEquipCount(-1, EstateType.Subtype.Training);
            }
            else if (task.type == RankAchievementType.BuyDecorTotal)
            {
                int decorCount = GameCore.GetEquipCount(-1, EstateType.Subtype.Decor);
                int activeDecorCount = GameCore.GetEquipCount(-1, EstateType.Subtype.ActiveDecor);
                // The decor total adds plain decor and active decor together.
                return decorCount + activeDecorCount;
            }
            return 0;
        }

        /// <summary>
        /// Only goals 2 and 3 have localized room names. Any other goal is logged and shown as
        /// "Room #" followed by the goal number.
        /// </summary>
        private string LocalizedRoomName()
        {
            if (task.goal == 2)
                return Loc.Get("unlockSportClubRoom2Header");
            else if (task.goal == 3)
                return Loc.Get("unlockSportClubRoom3Header");
            else
            {
                Debug.LogError(("No localization name for sport room " + task.goal));
                return "Room #" + task.goal;
            }
        }

        /// <summary>
        /// The key is the task type name plus "Header"; for example, ReachLevel becomes
        /// "ReachLevelHeader".
        /// </summary>
        public string GetTitle()
        {
            return Loc.Get(task.type.ToString() + "Header");
        }

        public string GetSubTitle()
        {
            // The subtitle key is the type name plus "Message". OpenSportRoom puts the room name
            // into {0}. BuyEquip puts the goal into {0} and the equipment name into {1}. Other
            // types insert the goal only when the text contains a brace.
            string str = Loc.Get(task.type.ToString() + "Message");
            if (task.type == RankAchievementType.OpenSportRoom)
                return string.Format(str, LocalizedRoomName());
            else if (task.type == RankAchievementType.BuyEquip)
                return string.Format(str, task.goal, LocalizedEquipName(task.id));
            else if (str.Contains("{"))
                return string.Format(str, task.goal);
            else
                return str;
        }

        /// <summary>
        /// Localizes an estate type's name. An unknown id is logged and shown as the raw number.
        /// </summary>
        public string LocalizedEquipName(int id)
        {
            var equipTable = DataTables.instance.estateTypes;
            if (equipTable.ContainsKey(id))
            {
                return Loc.Get(equipTable[id].locNameId);
            }
            else
            {
                Debug.LogError("LocalizedEquipName wrong id " + id);
                return id.ToString();
            }
        }
    }
}
