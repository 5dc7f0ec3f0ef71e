// Stand-in for GooglePlayGames.BasicApi.Events.IEvent (Google Play Games SDK), for building and running off-engine.

namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// A Google Play event counter (named by the SDK's own events interface in src; nothing reads it).
    /// </summary>
    public interface IEvent
    {
    }
}
