// Stand-in for UnityEngine.SocialPlatforms.IUserProfile (Unity engine), for building and running off-engine.

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// A user known to a social platform: the signed-in player or one of their friends.
    /// </summary>
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
        UserState state { get; }
        Texture2D image { get; }
    }
}
