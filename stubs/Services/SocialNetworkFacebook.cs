// Stand-in for the game's Facebook social network (Facebook SDK sign-in), for running off-device.
using System.Collections.Generic;
using System.Linq;
using Core.SocialAPI;
using GooglePlayGames;
using UnityEngine;

namespace Services
{
    /// <summary>
    /// Facebook as an ISocialNetwork: signs in the identity the start was given (the one in
    /// GooglePlayGames.SignInIdentity; without an ID sign-in fails), lists that identity's
    /// friends, answers every known user's avatar with a blank picture, and records and prints
    /// invites. A sign-in is remembered in PlayerPrefs and restored at the next start, as the
    /// SDK keeps its session. Facebook has no achievements or leaderboards: those calls are
    /// printed and ignored.
    /// </summary>
    [AddComponentMenu("Kingdom/Services/Social Network Facebook")]
    [DisallowMultipleComponent]
    public class SocialNetworkFacebook : MonoBehaviour, ISocialNetwork
    {
        const string sessionPrefsKey = "FacebookSignedIn";
        const int avatarSize = 64;

        /// <summary>
        /// One line per invite dialog shown, naming who invited.
        /// </summary>
        public readonly List<string> invites = new List<string>();

        public event OnLoginStateChanged onLoginStateChanged = delegate { };

        bool signedIn;

        void Start()
        {
            if (PlayerPrefs.GetString(sessionPrefsKey) == SignInIdentity.id && !string.IsNullOrEmpty(SignInIdentity.id))
            {
                signedIn = true;
                Debug.Log("Facebook: session restored for '" + SignInIdentity.name + "'.");
                onLoginStateChanged(networkType, LoginResult.OK);
            }
        }

        public SocialNetwork networkType
        {
            get { return SocialNetwork.Facebook; }
        }

        public SocialNetworkState GetNetworkState()
        {
            return signedIn ? SocialNetworkState.LoggedIn : SocialNetworkState.LoggedOut;
        }

        public void TryLogin(OnLoginComplete onComplete)
        {
            if (!signedIn)
            {
                if (string.IsNullOrEmpty(SignInIdentity.id))
                {
                    Debug.Log("Facebook: sign-in failed, no account given.");
                    if (onComplete != null)
                        onComplete(LoginResult.Failed);
                    onLoginStateChanged(networkType, LoginResult.Failed);
                    return;
                }
                signedIn = true;
                PlayerPrefs.SetString(sessionPrefsKey, SignInIdentity.id);
                Debug.Log("Facebook: signed in as '" + SignInIdentity.name + "' (" + SignInIdentity.id + ").");
            }
            if (onComplete != null)
                onComplete(LoginResult.OK);
            onLoginStateChanged(networkType, LoginResult.OK);
        }

        public void Logout()
        {
            if (signedIn)
                Debug.Log("Facebook: signed out '" + SignInIdentity.name + "'.");
            signedIn = false;
            PlayerPrefs.SetString(sessionPrefsKey, string.Empty);
        }

        public UserData GetSelfUserData(bool emailIsOptional)
        {
            if (!signedIn)
                return null;
            return new UserData(SignInIdentity.id, SignInIdentity.name, SignInIdentity.email ?? string.Empty);
        }

        public void GetFriends(OnGetFriendsComplete onComplete)
        {
            if (!signedIn)
            {
                onComplete(false, null);
                return;
            }
            onComplete(true, SignInIdentity.friends.Select(f => new UserData(f.Key, f.Value, string.Empty)).ToArray());
        }

        public void GetAvatarPicture(string userId, OnGetFriendAvatarImageComplete onComplete)
        {
            var known = signedIn && (userId == SignInIdentity.id || SignInIdentity.friends.Any(f => f.Key == userId));
            onComplete(known ? new Texture2D(avatarSize, avatarSize) : null);
        }

        public void ShowInviteDialog()
        {
            if (!signedIn)
            {
                Debug.Log("Facebook: invite dialog not shown, nobody signed in.");
                return;
            }
            var invite = "invite from '" + SignInIdentity.name + "' (" + SignInIdentity.id + ")";
            invites.Add(invite);
            Debug.Log("Facebook: " + invite + ".");
        }

        public void ShowAchievementsWindow()
        {
            Debug.Log("Facebook: no achievements window.");
        }

        public void ReportAchievement(string achievementId, float progress)
        {
            Debug.Log("Facebook: achievement '" + achievementId + "' not reported (not supported).");
        }

        public void ReportScore(long score, string leaderboardId)
        {
            Debug.Log("Facebook: score " + score + " not reported (not supported).");
        }

        public void ReportScore(long score, string leaderboardId, int context)
        {
            Debug.Log("Facebook: score " + score + " not reported (not supported).");
        }

        public void ShowLeaderboardWindow(LeaderboardTimeRange timeRange)
        {
            Debug.Log("Facebook: no leaderboard window.");
        }

        public void ShowLeaderboardWindow(string leaderboardId, LeaderboardTimeRange timeRange)
        {
            Debug.Log("Facebook: no leaderboard window.");
        }
    }
}
