/*
 * Implements ISocialNetwork on Google Play Games. Start activates the platform and queues a silent
 * login. Login runs as one coroutine at a time: QueueLogin starts LoginJob, or adds the caller's
 * callback to the running job. LoginJob authenticates if needed, then loads friends into the
 * platform's local user. It waits for both callbacks, fires every queued completion callback once,
 * and then raises onLoginStateChanged. GetFriends and GetAvatarPicture later read that cached
 * friends list. Every other call is skipped unless localUser is authenticated.
 */
using System.Collections;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace Core.SocialAPI.Networks
{
	public class SocialNetworkGooglePlay : MonoBehaviour, ISocialNetwork
	{
		/// <summary>
		/// The login state in progress? Other calls add their callbacks to the queue
		/// </summary>
		private OnLoginComplete onLoginCompleteCallback = (LoginResult a) => { };

		/// <summary>
		/// Non-null only while a LoginJob coroutine is running. QueueLogin uses it to decide
		/// between starting a job and appending a callback.
		/// </summary>
		private IEnumerator loginJob = null;

		public event OnLoginStateChanged onLoginStateChanged = delegate { };

		private void Start()
		{
			PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
				.Build();
			// Initialize and activate the platform
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();

			// Passes no callback and silent true, so the first sign-in attempt at startup shows no
			// sign-in prompt.
			QueueLogin(null, true);
		}

		#region ISocialNetwork

		public SocialNetwork networkType { get { return SocialNetwork.GooglePlay; } }

		SocialNetworkState ISocialNetwork.GetNetworkState()
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			// Only LoggedIn or LoggedOut is returned; this network never reports Unavailable.
			if (instance.localUser.authenticated) return SocialNetworkState.LoggedIn;

			return SocialNetworkState.LoggedOut;
		}

		void ISocialNetwork.TryLogin(OnLoginComplete onComplete)
		{
			QueueLogin(onComplete, false);
		}

		void ISocialNetwork.Logout()
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated) instance.SignOut();
		}

		UserData ISocialNetwork.GetSelfUserData(bool emailIsOptional)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				// When emailIsOptional is true, the email is not requested at all. A null email
				// from either path is stored as an empty string.
				string email = emailIsOptional ? null : instance.GetUserEmail();

				return new UserData(instance.GetUserId(), instance.GetUserDisplayName(), email == null ? string.Empty : email);
			}

			return null;
		}

		public void GetFriends(OnGetFriendsComplete onComplete)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			// Reads the friends cached by LoadFriends during LoginJob, with empty emails. Success
			// is always reported as true.
			var friends = instance.localUser.friends
				.Select(i => new UserData(i.id, i.userName, string.Empty, i.image))
				.ToArray()
				;

			onComplete(true, friends);
		}

		public void GetAvatarPicture(string userId, OnGetFriendAvatarImageComplete onComplete)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			var friends = instance.localUser.friends;

			// SingleOrDefault returns null when no friend has this id, and throws if two friends
			// share it.
			var friend = friends.SingleOrDefault(x => x.id == userId);

			onComplete(friend == null ? null : friend.image);
		}

		#region GoogleAPI

		void ISocialNetwork.ShowInviteDialog()
		{
		}

		void ISocialNetwork.ShowAchievementsWindow()
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				instance.ShowAchievementsUI();
			}
		}

		void ISocialNetwork.ReportScore(long score, string leaderboardId)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				instance.ReportScore(score, leaderboardId, result =>
				{
					if (!result)
					{
						Debug.LogErrorFormat("Failed to submit score {0} to leaderboard '{1}'.", score, leaderboardId);

						return;
					}
				});
			}
		}

		void ISocialNetwork.ReportScore(long score, string leaderboardId, int context)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				// The int context is sent as leaderboard metadata in decimal text, for example 42
				// becomes "42".
				string metadata = context.ToString();

				instance.ReportScore(score, leaderboardId, metadata, result =>
				{
					if (!result)
					{
						Debug.LogErrorFormat("Failed to submit score {0} to leaderboard '{1}' with metadata {2}.", score, leaderboardId, metadata);

						return;
					}
				});
			}
		}

		void ISocialNetwork.ReportAchievement(string achievementId, float progress)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				instance.ReportProgress(achievementId, progress, result =>
				{
					if (!result)
					{
						Debug.LogErrorFormat("Failed to submit progress ({0}) for achievement '{1}'.", progress, achievementId);

						return;
					}
				});
			}
		}

		void ISocialNetwork.ShowLeaderboardWindow(LeaderboardTimeRange timeRange)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				instance.ShowLeaderboardUI();
			}
		}

		void ISocialNetwork.ShowLeaderboardWindow(string leaderboardId, LeaderboardTimeRange timeRange)
		{
			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			if (instance.localUser.authenticated)
			{
				// Starts at AllTime so that any range not matched below shows the all-time board.
				LeaderboardTimeSpan ts_TimeSpan = LeaderboardTimeSpan.AllTime;

				switch (timeRange)
				{
					case LeaderboardTimeRange.AllTime:
						ts_TimeSpan = LeaderboardTimeSpan.AllTime;
						break;
					case LeaderboardTimeRange.Weekly:
						ts_TimeSpan = LeaderboardTimeSpan.Weekly;
						break;
					case LeaderboardTimeRange.Daily:
						ts_TimeSpan = LeaderboardTimeSpan.Daily;
						break;
				}

				instance.ShowLeaderboardUI(leaderboardId, ts_TimeSpan, (UIStatus status) =>
				{
				});
			}
		}

		#endregion

		#endregion

		private IEnumerator LoginJob(bool silent)
		{
			// Waits one frame before touching the platform, so the coroutine's first real step
			// runs on the frame after QueueLogin.
			yield return null;

			PlayGamesPlatform instance = PlayGamesPlatform.Instance;

			LoginResult state = LoginResult.Failed;

			bool busy = false;

			// Marks the job busy until LoadFriends answers. Its result is only logged and does not
			// change the login state.
			System.Action getFriendsFunc = () =>
			{
				busy = true;

				instance.LoadFriends(instance.localUser, getFriendsSuccess =>
				{
					if (getFriendsSuccess)
					{
						var localUserFriends = instance.localUser.friends;

						Debug.LogFormat("Google Play: got {0} friends.", localUserFriends.Count());

						foreach (var userProfile in localUserFriends)
						{
							Debug.LogFormat("Google Play: Friend id: {0}, user name: '{1}', state: '{2}'.", userProfile.id, userProfile.userName, userProfile.state);
						}
					}
					else
					{
						Debug.LogWarning("Google Play: failed to get friends.");
					}

					busy = false;
				});
			};

			if (!instance.localUser.authenticated)
			{
				busy = true;

				// On success this callback clears busy and then sets it again inside
				// getFriendsFunc, in the same call, so the wait below continues through the
				// friends load.
				instance.Authenticate(loginSuccess =>
				{
					busy = false;

					state = loginSuccess ? LoginResult.OK : LoginResult.Failed;

					if (loginSuccess)
					{
						getFriendsFunc();
					}
				}, silent);
			}
			else
			{
				state = LoginResult.OK;

				getFriendsFunc();
			}

			// Skips the wait when both callbacks have already finished synchronously.
			if (busy) yield return new WaitWhile(() => busy);

			// Cleared before the callbacks run, so a callback that calls TryLogin starts a fresh
			// job instead of being appended to this one.
			loginJob = null;

			if (onLoginCompleteCallback != null)
			{
				var call = onLoginCompleteCallback;

				//set to null to avoid complete call loop.
				onLoginCompleteCallback = null;

				call(state);
			}

			onLoginStateChanged(networkType, state);
		}

		private void QueueLogin(OnLoginComplete onComplete, bool silent)
		{
			if (loginJob != null)
			{
				// Adds the callback to the multicast delegate, so every caller who arrived during
				// the same job receives the same result once.
				if (onComplete != null) onLoginCompleteCallback += onComplete;
			}
			else
			{
				loginJob = LoginJob(silent);

				// Replacing rather than appending discards callbacks left from a finished job. The
				// empty fallback keeps the field non-null for the coming invocation.
				if (onComplete != null) onLoginCompleteCallback = onComplete;
				else onLoginCompleteCallback = result => { };

				StartCoroutine(loginJob);
			}
		}
	}
}
