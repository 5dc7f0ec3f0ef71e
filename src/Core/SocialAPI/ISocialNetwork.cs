namespace Core.SocialAPI
{
    /// <summary>
    /// One social network (a component on the SocialManager's object). SocialManager finds the
    /// component whose networkType matches and forwards each ISocialManager call to it.
    /// </summary>
    public interface ISocialNetwork
    {
        SocialNetwork networkType { get; }

        /// <summary>
        /// Raised after each login attempt, with this network and the result.
        /// </summary>
        event OnLoginStateChanged onLoginStateChanged;

        SocialNetworkState GetNetworkState();

        void TryLogin(OnLoginComplete onComplete);

        void Logout();

        /// <summary>
        /// The signed-in user, or null when nobody is signed in.
        /// </summary>
        UserData GetSelfUserData(bool emailIsOptional);

        void GetFriends(OnGetFriendsComplete onComplete);

        /// <summary>
        /// Answers null when the user has no picture on this network.
        /// </summary>
        void GetAvatarPicture(string userId, OnGetFriendAvatarImageComplete onComplete);

        void ShowInviteDialog();

        void ShowAchievementsWindow();

        void ReportAchievement(string achievementId, float progress);

        void ReportScore(long score, string leaderboardId);

        void ReportScore(long score, string leaderboardId, int context);

        void ShowLeaderboardWindow(LeaderboardTimeRange timeRange);

        void ShowLeaderboardWindow(string leaderboardId, LeaderboardTimeRange timeRange);
    }
}
