// Stand-in for UnityEngine.SocialPlatforms.ILocalUser (Unity engine), for building and running off-engine.

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// The player on this device: whether they are signed in, and their friends once loaded.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
    }
}
