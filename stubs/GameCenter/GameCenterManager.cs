// Stand-in for GameCenterManager (Game Center plugin for Unity), for building and running off-engine.
using UnityEngine;

/// <summary>
/// Game Center is not available off Apple devices: it never initializes nor signs a player in,
/// and each request only prints that it was not sent.
/// </summary>
public static class GameCenterManager
{
    public static bool IsInitialized
    {
        get { return false; }
    }

    public static bool IsPlayerAuthenticated
    {
        get { return false; }
    }

    public static void ShowAchievements()
    {
        Debug.Log("Game Center unavailable: achievements not shown.");
    }

    public static void SubmitAchievement(float percent, string achievementId)
    {
        Debug.Log("Game Center unavailable: achievement '" + achievementId + "' (" + percent + "%) not sent.");
    }

    public static void ReportScore(long score, string leaderboardId, long context)
    {
        Debug.Log("Game Center unavailable: score " + score + " for '" + leaderboardId + "' not sent.");
    }

    public static void ShowLeaderboards()
    {
        Debug.Log("Game Center unavailable: leaderboards not shown.");
    }

    public static void ShowLeaderboard(string leaderboardId, GK_TimeSpan timeSpan)
    {
        Debug.Log("Game Center unavailable: leaderboard '" + leaderboardId + "' (" + timeSpan + ") not shown.");
    }
}
