using System;
using System.Linq;
using CustomAssets.Lists;
using Data;
using Data.PlayerProfile;
using UnityEngine;

namespace View.UI
{
    /// <summary>
    /// The sprite lists the UI picks icons from, loaded once through
    /// SingletonResource&lt;GUICollections&gt;. A new instance fills each list with one sprite per
    /// entry its users index (exercise icons and tiers from the exercise table, one per stat, per
    /// storage resource, per rank achievement and per bank shop row), each loaded from Resources
    /// by a path under "UI/Icons/" (blank placeholder art off-engine).
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/GUI Collections")]
    public class GUICollections : ScriptableObject
    {
        public RankAchievementIconList rankAchievementIconList;
        public SpritesList exerciseSpritesList;
        public SpritesList exerciseLevelSpritesList;
        public SpritesList stateSpritesList;
        public SpritesList shopBankTextures;
        public StorageIconsList storageIcons;
        public TextIconsLibrary textIconsSmallLibrary;

        public GUICollections()
        {
            var exercises = DataTables.instance.exercises.Values;
            int exerciseIcons = exercises.Any() ? exercises.Max(e => e.icon) + 1 : 0;
            int exerciseTiers = exercises.Any() ? exercises.Max(e => e.tier) + 1 : 0;
            var stats = Enum.GetNames(typeof(ExerciseType));

            exerciseSpritesList = CreateSpritesList("UI/Icons/Exercises/", Enumerable.Range(0, exerciseIcons).Select(i => i.ToString()).ToArray());
            exerciseLevelSpritesList = CreateSpritesList("UI/Icons/ExerciseTiers/", Enumerable.Range(0, exerciseTiers).Select(i => i.ToString()).ToArray());
            stateSpritesList = CreateSpritesList("UI/Icons/Stats/", stats);
            shopBankTextures = CreateSpritesList("UI/Icons/Bank/", Enumerable.Range(0, DataTables.instance.bankShop.rows.Length).Select(i => i.ToString()).ToArray());

            storageIcons = CreateInstance<StorageIconsList>();
            storageIcons.items = Enum.GetNames(typeof(ResourceType))
                .Select(name => new StorageIconsList.StorageIconDesc { sprite = LoadIcon("UI/Icons/Storage/" + name), name = name })
                .ToArray();

            rankAchievementIconList = CreateInstance<RankAchievementIconList>();
            rankAchievementIconList.items = Enum.GetNames(typeof(RankAchievementType))
                .Select(name => new RankAchievementIconList.RankAchievementItemDesc { sprite = LoadIcon("UI/Icons/RankAchievements/" + name) })
                .ToArray();

            textIconsSmallLibrary = new TextIconsLibrary();
            textIconsSmallLibrary.statIcons = stats.Select(name => LoadIcon("UI/Icons/StatsSmall/" + name)).ToArray();
        }

        /// <summary>
        /// Index of the exercise type's icon in stateSpritesList.
        /// </summary>
        public static int GetIconIdxForExerciseType(ExerciseType type)
        {
            return (int)type;
        }

        static SpritesList CreateSpritesList(string folder, string[] names)
        {
            var list = CreateInstance<SpritesList>();
            list.array = names.Select(name => LoadIcon(folder + name)).ToArray();
            return list;
        }

        static Sprite LoadIcon(string path)
        {
            return Resources.Load<Sprite>(path);
        }
    }
}
