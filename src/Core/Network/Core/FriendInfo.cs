using Newtonsoft.Json;

namespace Core.Network.Core
{
    /// <summary>
    /// A friend as the server lists it: the friend's profile (whose save can be downloaded), the
    /// social network the friendship comes from with the friend's user ID there, the friend's name
    /// on that network, and the level of the friend's last uploaded save.
    /// </summary>
    public class FriendInfo
    {
        [JsonProperty("profile_id")]
        public string profileId;

        [JsonProperty("network")]
        public string network;

        [JsonProperty("network_user_id")]
        public string networkUserId;

        [JsonProperty("name")]
        public string name;

        [JsonProperty("level")]
        public int level;
    }
}
