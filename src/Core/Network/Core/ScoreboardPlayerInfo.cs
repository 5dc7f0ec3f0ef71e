using Newtonsoft.Json;

namespace Core.Network.Core
{
    /// <summary>
    /// One scoreboard row: the player's profile ID, name, level and popularity, and the rank
    /// (1 = best popularity).
    /// </summary>
    public class ScoreboardPlayerInfo
    {
        [JsonProperty("user_id")]
        public string userId;

        [JsonProperty("name")]
        public string name;

        [JsonProperty("profile_level")]
        public int profileLevel;

        [JsonProperty("popularity")]
        public int popularity;

        [JsonProperty("rank")]
        public int rank;
    }
}
