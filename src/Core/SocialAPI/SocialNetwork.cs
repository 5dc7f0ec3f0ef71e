using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.SocialAPI
{
    /// <summary>
    /// There are only two outcomes, so every unsuccessful login reports Failed.
    /// </summary>
    public enum LoginResult
    {
        OK,
        Failed,
    };

    /// <summary>
    /// This differs from Core.Network.Core.OnLoginComplete, which carries LoginStatus, LoginData
    /// and a new-client flag.
    /// </summary>
    public delegate void OnLoginComplete(LoginResult result);

    /// <summary>
    /// Returned by GetNetworkState so callers can check which operations a network allows before
    /// calling them.
    /// </summary>
    public enum SocialNetworkState
    {
        Unavailable,
        LoggedOut,
        LoggedIn,
    };

    /// <summary>
    /// Every ISocialManager call takes one of these. allSupportedNetworks tells which ones a given
    /// manager handles.
    /// </summary>
    public enum SocialNetwork
    {
        GooglePlay,
        Facebook,
        GameCenter,
    };

    /// <summary>
    /// Raised through ISocialManager.onLoginStateChanged and names the network whose state changed,
    /// so one handler can serve all networks.
    /// </summary>
    public delegate void OnLoginStateChanged(SocialNetwork network, LoginResult result);

    /// <summary>
    /// Delegate method to be called when friend list is received
    /// (i.e. when the query task ends).
    /// </summary>
    public delegate void OnGetFriendsComplete(
        /// <summary>
        /// Indicates whether the task ended successfully.
        /// </summary>
        bool success,

        /// <summary>
        /// If the task succeeded, list of friends.
        /// </summary>
        UserData[] users
    );

    /// <summary>
    /// Delegate method to be called when avatar image is received.
    /// </summary>
    public delegate void OnGetFriendAvatarImageComplete(Texture2D image);

    /// <summary>
    /// Main entry with which you can query user data,
    /// report leaderboard scores and report achievements.
    /// </summary>
    public interface ISocialManager
    {
        /// <summary>
        /// List of all supported networks.
        /// </summary>
        SocialNetwork[] allSupportedNetworks { get; }

        /// <summary>
        /// Called on single thread when login state changes.
        /// </summary>
        event OnLoginStateChanged onLoginStateChanged;

        /// <summary>
        /// Gets current network state, which describe
        /// which operation could be executed.
        /// </summary>
        SocialNetworkState GetNetworkState(SocialNetwork networkId);

        /// <summary>
        /// Tries to restore previous session.
        /// Will call callback methods.
        /// </summary>
        void TryLogin(SocialNetwork networkId,
            OnLoginComplete onComplete);

        /// <summary>
        /// Log out from current social account.
        /// </summary>
        void Logout(SocialNetwork networkId);

        /// <summary>
        /// Gets data of currenly logged in user.
        /// </summary>
        UserData GetSelfUserData(SocialNetwork networkId, bool emailIsOptional);

        /// <summary>
        /// Gets the list of friends.
        /// </summary>
        void GetFriends(SocialNetwork networkId,
            OnGetFriendsComplete onComplete);

        /// <summary>
        /// Get current player picture
        /// </summary>
        void GetAvatarPicture(SocialNetwork networkId,
            string userId,
            OnGetFriendAvatarImageComplete onComplete);

        /// <summary>
        /// Shows invite friend dialog.
        /// </summary>
        void ShowInviteDialog(SocialNetwork networkId);

        /// <summary>
        /// Reports new player score.
        /// </summary>
        void ReportScore(SocialNetwork networkId, long score, string leaderboardId);
        /// <summary>
        /// Reports new player score with context(only applicable for Google Play network)
        /// </summary>
        void ReportScore(SocialNetwork networkId, long score, string leaderboardId, int context);

        /// <summary>
        /// Reports new achievement progress.
        /// </summary>
        void ReportAchievement(SocialNetwork networkId,
            string achievementId,
            float progress);

        /// <summary>
        /// Shows native achievements ui.
        /// </summary>
        void ShowAchievementsWindow(SocialNetwork networkId);

        /// <summary>
        /// Shows native leaderboard ui.
        /// </summary>
        void ShowLeaderboardWindow(
            SocialNetwork networkId,
            LeaderboardTimeRange timeRange = LeaderboardTimeRange.AllTime);

        /// <summary>
        /// Shows native leaderboard ui.
        /// </summary>
        void ShowLeaderboardWindow(
            SocialNetwork networkId,
            string leaderboardId,
            LeaderboardTimeRange timeRange = LeaderboardTimeRange.AllTime);
    }

    /// <summary>
    /// Time range for leaderboards.
    /// </summary>
    public enum LeaderboardTimeRange
    {
        /// <summary>
        /// ShowLeaderboardWindow defaults to AllTime. These values run AllTime 0, Weekly 1, Daily
        /// 2, while GooglePlayGames LeaderboardTimeSpan runs Daily 1, Weekly 2, AllTime 3. Casting
        /// the integer across maps Weekly to Daily, Daily to Weekly and AllTime to no member, so
        /// map by name.
        /// </summary>
        AllTime,
        Weekly,
        Daily,
    }

}
