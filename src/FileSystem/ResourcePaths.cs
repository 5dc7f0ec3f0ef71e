/*
 * Collects the strings used to find the game's data: nested classes of constants in the
 * Resources-relative form that ParserCSV's readers pass to Resources.Load, and properties that
 * build absolute save-file paths at run time. The constants are compile-time values, so an asset
 * renamed without changing its constant is no longer found; a path that matches no asset makes the
 * table readers log an error and return null.
 */
using System.IO;
using UnityEngine;

namespace FileSystem
{
    /// <summary>
    /// Where the game's data lives: balance tables and texts as Resources paths (no extension),
    /// saves as files under the persistent data folder.
    /// </summary>
    public static class ResourcePaths
    {
        public static class BalanceTables
        {
            public const string equipmentShop = "BalanceTables/equipmentShop";
            public const string decorShop = "BalanceTables/decorShop";
            public const string bankShop = "BalanceTables/bankShop";
            public const string resourceShop = "BalanceTables/resourceShop";
            public const string rankAchievements = "BalanceTables/rankAchievements";
            public const string rankReward = "BalanceTables/rankReward";
            public const string playerLevels = "BalanceTables/playerLevels";
            public const string dailyBonusRewards = "BalanceTables/dailyBonusRewards";
            public const string dailyBonusDays = "BalanceTables/dailyBonusDays";
            public const string storageCapacity = "BalanceTables/storageCapacity";
            public const string wallFloorShop = "BalanceTables/wallFloorShop";
            public const string expand = "BalanceTables/expand";
            public const string iapAndroid = "BalanceTables/iapAndroid";
            public const string laneQuestsCount = "BalanceTables/laneQuestsCount";
            public const string estateTypes = "BalanceTables/estateTypes";
            public const string equipmentUpgrades = "BalanceTables/equipmentUpgrades";
            public const string costumes = "BalanceTables/costumes";
            public const string clubStyle = "BalanceTables/clubStyle";
            public const string capacityLevels = "BalanceTables/capacityLevels";
            public const string memberBodies = "BalanceTables/memberBodies";
            public const string sportCostumes = "BalanceTables/sportCostumes";
            public const string resourcesInfo = "BalanceTables/resourcesInfo";
            public const string exercises = "BalanceTables/exercises";
            public const string personFirstNames = "BalanceTables/personFirstNames";
            public const string personLastNames = "BalanceTables/personLastNames";
            public const string sportResourceData = "BalanceTables/sportResourceData";
            public const string sportEquipData = "BalanceTables/sportEquipData";
            public const string sportExercises = "BalanceTables/sportExercises";
            public const string sportsmen = "BalanceTables/sportsmen";
            public const string sportsmenStorageCapacity = "BalanceTables/sportsmenStorageCapacity";
            public const string assistantLevelUpDatas = "BalanceTables/assistantLevelUpDatas";
            public const string assistentHireInfos = "BalanceTables/assistentHireInfos";
            public const string assistentSkillInfos = "BalanceTables/assistentSkillInfos";
            public const string personsPhrases = "BalanceTables/personsPhrases";
            public const string promoPurchases = "BalanceTables/promoPurchases";
            public const string balance = "BalanceTables/balance";
            /// <summary>
            /// These two entries name the localization tables; they sit in this class although
            /// their folder is Localization, not BalanceTables.
            /// </summary>
            public const string localizationText = "Localization/localizationText";
            public const string localizationLanguages = "Localization/localizationLanguages";
        }

        /// <summary>
        /// Uses the same Resources path form as the tables, under a DemoLevels folder.
        /// </summary>
        public static class DemoLevels
        {
            public const string premadeFriend = "DemoLevels/premadeFriend";
        }

        /// <summary>
        /// Read each time, so a change of the persistent data folder is followed.
        /// </summary>
        public static class Persistent
        {
            public static string saveGameFullPath
            {
                // Path.Combine adds the platform separator, so a persistent folder of /data/files
                // gives /data/files/savegame.json.
                get { return Path.Combine(Application.persistentDataPath, "savegame.json"); }
            }

            public static string saveGameFriendFullPath
            {
                // A different file name in the same folder, so writing this path leaves the
                // player's own save file untouched.
                get { return Path.Combine(Application.persistentDataPath, "savegame_friend.json"); }
            }
        }
    }
}
