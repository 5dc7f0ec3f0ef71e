/*
 * Collects game-wide enums for assistant skills, exercise types, rank achievement kinds and user
 * activity. It also declares a delegate that returns a random name for a given gender.
 */
namespace Data
{
    public enum AssistentSkillType
    {
        TrainTimeReduce,
        RavenueIncrease,
        SelfTrainTimeReduce,
        SelfLevelUpExpReduce,
    }

    /// <summary>
    /// Unknown is last, with value 4, so a default-initialised ExerciseType reads as Cardio, not
    /// Unknown.
    /// </summary>
    public enum ExerciseType
    {
        Cardio,
        Torso,
        Arms,
        Legs,
        Unknown,
    }

    /// <summary>
    /// The unique parameter defaults to true, so any caller that leaves it out passes true.
    /// </summary>
    public delegate string GenerateRandomName(Data.Person.PersonAppearance.Gender gender, bool unique = true);

    /// <summary>
    /// Members take values 0 through 21 in the order listed, starting with BuyEquipTotal at 0.
    /// </summary>
    public enum RankAchievementType
    {
        BuyEquipTotal,
        BuyEquip,
        EarnCoins,
        CompleteDailyActivitiesTotal,
        TrainVisitors,
        ExpandGym,
        ReachLevel,
        ReachStyle,
        BuyDecorTotal,
        GetDailyBonus,
        GetDailyBonusDay,
        WatchAd,
        ExpandStorage,
        OpenSportClub,
        OpenSportRoom,
        CompleteTimeQuest,
        CompleteLaneQuest,
        TrainSportsmen,
        BuySportsmen,
        SellSportsmen,
        BuySportResource,
        ExpandSportbench,
    }

    /// <summary>
    /// There is only one member, so a default UserActivityType reads as RewardedVideo.
    /// </summary>
    public enum UserActivityType
    {
        RewardedVideo,
    }
}
