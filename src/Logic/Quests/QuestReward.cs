namespace Logic.Quests
{
    /// <summary>
    /// The payout of a quest or of one of its objectives.
    /// </summary>
    public class QuestReward
    {
        public QuestRewardType rewardType = QuestRewardType.Standart;
        public int coins;
        public int experience;
    }
}
