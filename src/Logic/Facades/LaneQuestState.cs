namespace Logic.Facades
{
    /// <summary>
    /// The phase of the sport lane: the first tutorial quest, a round of quests running, or the
    /// cooldown before the next round.
    /// </summary>
    public enum LaneQuestState
    {
        Tutorial,
        ProgressAccumulation,
        WaitForNewQuests,
    }
}
