// Stand-in for GooglePlayGames.BasicApi.ResponseStatus (Google Play Games SDK), for building and running off-engine.

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Outcome of a Google Play data request (named by the SDK's own events interface in src).
    /// </summary>
    public enum ResponseStatus
    {
    }
}
