// Stand-in for GooglePlayGames.BasicApi.Multiplayer.Invitation (Google Play Games SDK), for building and running off-engine.

namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// A multiplayer invitation (named by the SDK's own delegate in src; the game has no multiplayer).
    /// </summary>
    public class Invitation
    {
    }
}
