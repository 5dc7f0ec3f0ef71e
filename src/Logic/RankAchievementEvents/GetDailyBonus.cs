using Core.EventSystem;

namespace Logic.RankAchievementEvents
{
    /// <summary>
    /// The daily bonus was taken.
    /// </summary>
    public class GetDailyBonus : StaticEvent<GetDailyBonus.Delegate>
    {
        public delegate void Delegate();
    }
}
