/*
 * Links the friends screen to the social and friends managers on PersistentCore: it fetches the
 * friends list, logs in, invites, visits a friend's save game and grants a one-time Facebook
 * connect bonus. Listing friends or connecting also subscribes to login-state changes, but only in
 * assistants game mode. After that, a successful Facebook login grants the bonus through that
 * event. Visiting a friend first shows the splash screen. It then switches to the demo level,
 * loading it from a resource for a dummy friend or from a downloaded save for a real one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Bridge;
using Data;
using Data.Person;
using Core;
using Core.Analytics;
using Core.Network;
using Core.Network.Friends;
using Logic.Serialization;
using UnityEngine;

namespace Logic.Facades
{
    [AddComponentMenu("Kingdom/Logic/Facades/Friends List")]
    [BindBridgeInterface(typeof(Presentation.Facades.FriendsListPresenter))]
    public class FriendsListLogic : BaseLogicFacade
    {
        /// <summary>
        /// Tracks whether OnSocialNetworkLoginStateChanged is attached. It stops a second
        /// subscription when both GetFriendsList and Connect are called, and it tells OnDestroy
        /// whether there is anything to remove.
        /// </summary>
        bool subscribed = false;

        private void Awake()
        {

        }

        private void OnDestroy()
        {
            // Unsubscribes only what TryToSubscribeToSocialLoginEvents added, whatever the game
            // mode is by now, so the handler never outlives this component.
            if (subscribed)
            {
                PersistentCore.instance.socialManager.onLoginStateChanged -= OnSocialNetworkLoginStateChanged;
                subscribed = false;
            }
        }

        public bool IsSocialNetworkLoggedIn(global::Core.SocialAPI.SocialNetwork network)
        {
            return PersistentCore.instance.socialManager.GetNetworkState(network) == global::Core.SocialAPI.SocialNetworkState.LoggedIn;
        }

        public bool GotFacebookConnectBonus()
        {
            return playerProfile.wasFBConnected;
        }

        public void GetFriendsList(OnGetFriendsFinished onComplete)
        {
            TryToSubscribeToSocialLoginEvents();
            PersistentCore.instance.friendsManager.GetFriendsList(onComplete);
        }

        public void Invite(global::Core.SocialAPI.SocialNetwork network)
        {
            PersistentCore.instance.socialManager.ShowInviteDialog(global::Core.SocialAPI.SocialNetwork.Facebook);
        }

        public void Connect(global::Core.SocialAPI.SocialNetwork network, global::Core.SocialAPI.OnLoginComplete onComplete)
        {
            TryToSubscribeToSocialLoginEvents();
            PersistentCore.instance.socialManager.TryLogin(global::Core.SocialAPI.SocialNetwork.Facebook, onComplete);
        }

        public void ShowFriend(Friend friend, Action<bool> onComplete = null)
        {
            StartCoroutine(ShowFriendJob(friend, onComplete));
        }

        public void TryToGiveFacebookConnectBonus()
        {
            // The wasFBConnected check makes the reward one-time. The flag is set right after the
            // bucks are added, and the save is scheduled for this frame so that both are stored
            // together.
            if (!playerProfile.wasFBConnected && PersistentCore.instance.socialManager.GetNetworkState(global::Core.SocialAPI.SocialNetwork.Facebook) == global::Core.SocialAPI.SocialNetworkState.LoggedIn)
            {
                int bonus = DataTables.instance.balanceData.Social.facebookConnectReward;
                playerProfile.AddFitBucks(bonus, new Analytics.MoneyInfo("Facebook", "Connection"));
                playerProfile.wasFBConnected = true;
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            }
        }

        IEnumerator ShowFriendJob(Friend friend, Action<bool> onComplete)
        {
            // Waits one frame before asking for the splash screen.
            yield return null;
            bool splashShowComplete = false;
            PersistentCore.instance.splashScreenView.Show(() => splashShowComplete = true);
            // Waits until the splash screen's show callback has fired, so the download or mode
            // switch only begins once the screen is covered.
            yield return new WaitUntil(() => splashShowComplete);

            // A dummy friend has no server save, so the demo level is loaded from the built-in
            // resource instead.
            if (friend.isDummy)
            {
                onComplete?.Invoke(true);
                PersistentCore.ScheduleGameModeSwitching(GameMode.DemoLevel, DemoLevelSource.FromResource);
            }
            else
            {
                // Writes the friend's save to the persistent friend-save path, which the FromFile
                // mode switch below then reads.
                PersistentCore.instance.networkController.DownloadFriendSaveFromServer(friend.profileId, FileSystem.ResourcePaths.Persistent.saveGameFriendFullPath, false, result => {
                    if (result == DownloadFriendSaveStatus.OK)
                    {
                        // The caller hears of success before the mode switch is scheduled.
                        onComplete?.Invoke(true);
                        PersistentCore.instance.splashScreenView.progressText = Loc.Get("SplashScreenMessageSwitchingToFriendSaveGame");
                        PersistentCore.ScheduleGameModeSwitching(GameMode.DemoLevel, DemoLevelSource.FromFile);
                    }
                    else
                    {
                        // On any status other than OK the game mode stays the same: the splash is
                        // hidden, and only once it has hidden does the caller get false.
                        PersistentCore.instance.splashScreenView.Hide(() => {
                            onComplete?.Invoke(false);
                        });
                    }
                });
            }
        }

        void TryToSubscribeToSocialLoginEvents()
        {
            // Outside AssistantsGame mode nothing is subscribed, so TryToGiveFacebookConnectBonus
            // then runs only when called directly.
            if (!subscribed && PersistentCore.gameMode == GameMode.AssistantsGame)
            {
                PersistentCore.instance.socialManager.onLoginStateChanged += OnSocialNetworkLoginStateChanged;
                subscribed = true;
            }
        }

        void OnSocialNetworkLoginStateChanged(global::Core.SocialAPI.SocialNetwork network, global::Core.SocialAPI.LoginResult result)
        {
            // Login changes that fail, or that come from other networks, are ignored.
            if (network == global::Core.SocialAPI.SocialNetwork.Facebook && result == global::Core.SocialAPI.LoginResult.OK)
            {
                TryToGiveFacebookConnectBonus();
            }
        }
    }
}
