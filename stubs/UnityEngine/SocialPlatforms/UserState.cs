// Stand-in for UnityEngine.SocialPlatforms.UserState (Unity engine), for building and running off-engine.

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Presence of a user on a social platform.
    /// </summary>
    public enum UserState
    {
        Offline
    }
}
