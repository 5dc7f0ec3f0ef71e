namespace Logic.Facades
{
    /// <summary>
    /// The kind of a sport quest reward; rewards are listed in this order.
    /// </summary>
    public enum SportQuestRewardType
    {
        Coin,
        Resource,
        Experience,
        FitPoints,
        Fitbucks,
    }
}
