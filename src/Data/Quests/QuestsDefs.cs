/*
 * Defines the quest enums: daily quest kinds, quest stages from New through Completed, quest
 * kinds, and visitor quest kinds.
 */
namespace Data.Quests
{
    public enum DailyQuestType
    {
        Stats,
        Exercise,
        ExerciseTier,
        ExerciseTotal,
        Equipment,
        VisitorQuest,
        DailyQuest,
        ClaimDailyReward,
        VideoAd,
    }

    public enum QuestStage
    {
        New,
        InProgress,
        Completed,
    }

    public enum QuestType
    {
        Visitor,
        Daily,
        Sport,
        Assistant,
    }

    public enum VisitorQuestType
    {
        Exercise,
        Stats,
        /// <summary>
        /// None comes last, so a default VisitorQuestType reads as Exercise.
        /// </summary>
        None,
    }
}
