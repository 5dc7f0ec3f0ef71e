/*
 * Implements ISocialNetwork for Game Center. Login, profile, friends and avatar requests answer at
 * once with a failure, a null or nothing. Achievement and leaderboard calls are forwarded to
 * GameCenterManager. Each forwarding call first checks that GameCenterManager is initialized and
 * the player is authenticated, and otherwise returns silently. onLoginStateChanged starts as an
 * empty delegate, so raising it needs no null check.
 */
using UnityEngine;

namespace Core.SocialAPI.Networks
{
	public class SocialNetworkGameCenter : MonoBehaviour, ISocialNetwork
	{
		public event OnLoginStateChanged onLoginStateChanged = delegate { };

		public SocialNetworkGameCenter()
		{
		}

		private void Awake()
		{
		}

		private void Start()
		{
		}

		private void OnDestroy()
		{
		}

		#region ISocialNetwork

		public SocialNetwork networkType { get { return SocialNetwork.GameCenter; } }

		SocialNetworkState ISocialNetwork.GetNetworkState()
		{
			// Constant answer that does not consult GameCenterManager, so the manager reports Game
			// Center as unavailable even when the player is authenticated there.
			return SocialNetworkState.Unavailable;
		}

		void ISocialNetwork.TryLogin(OnLoginComplete onComplete)
		{
			// The callback runs synchronously, before TryLogin returns, and always receives
			// Failed.
			onComplete(LoginResult.Failed);
		}

		void ISocialNetwork.Logout()
		{
			Debug.LogWarning("You can't log out of GameCenter.");
		}

		UserData ISocialNetwork.GetSelfUserData(bool emailIsOptional)
		{
			return null;
		}

		void ISocialNetwork.GetFriends(OnGetFriendsComplete onComplete)
		{
			// Calls back synchronously with success false and a null array, so callers must handle
			// a null friends list.
			onComplete(false, null);
		}

		void ISocialNetwork.GetAvatarPicture(string userId, OnGetFriendAvatarImageComplete onComplete)
		{
			onComplete(null);
		}

		void ISocialNetwork.ShowInviteDialog()
		{
		}

		void ISocialNetwork.ShowAchievementsWindow()
		{
			if (GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated)
			{
				GameCenterManager.ShowAchievements();
			}
		}

		void ISocialNetwork.ReportAchievement(string achievementId, float progress)
		{
			if (GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated)
			{
				GameCenterManager.SubmitAchievement(progress, achievementId);
			}
		}

		void ISocialNetwork.ReportScore(long score, string leaderboardId)
		{
			if (GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated)
			{
				// The two-argument overload sends context 0, the same as calling the
				// three-argument overload with 0.
				GameCenterManager.ReportScore(score, leaderboardId, 0);
			}
		}

		void ISocialNetwork.ReportScore(long score, string leaderboardId, int context)
		{
			if (GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated)
			{
				GameCenterManager.ReportScore(score, leaderboardId, context);
			}
		}

		void ISocialNetwork.ShowLeaderboardWindow(LeaderboardTimeRange timeRange)
		{
			if (GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated)
			{
				GameCenterManager.ShowLeaderboards();
			}
		}

		void ISocialNetwork.ShowLeaderboardWindow(string leaderboardId, LeaderboardTimeRange timeRange)
		{
			if (GameCenterManager.IsInitialized && GameCenterManager.IsPlayerAuthenticated)
			{
				// Starts at ALL_TIME so that any LeaderboardTimeRange value not matched below
				// falls back to the all-time view.
				GK_TimeSpan ts_TimeSpan = GK_TimeSpan.ALL_TIME;

				switch (timeRange)
				{
					case LeaderboardTimeRange.AllTime:
						ts_TimeSpan = GK_TimeSpan.ALL_TIME;
						break;
					case LeaderboardTimeRange.Weekly:
						ts_TimeSpan = GK_TimeSpan.WEEK;
						break;
					case LeaderboardTimeRange.Daily:
						ts_TimeSpan = GK_TimeSpan.TODAY;
						break;
				}

				GameCenterManager.ShowLeaderboard(leaderboardId, ts_TimeSpan);
			}
		}

		#endregion
	}
}
