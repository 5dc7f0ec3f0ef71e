// Stand-in for GK_TimeSpan (Game Center plugin for Unity), for building and running off-engine.

/// <summary>
/// Time range of a Game Center leaderboard.
/// </summary>
public enum GK_TimeSpan
{
    TODAY,
    WEEK,
    ALL_TIME
}
