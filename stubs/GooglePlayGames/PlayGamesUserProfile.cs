// Stand-in for GooglePlayGames.PlayGamesUserProfile (Google Play Games SDK), for building and running off-engine.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// A Google Play user; friends carry no picture and no presence (offline).
    /// </summary>
    public class PlayGamesUserProfile : IUserProfile
    {
        internal PlayGamesUserProfile(string id, string userName)
        {
            this.id = id;
            this.userName = userName;
        }

        public string id { get; internal set; }

        public string userName { get; internal set; }

        public UserState state
        {
            get { return UserState.Offline; }
        }

        public Texture2D image
        {
            get { return null; }
        }
    }
}
