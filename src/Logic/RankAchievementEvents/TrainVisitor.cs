using Core.EventSystem;

namespace Logic.RankAchievementEvents
{
    /// <summary>
    /// A visitor quest was claimed.
    /// </summary>
    public class TrainVisitor : StaticEvent<TrainVisitor.Delegate>
    {
        public delegate void Delegate();
    }
}
