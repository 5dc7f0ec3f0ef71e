/*
 * Routes every ISocialManager call to the ISocialNetwork component on the same GameObject whose
 * networkType matches the requested network. Awake gathers those components once, records their
 * network types, and subscribes to each component's login event. Each login change from a network
 * is then re-raised through the manager's own onLoginStateChanged with the same arguments. Awake
 * must have run before any forwarding call, because the lookup searches the array it fills.
 */
using System;
using System.Linq;
using Core.SocialAPI.Networks;
using UnityEngine;

namespace Core.SocialAPI
{
	public class SocialManager : MonoBehaviour, ISocialManager
	{
		private ISocialNetwork[] networks = null;

		private SocialNetwork[] allSupportedNetworksArray = null;

		public event OnLoginStateChanged onLoginStateChanged = delegate { };

		private void Awake()
		{
			// GetComponents returns the components in their order on the GameObject. That order
			// later decides which component wins when two report the same networkType.
			networks = GetComponents<ISocialNetwork>();

			if (networks != null && networks.Length > 0)
			{
				// With no network components, this branch is skipped and allSupportedNetworks
				// stays null rather than empty.
				allSupportedNetworksArray = networks.Select(x => x.networkType).ToArray();

				foreach (var n in networks)
				{
					// The subscriptions are never removed here; they share the lifetime of the
					// components on this GameObject.
					n.onLoginStateChanged += OnNetworkLoginStateChanged;
				}
			}
		}

		#region ISocialManager

		SocialNetwork[] ISocialManager.allSupportedNetworks { get { return allSupportedNetworksArray; } }

		SocialNetworkState ISocialManager.GetNetworkState(SocialNetwork networkId)
		{
			return GetSocialNetwork(networkId).GetNetworkState();
		}

		void ISocialManager.TryLogin(SocialNetwork networkId, OnLoginComplete onComplete)
		{
			GetSocialNetwork(networkId).TryLogin(onComplete);
		}

		void ISocialManager.Logout(SocialNetwork networkId)
		{
			GetSocialNetwork(networkId).Logout();
		}

		UserData ISocialManager.GetSelfUserData(SocialNetwork networkId, bool emailIsOptional)
		{
			return GetSocialNetwork(networkId).GetSelfUserData(emailIsOptional);
		}

		void ISocialManager.GetFriends(SocialNetwork networkId, OnGetFriendsComplete onComplete)
		{
			GetSocialNetwork(networkId).GetFriends(onComplete);
		}

		void ISocialManager.GetAvatarPicture(SocialNetwork networkId, string userId, OnGetFriendAvatarImageComplete onComplete)
		{
			GetSocialNetwork(networkId).GetAvatarPicture(userId, onComplete);
		}

		void ISocialManager.ShowInviteDialog(SocialNetwork networkId)
		{
			GetSocialNetwork(networkId).ShowInviteDialog();
		}

		void ISocialManager.ShowAchievementsWindow(SocialNetwork networkId)
		{
			GetSocialNetwork(networkId).ShowAchievementsWindow();
		}

		void ISocialManager.ReportAchievement(SocialNetwork networkId, string achievementId, float progress)
		{
			GetSocialNetwork(networkId).ReportAchievement(achievementId, progress);
		}

		void ISocialManager.ReportScore(SocialNetwork networkId, long score, string leaderboardId)
		{
			GetSocialNetwork(networkId).ReportScore(score, leaderboardId);
		}

		void ISocialManager.ReportScore(SocialNetwork networkId, long score, string leaderboardId, int context)
		{
			GetSocialNetwork(networkId).ReportScore(score, leaderboardId, context);
		}

		void ISocialManager.ShowLeaderboardWindow(SocialNetwork networkId, LeaderboardTimeRange timeRange)
		{
			GetSocialNetwork(networkId).ShowLeaderboardWindow(timeRange);
		}

		void ISocialManager.ShowLeaderboardWindow(SocialNetwork networkId, string leaderboardId, LeaderboardTimeRange timeRange)
		{
			GetSocialNetwork(networkId).ShowLeaderboardWindow(leaderboardId, timeRange);
		}

		#endregion

		private ISocialNetwork GetSocialNetwork(SocialNetwork network)
		{
			// Array.Find returns the first matching component, or null when none matches. Every
			// forwarding method dereferences the result, so the requested network must be present.
			return Array.Find(networks, n => n.networkType == network);
		}

		private void OnNetworkLoginStateChanged(SocialNetwork network, LoginResult result)
		{
			// Re-raises with the original network id, so listeners can tell which network changed.
			onLoginStateChanged(network, result);
		}
	}
}
