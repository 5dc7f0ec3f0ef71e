using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Network.Core;
using Core.SocialAPI;
using Data;
using UnityEngine;

namespace Core.Network.Friends
{
    /// <summary>
    /// Keeps the server's friend links current and builds the friends list. For each social
    /// network the player is signed in to, the account and its friends are sent to the server
    /// (on sign-in, before each list request, and periodically while the game runs, once the
    /// login has registered this device); the server answers with the friends who play, and their
    /// avatars are fetched from the social network.
    /// </summary>
    [RequireComponent(typeof(NetworkCore))]
    [AddComponentMenu("Kingdom/Core/Network/Friends Manager")]
    [DisallowMultipleComponent]
    public class FriendsManager : MonoBehaviour, IFriendsManager
    {
        [Tooltip("Seconds between in-game uploads of the signed-in accounts' friends.")]
        public float friendsSyncPeriod = 300;

        NetworkCore networkCore;
        NetworkController networkController;
        ISocialManager socialManager;
        IEnumerator inGameJob;
        bool linkQuestionShown;

        void Awake()
        {
            networkCore = GetComponent<NetworkCore>();
            networkController = GetComponent<NetworkController>();
            socialManager = GetComponent<ISocialManager>();
        }

        void Start()
        {
            if (socialManager != null)
                socialManager.onLoginStateChanged += OnSocialLoginStateChanged;
        }

        void OnDestroy()
        {
            if (socialManager != null)
                socialManager.onLoginStateChanged -= OnSocialLoginStateChanged;
        }

        #region IFriendsManager

        public void StartInGameJobs()
        {
            StopInGameJob();
            inGameJob = InGameJob();
            StartCoroutine(inGameJob);
        }

        public void CancelAllInGameOperations()
        {
            // The friends list jobs stop too: their answers would reach presenters of the unloaded scene.
            StopAllCoroutines();
            inGameJob = null;
            networkCore.CancelAllRequests();
        }

        /// <summary>
        /// Answers the friends who play, or null when the server could not be asked.
        /// </summary>
        public void GetFriendsList(OnGetFriendsFinished onComplete)
        {
            StartCoroutine(GetFriendsListJob(onComplete));
        }

        #endregion

        void StopInGameJob()
        {
            if (inGameJob != null)
            {
                StopCoroutine(inGameJob);
                inGameJob = null;
            }
        }

        void OnSocialLoginStateChanged(SocialNetwork network, LoginResult result)
        {
            // Before the game runs or before the login has registered this device, the in-game job
            // sends the account instead: it starts with the game and waits for that login.
            if (result == LoginResult.OK && inGameJob != null && networkController.loggedIn)
                StartCoroutine(SendNetworkFriendsJob(network, OnFriendsSent));
        }

        IEnumerator InGameJob()
        {
            yield return new WaitUntil(() => networkController.loggedIn);
            while (true)
            {
                yield return StartCoroutine(SendAllNetworksFriendsJob());
                yield return new WaitForSeconds(friendsSyncPeriod);
            }
        }

        IEnumerator GetFriendsListJob(OnGetFriendsFinished onComplete)
        {
            // The accounts go first, so that friends who joined since the last upload are listed.
            yield return StartCoroutine(SendAllNetworksFriendsJob());

            var pending = true;
            var status = GetFriendsStatus.NotInitialized;
            FriendInfo[] friendsInfo = null;
            networkCore.GetFriends((s, networks, friends) =>
            {
                status = s;
                friendsInfo = friends;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            if (status != GetFriendsStatus.OK)
            {
                Debug.LogFormat("Friends list not received: {0}", status);
                onComplete(null);
                yield break;
            }

            var friendsList = (friendsInfo ?? new FriendInfo[0]).Select(info => new Friend(info)).ToList();
            onComplete(friendsList);

            // Avatars are asked for after the list is out, so that onAvatarUpdated is already set
            // when they arrive.
            foreach (var friend in friendsList)
                RequestAvatar(friend);
        }

        void RequestAvatar(Friend friend)
        {
            SocialNetwork network;
            if (!TryParseNetwork(friend.network, out network) || !IsLoggedIn(network))
                return;

            socialManager.GetAvatarPicture(network, friend.networkUserId, image =>
            {
                if (image != null)
                    friend.avatar = Sprite.Create(image, new Rect(0, 0, image.width, image.height), new Vector2(0.5f, 0.5f));
            });
        }

        IEnumerator SendAllNetworksFriendsJob()
        {
            if (socialManager == null || socialManager.allSupportedNetworks == null)
                yield break;

            foreach (var network in socialManager.allSupportedNetworks)
                yield return StartCoroutine(SendNetworkFriendsJob(network, OnFriendsSent));
        }

        /// <summary>
        /// Sends the signed-in account of one network and its friends' user IDs to the server.
        /// Does nothing when the player is not signed in there. When the account is linked to another
        /// profile, the player chooses whether this device takes that profile's game (Restore) or
        /// the account is linked to this device's game (SaveCurrent); once linked, the friends are
        /// sent again.
        /// </summary>
        IEnumerator SendNetworkFriendsJob(SocialNetwork network, OnSendFriendsComplete onComplete)
        {
            if (!IsLoggedIn(network))
                yield break;

            var self = socialManager.GetSelfUserData(network, true);
            if (self == null)
                yield break;

            var pending = true;
            UserData[] friends = null;
            socialManager.GetFriends(network, (success, users) =>
            {
                friends = success ? users : null;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            if (friends == null)
                yield break;

            pending = true;
            var status = SendFriendsStatus.NotInitialized;
            networkCore.SendFriends(NetworkName(network), self.id, self.name, self.email, friends.Select(f => f.id).ToArray(), s =>
            {
                status = s;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            var linkStatus = LinkSocialNetworkStatus.NotInitialized;
            var action = LinkSocialNetworkAction.SaveCurrent;
            // One question at a time: a send answered meanwhile keeps its AccessDenied.
            if (status == SendFriendsStatus.AccessDenied && !linkQuestionShown)
            {
                linkQuestionShown = true;
                pending = true;
                PersistentCore.instance.QueueModalConfirmMessage(
                    Loc.Get("LinkAccountHeader"),
                    Loc.Get("LinkAccountMessage", self.name),
                    () =>
                    {
                        action = LinkSocialNetworkAction.Restore;
                        pending = false;
                    },
                    Loc.Get("LinkAccountRestoreButton"),
                    () => pending = false,
                    Loc.Get("LinkAccountSaveCurrentButton"));
                yield return new WaitWhile(() => pending);

                pending = true;
                networkCore.LinkSocialNetwork(NetworkName(network), action, s =>
                {
                    linkStatus = s;
                    pending = false;
                });
                yield return new WaitWhile(() => pending);

                if (linkStatus == LinkSocialNetworkStatus.OK)
                    yield return StartCoroutine(SendNetworkFriendsJob(network, (s, l, a) => status = s));
                linkQuestionShown = false;
            }

            if (status == SendFriendsStatus.AccessDenied)
                Debug.LogWarningFormat("The {0} account '{1}' is linked to another profile; its friends were not sent.", network, self.name);
            else if (status != SendFriendsStatus.OK && status != SendFriendsStatus.UpdateOK)
                Debug.LogFormat("{0} friends not sent: {1}", network, status);
            onComplete(status, linkStatus, action);
        }

        /// <summary>
        /// After Restore this device plays the account's profile: the reload's startup sync brings
        /// that profile's game.
        /// </summary>
        void OnFriendsSent(SendFriendsStatus status, LinkSocialNetworkStatus linkStatus, LinkSocialNetworkAction action)
        {
            if (linkStatus == LinkSocialNetworkStatus.OK && action == LinkSocialNetworkAction.Restore)
                PersistentCore.ScheduleFullReload();
        }

        bool IsLoggedIn(SocialNetwork network)
        {
            return socialManager != null
                && socialManager.allSupportedNetworks != null
                && socialManager.allSupportedNetworks.Contains(network)
                && socialManager.GetNetworkState(network) == SocialNetworkState.LoggedIn;
        }

        /// <summary>
        /// The network's name in server paths and friend records: "facebook", "googleplay".
        /// </summary>
        static string NetworkName(SocialNetwork network)
        {
            return network.ToString().ToLowerInvariant();
        }

        static bool TryParseNetwork(string name, out SocialNetwork network)
        {
            return Enum.TryParse(name, true, out network);
        }
    }
}
