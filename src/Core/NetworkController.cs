using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Core.Network;
using Core.Network.Core;
using Data;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The game's side of the server: this device's client ID (made once and kept in PlayerPrefs),
    /// the startup login with the save sync, the in-game save uploads and score posts, friends'
    /// save downloads and purchase checks. Every request goes through the NetworkCore on the same
    /// object. Without a reachable server the game plays on offline.
    /// </summary>
    [RequireComponent(typeof(NetworkCore))]
    [AddComponentMenu("Kingdom/Core/Network Controller")]
    [DisallowMultipleComponent]
    public class NetworkController : MonoBehaviour
    {
        [Tooltip("Seconds between in-game checks that upload the save game when it has changed.")]
        public float profileUploadPeriod = 60;

        [Tooltip("Seconds between in-game score posts.")]
        public float scoresPostPeriod = 300;

        [Tooltip("Seconds before a failed in-game login is tried again.")]
        public float loginRetryPeriod = 30;

        const string clientIdPrefsKey = "NetworkClientId";
        const string profileIdPrefsKey = "NetworkProfileId";

        /// <summary>
        /// The server's ID of the player's profile; string.Empty until a login has named it.
        /// </summary>
        public string profileId
        {
            get { return storedProfileId ?? string.Empty; }
        }

        /// <summary>
        /// Time stamps of the save that the last startup sync took from the server; null when the
        /// local save was kept.
        /// </summary>
        public NetworkFileTimeStamps downloadedFileTimeStamps { get; private set; }

        /// <summary>
        /// True once a login has answered OK: the server knows this device's client ID.
        /// </summary>
        public bool loggedIn { get; private set; }

        NetworkCore networkCore_;
        string clientId;
        string storedProfileId;
        bool uploadsRefused;
        DateTime lastUploadedFileTime = DateTime.MinValue;
        IEnumerator inGameJob;

        NetworkCore networkCore
        {
            get
            {
                if (networkCore_ == null)
                    networkCore_ = GetComponent<NetworkCore>();
                return networkCore_;
            }
        }

        void Awake()
        {
            clientId = PlayerPrefs.GetString(clientIdPrefsKey);
            storedProfileId = PlayerPrefs.GetString(profileIdPrefsKey);
        }

        #region Public API

        /// <summary>
        /// Start of a fresh install: makes sure this device has its client ID and logs in (which
        /// registers the client) in the background. False when the client ID cannot be stored.
        /// </summary>
        public bool QuickInit()
        {
            if (!EnsureClientId())
                return false;

            Login(true, null);
            return true;
        }

        /// <summary>
        /// Start with an existing save: logs in, taking the profile over for this device. When
        /// another device has uploaded the profile's save since this one did, that save is
        /// downloaded and the player chooses which one to play (when silent, the one saved
        /// last). A failed login lets the game start offline, except that an outdated client or a
        /// server under maintenance asks the player first (update or retry) unless silent.
        /// </summary>
        public void StartupLoginAndSync(string savePath, bool silent, OnStartupSyncComplete onComplete)
        {
            downloadedFileTimeStamps = null;
            uploadsRefused = false;

            if (!EnsureClientId())
            {
                onComplete(StartupSynchronizationStatus.InitializationFailedContinue);
                return;
            }

            StartCoroutine(StartupLoginAndSyncJob(savePath, silent, onComplete));
        }

        /// <summary>
        /// While the main game runs: uploads the save whenever it has changed (checked every
        /// profileUploadPeriod seconds) and posts the player's scores every scoresPostPeriod.
        /// </summary>
        public void StartInGameJobs(string savePath)
        {
            StopInGameJob();
            inGameJob = InGameJob(savePath);
            StartCoroutine(inGameJob);
        }

        /// <summary>
        /// Stops the in-game jobs and cancels every request in flight (before a scene change).
        /// </summary>
        public void CancelAllInGameOperations()
        {
            StopInGameJob();
            networkCore.CancelAllRequests();
        }

        /// <summary>
        /// Downloads a friend's save into savePath. The file is replaced only by a complete
        /// download. Unless silent, a failure is also told to the player.
        /// </summary>
        public void DownloadFriendSaveFromServer(string friendProfileId, string savePath, bool silent, OnDownloadFriendSaveComplete onComplete)
        {
            var downloadPath = savePath + ".download";
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(savePath)));
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Cannot create the folder of '{0}': {1}", savePath, e.Message);
            }

            networkCore.GetFriendProfileData(friendProfileId ?? string.Empty, new FileInfo(downloadPath), status =>
            {
                var result = DownloadFriendSaveStatus.Failed;
                if (status == GetProfileDataStatus.OK)
                {
                    try
                    {
                        File.Move(downloadPath, savePath, true);
                        result = DownloadFriendSaveStatus.OK;
                    }
                    catch (Exception e)
                    {
                        Debug.LogErrorFormat("Cannot write the friend's save to '{0}': {1}", savePath, e.Message);
                    }
                }
                else
                {
                    Debug.LogFormat("Friend's save '{0}' not downloaded: {1}", friendProfileId, status);
                }
                DeleteFile(downloadPath);

                if (result != DownloadFriendSaveStatus.OK && !silent && PersistentCore.instance != null)
                {
                    PersistentCore.instance.QueueModalConfirmMessage(Loc.Get("FriendSaveDownloadFailedHeader"), Loc.Get("FriendSaveDownloadFailedMessage"), null);
                }
                onComplete(result);
            });
        }

        /// <summary>
        /// Asks the server whether a purchase receipt is genuine, logging in first when needed.
        /// </summary>
        public void VerifyPurchase(string receipt, OnPurchaseVerificationComplete onComplete)
        {
            StartCoroutine(VerifyPurchaseJob(receipt, onComplete));
        }

        #endregion

        #region Jobs

        IEnumerator StartupLoginAndSyncJob(string savePath, bool silent, OnStartupSyncComplete onComplete)
        {
            var pending = true;
            var loginStatus = LoginStatus.NotInitialized;
            LoginData loginData = null;
            // The player plays on this device now, so it takes the profile over.
            Login(true, (status, data) =>
            {
                loginStatus = status;
                loginData = data;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            var canAsk = !silent && PersistentCore.instance != null;

            if (loginStatus != LoginStatus.OK)
            {
                Debug.LogFormat("Startup login failed: {0}", loginStatus);
                var result = StartupSynchronizationStatus.InitializationFailedContinue;
                if (canAsk && loginStatus == LoginStatus.OutdatedVersion)
                {
                    pending = true;
                    PersistentCore.instance.QueueModalConfirmMessage(
                        Loc.Get("NetworkOutdatedVersionHeader"),
                        Loc.Get("NetworkOutdatedVersionMessage"),
                        () =>
                        {
                            PersistentCore.instance.OpenApplicationMarketPage();
                            result = StartupSynchronizationStatus.InitializationFailedQuit;
                            pending = false;
                        },
                        Loc.Get("NetworkUpdateButton"),
                        () => pending = false,
                        Loc.Get("NetworkPlayOfflineButton"));
                    yield return new WaitWhile(() => pending);
                }
                else if (canAsk && loginStatus == LoginStatus.ServerMaintenance)
                {
                    pending = true;
                    PersistentCore.instance.QueueModalConfirmMessage(
                        Loc.Get("NetworkMaintenanceHeader"),
                        Loc.Get("NetworkMaintenanceMessage"),
                        () =>
                        {
                            result = StartupSynchronizationStatus.InitializationFailedRetry;
                            pending = false;
                        },
                        Loc.Get("NetworkRetryButton"),
                        () => pending = false,
                        Loc.Get("NetworkPlayOfflineButton"));
                    yield return new WaitWhile(() => pending);
                }
                onComplete(result);
                yield break;
            }

            if (string.IsNullOrEmpty(loginData.lastClientId) || loginData.lastClientId == clientId)
            {
                // The server holds no save or the one this device sent last, so the local save is
                // at least as new.
                onComplete(StartupSynchronizationStatus.OK);
                yield break;
            }

            var downloadPath = savePath + ".server";
            pending = true;
            var getStatus = GetProfileDataStatus.NotInitialized;
            NetworkFileTimeStamps timeStamps = null;
            networkCore.GetProfileData(profileId, new FileInfo(downloadPath), (status, stamps) =>
            {
                getStatus = status;
                timeStamps = stamps;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            if (getStatus != GetProfileDataStatus.OK || timeStamps == null)
            {
                Debug.LogFormat("Server save not downloaded: {0}", getStatus);
                DeleteFile(downloadPath);
                onComplete(getStatus == GetProfileDataStatus.NoProfile ? StartupSynchronizationStatus.OK : StartupSynchronizationStatus.InitializationFailedContinue);
                yield break;
            }

            var localSaveTime = File.Exists(savePath) ? File.GetLastWriteTimeUtc(savePath) : DateTime.MinValue;
            var useServerSave = timeStamps.clientSaveTime > localSaveTime;
            if (canAsk)
            {
                pending = true;
                PersistentCore.instance.QueueModalConfirmMessage(
                    Loc.Get("SaveConflictHeader"),
                    Loc.Get("SaveConflictMessage", FormatTime(timeStamps.clientSaveTime), FormatTime(localSaveTime)),
                    () =>
                    {
                        useServerSave = true;
                        pending = false;
                    },
                    Loc.Get("SaveConflictUseServerButton"),
                    () =>
                    {
                        useServerSave = false;
                        pending = false;
                    },
                    Loc.Get("SaveConflictKeepLocalButton"));
                yield return new WaitWhile(() => pending);
            }

            if (useServerSave)
            {
                try
                {
                    File.Move(downloadPath, savePath, true);
                    downloadedFileTimeStamps = timeStamps;
                    // The server already holds this save.
                    lastUploadedFileTime = File.GetLastWriteTimeUtc(savePath);
                    Debug.Log("The save from the server replaced the local save.");
                }
                catch (Exception e)
                {
                    Debug.LogErrorFormat("Cannot replace the local save with the server's: {0}", e.Message);
                }
            }
            DeleteFile(downloadPath);
            onComplete(StartupSynchronizationStatus.OK);
        }

        IEnumerator InGameJob(string savePath)
        {
            var nextScoresTime = 0.0f;
            while (true)
            {
                if (!loggedIn)
                {
                    var pending = true;
                    Login(false, (status, data) => pending = false);
                    yield return new WaitWhile(() => pending);
                }

                if (loggedIn)
                {
                    yield return StartCoroutine(UploadSaveJob(savePath));

                    if (UnityEngine.Time.realtimeSinceStartup >= nextScoresTime)
                    {
                        var posted = false;
                        yield return StartCoroutine(PostScoresJob(ok => posted = ok));
                        if (posted)
                            nextScoresTime = UnityEngine.Time.realtimeSinceStartup + scoresPostPeriod;
                    }
                }

                yield return new WaitForSeconds(loggedIn ? profileUploadPeriod : loginRetryPeriod);
            }
        }

        IEnumerator UploadSaveJob(string savePath)
        {
            if (uploadsRefused)
                yield break;

            var fileInfo = new FileInfo(savePath);
            if (!fileInfo.Exists || fileInfo.LastWriteTimeUtc == lastUploadedFileTime)
                yield break;

            var gameCore = FindGameCore();
            if (gameCore == null || gameCore.playerProfile == null)
                yield break;

            var writeTime = fileInfo.LastWriteTimeUtc;
            var pending = true;
            var uploadStatus = SendProfileDataStatus.NotInitialized;
            networkCore.SendProfileData(profileId, fileInfo, gameCore.playerProfile.level, gameCore.playerProfile.experience, (status, stamps) =>
            {
                uploadStatus = status;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            switch (uploadStatus)
            {
                case SendProfileDataStatus.OK:
                    lastUploadedFileTime = writeTime;
                    break;
                case SendProfileDataStatus.UnknownUser:
                    loggedIn = false;
                    break;
                case SendProfileDataStatus.UploadFailed:
                    // Another device has taken the profile over; its progress must not be
                    // overwritten. The next startup sync takes the profile back.
                    uploadsRefused = true;
                    Debug.LogWarning("The server refused the save upload: another device holds this profile.");
                    break;
                default:
                    Debug.LogFormat("Save upload failed: {0}", uploadStatus);
                    break;
            }
        }

        /// <summary>
        /// Posts the player's level, with the total experience as popularity, under the name of
        /// the first signed-in social account.
        /// </summary>
        IEnumerator PostScoresJob(Action<bool> onDone)
        {
            var gameCore = FindGameCore();
            if (gameCore == null || gameCore.playerProfile == null || profileId == string.Empty)
            {
                onDone(false);
                yield break;
            }

            var pending = true;
            var postStatus = SendScoresStatus.NotInitialized;
            ScoreboardPlayerInfo[] localScores = null;
            networkCore.SendScores(profileId, GetPlayerName(), gameCore.playerProfile.level, gameCore.playerProfile.experience, (status, top, local) =>
            {
                postStatus = status;
                localScores = local;
                pending = false;
            });
            yield return new WaitWhile(() => pending);

            if (postStatus == SendScoresStatus.OK && localScores != null)
            {
                var own = Array.Find(localScores, s => s.userId == profileId);
                if (own != null)
                    Debug.LogFormat("Scoreboard rank: {0}", own.rank);
            }
            onDone(postStatus == SendScoresStatus.OK);
        }

        IEnumerator VerifyPurchaseJob(string receipt, OnPurchaseVerificationComplete onComplete)
        {
            var loginStatus = LoginStatus.OK;
            if (!loggedIn)
            {
                if (!EnsureClientId())
                {
                    onComplete(PurchaseVerificationStatus.NotInitialized);
                    yield break;
                }

                var pending = true;
                Login(false, (status, data) =>
                {
                    loginStatus = status;
                    pending = false;
                });
                yield return new WaitWhile(() => pending);
            }

            if (loginStatus != LoginStatus.OK)
            {
                onComplete((PurchaseVerificationStatus)(int)loginStatus);
                yield break;
            }

            networkCore.PurchaseVerification(receipt, onComplete);
        }

        #endregion

        #region Helpers

        void Login(bool switchToSelf, Action<LoginStatus, LoginData> onComplete)
        {
            networkCore.Login(clientId, switchToSelf, (status, loginData, isNewClientID) =>
            {
                if (status == LoginStatus.OK && loginData != null)
                {
                    loggedIn = true;
                    if (!string.IsNullOrEmpty(loginData.profileId) && loginData.profileId != storedProfileId)
                    {
                        storedProfileId = loginData.profileId;
                        PlayerPrefs.SetString(profileIdPrefsKey, storedProfileId);
                    }
                }

                if (onComplete != null)
                    onComplete(status, loginData);
            });
        }

        bool EnsureClientId()
        {
            if (!string.IsNullOrEmpty(clientId))
                return true;

            try
            {
                var newClientId = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString(clientIdPrefsKey, newClientId);
                PlayerPrefs.Save();
                clientId = newClientId;
                return true;
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Cannot store the client ID: {0}", e.Message);
                return false;
            }
        }

        void StopInGameJob()
        {
            if (inGameJob != null)
            {
                StopCoroutine(inGameJob);
                inGameJob = null;
            }
        }

        /// <summary>
        /// The running main game's core (under the "_MainGame" object PersistentCore creates).
        /// </summary>
        static Logic.Core.IGameCore FindGameCore()
        {
            var mainGameObject = GameObject.Find("_" + GameMode.MainGame);
            return mainGameObject != null ? mainGameObject.GetComponentInChildren<Logic.Core.IGameCore>() : null;
        }

        static string GetPlayerName()
        {
            var socialManager = PersistentCore.instance != null ? PersistentCore.instance.socialManager : null;
            if (socialManager != null && socialManager.allSupportedNetworks != null)
            {
                foreach (var network in socialManager.allSupportedNetworks)
                {
                    if (socialManager.GetNetworkState(network) != SocialAPI.SocialNetworkState.LoggedIn)
                        continue;
                    var self = socialManager.GetSelfUserData(network, true);
                    if (self != null && !string.IsNullOrEmpty(self.name))
                        return self.name;
                }
            }
            return string.Empty;
        }

        static string FormatTime(DateTime utcTime)
        {
            return utcTime == DateTime.MinValue ? "-" : utcTime.ToLocalTime().ToString("g", CultureInfo.CurrentCulture);
        }

        static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Cannot delete '{0}': {1}", path, e.Message);
            }
        }

        #endregion
    }
}
