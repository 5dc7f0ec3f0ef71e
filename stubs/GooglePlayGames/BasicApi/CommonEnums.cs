namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Time span of the scores to be queried in a leaderboard.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Daily scores only.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Weekly scores only.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// All time scores only.
        /// </summary>
        AllTime = 3,
    };

    /// <summary>
    /// What collection to query scores from (currently only public is supported).
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// Public scores (scores from all players).
        /// </summary>
        Public = 1,

        /// <summary>
        /// Social scores (scores from friends only; not currently supported).
        /// </summary>
        Social = 2,
    };

    /// <summary>
    /// Selects the page of scores to request.  Currently only the top
    /// page requests are supported.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Values start at 1, so a zero-initialised LeaderboardStart matches no member. The summary
        /// above says only top-page requests are supported.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2,
    };
}
