// Stand-in for GooglePlayGames.BasicApi.PlayGamesClientConfiguration (Google Play Games SDK), for building and running off-engine.

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Options for the platform; the game uses the defaults, so it holds none.
    /// </summary>
    public class PlayGamesClientConfiguration
    {
        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}
