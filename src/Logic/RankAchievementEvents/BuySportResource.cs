using Core.EventSystem;

namespace Logic.RankAchievementEvents
{
    /// <summary>
    /// A sport resource was bought in the shop.
    /// </summary>
    public class BuySportResource : StaticEvent<BuySportResource.Delegate>
    {
        public delegate void Delegate();
    }
}
