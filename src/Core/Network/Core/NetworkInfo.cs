using Newtonsoft.Json;

namespace Core.Network.Core
{
    /// <summary>
    /// A social account linked to this client's profile: the network, the user ID there and the
    /// name.
    /// </summary>
    public class NetworkInfo
    {
        [JsonProperty("network")]
        public string network;

        [JsonProperty("network_user_id")]
        public string networkUserId;

        [JsonProperty("name")]
        public string name;
    }
}
