using Core.EventSystem;

namespace Logic.RankAchievementEvents
{
    /// <summary>
    /// A lane quest was claimed.
    /// </summary>
    public class CompleteLaneQuest : StaticEvent<CompleteLaneQuest.Delegate>
    {
        public delegate void Delegate();
    }
}
