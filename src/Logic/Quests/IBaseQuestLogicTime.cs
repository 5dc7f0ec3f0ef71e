namespace Logic.Quests
{
    /// <summary>
    /// A quest whose timer is ticked every frame while it is subscribed through
    /// QuestsEvents.SubscribeTimeUpdate.
    /// </summary>
    public interface IBaseQuestLogicTime
    {
        void UpdateTime();
    }
}
