namespace Logic.Quests
{
    /// <summary>
    /// What claiming a quest gives: the standard payout, coins, or the visitor turning into a
    /// sportsman.
    /// </summary>
    public enum QuestRewardType
    {
        Standart,
        BecameSportsmen,
        Coins,
    }
}
