using Newtonsoft.Json;

namespace Core.Network.Core
{
    /// <summary>
    /// What a login answers: the profile this client plays, the client that last uploaded that
    /// profile's save (another device when it differs from this client), and the client that
    /// currently holds the profile (only that one may upload). A client the server has just
    /// registered gets its own ID in both client fields.
    /// </summary>
    public class LoginData
    {
        [JsonProperty("profile_id")]
        public string profileId;

        [JsonProperty("last_client_id")]
        public string lastClientId;

        [JsonProperty("active_client_id")]
        public string activeClientId;
    }
}
