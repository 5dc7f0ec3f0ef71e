// Stand-in for GooglePlayGames.BasicApi.UIStatus (Google Play Games SDK), for building and running off-engine.

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// How a Google Play screen ended.
    /// </summary>
    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3
    }
}
