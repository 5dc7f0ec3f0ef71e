// Stand-in for GooglePlayGames.PlayGamesLocalUser (Google Play Games SDK), for building and running off-engine.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The signed-in player as the platform sees it; friends are empty until LoadFriends.
    /// </summary>
    public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser
    {
        internal PlayGamesLocalUser() : base(null, null)
        {
            friends = new IUserProfile[0];
        }

        public bool authenticated { get; internal set; }

        public IUserProfile[] friends { get; internal set; }
    }
}
