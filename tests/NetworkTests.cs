using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Core;
using Core.IAP;
using Core.Network;
using Core.Network.Core;
using Data.IAP;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs NetworkCore (and NetworkController) against the game server stand-in on a free
    /// loopback port, stepping frames until the callbacks arrive.
    /// </summary>
    [Collection("Engine")]
    public class NetworkTests : IDisposable
    {
        readonly string folder;
        readonly Server server;

        public NetworkTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N"));
            EngineHost.SetPersistentDataPath(Path.Combine(folder, "device"));
            server = new Server(FreePort(), Path.Combine(folder, "server"));
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }

        [Fact]
        public void ClientLogsInUploadsAndDownloadsItsSave()
        {
            var core = CreateNetworkCore("client");

            var login = Login(core, "client-a", false);
            Assert.Equal(LoginStatus.OK, login.status);
            Assert.True(login.isNew);
            Assert.False(string.IsNullOrEmpty(login.data.profileId));
            Assert.Equal("client-a", login.data.activeClientId);
            // The clock offset comes from the server's Date header.
            Assert.True(core.clientFromServerTimeDifference.Duration() < TimeSpan.FromMinutes(1));

            var again = Login(core, "client-a", false);
            Assert.Equal(LoginStatus.OK, again.status);
            Assert.False(again.isNew);
            Assert.Equal(login.data.profileId, again.data.profileId);

            var save = Encoding.UTF8.GetBytes("{\"level\":3,\"coins\":120}");
            var savePath = Path.Combine(folder, "save.json");
            File.WriteAllBytes(savePath, save);
            var upload = Upload(core, login.data.profileId, savePath, 3, 120);
            Assert.Equal(SendProfileDataStatus.OK, upload.status);
            Assert.Equal(login.data.profileId, upload.stamps.profileId);
            Assert.NotEqual(DateTime.MinValue, upload.stamps.serverSaveTime);

            var downloadPath = Path.Combine(folder, "download.json");
            var done = false;
            var downloadStatus = GetProfileDataStatus.NotInitialized;
            NetworkFileTimeStamps downloadStamps = null;
            core.GetProfileData(login.data.profileId, new FileInfo(downloadPath), (status, stamps) =>
            {
                downloadStatus = status;
                downloadStamps = stamps;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(GetProfileDataStatus.OK, downloadStatus);
            Assert.Equal(save, File.ReadAllBytes(downloadPath));
            Assert.Equal(upload.stamps.serverSaveTime, downloadStamps.serverSaveTime);
            Assert.Equal(upload.stamps.clientSaveTime, downloadStamps.clientSaveTime);
            Assert.NotEqual(DateTime.MinValue, downloadStamps.serverDownloadTime);

            UnityEngine.Object.DestroyImmediate(core.gameObject);
        }

        [Fact]
        public void ClientListsAFriendAndDownloadsTheFriendsSave()
        {
            var alice = CreateNetworkCore("alice");
            var bob = CreateNetworkCore("bob");
            var aliceProfile = Login(alice, "client-alice", true).data.profileId;
            var bobProfile = Login(bob, "client-bob", true).data.profileId;

            var bobSave = Encoding.UTF8.GetBytes("bob's club");
            var bobSavePath = Path.Combine(folder, "bob.json");
            File.WriteAllBytes(bobSavePath, bobSave);
            Assert.Equal(SendProfileDataStatus.OK, Upload(bob, bobProfile, bobSavePath, 7, 900).status);

            Assert.Equal(SendFriendsStatus.UpdateOK, SendFriends(alice, "fb-alice", "Alice", "fb-bob"));
            Assert.Equal(SendFriendsStatus.UpdateOK, SendFriends(bob, "fb-bob", "Bob", "fb-alice"));
            Assert.Equal(SendFriendsStatus.OK, SendFriends(bob, "fb-bob", "Bob", "fb-alice"));

            var done = false;
            var friendsStatus = GetFriendsStatus.NotInitialized;
            FriendInfo[] friends = null;
            NetworkInfo[] networks = null;
            alice.GetFriends((status, networksInfo, friendsInfo) =>
            {
                friendsStatus = status;
                networks = networksInfo;
                friends = friendsInfo;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(GetFriendsStatus.OK, friendsStatus);
            var friend = Assert.Single(friends);
            Assert.Equal(bobProfile, friend.profileId);
            Assert.Equal("Bob", friend.name);
            Assert.Equal("fb-bob", friend.networkUserId);
            Assert.Equal(7, friend.level);
            Assert.Equal("fb-alice", Assert.Single(networks).networkUserId);

            var friendSavePath = Path.Combine(folder, "friend.json");
            done = false;
            var downloadStatus = GetProfileDataStatus.NotInitialized;
            alice.GetFriendProfileData(friend.profileId, new FileInfo(friendSavePath), status =>
            {
                downloadStatus = status;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(GetProfileDataStatus.OK, downloadStatus);
            Assert.Equal(bobSave, File.ReadAllBytes(friendSavePath));

            done = false;
            alice.GetFriendProfileData(aliceProfile, new FileInfo(friendSavePath), status =>
            {
                downloadStatus = status;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(GetProfileDataStatus.NoProfile, downloadStatus);

            UnityEngine.Object.DestroyImmediate(alice.gameObject);
            UnityEngine.Object.DestroyImmediate(bob.gameObject);
        }

        [Fact]
        public void ServerAnswersLinkVerifyAndScoreRoutes()
        {
            var alice = CreateNetworkCore("alice");
            var bob = CreateNetworkCore("bob");
            var aliceProfile = Login(alice, "client-alice", true).data.profileId;
            var bobProfile = Login(bob, "client-bob", true).data.profileId;

            // Bob signs in with Alice's account: it belongs to her profile until he links it.
            Assert.Equal(SendFriendsStatus.UpdateOK, SendFriends(alice, "fb-alice", "Alice"));
            Assert.Equal(SendFriendsStatus.AccessDenied, SendFriends(bob, "fb-alice", "Alice"));
            Assert.Equal(LinkSocialNetworkStatus.OK, Link(bob, LinkSocialNetworkAction.Restore));
            Assert.Equal(aliceProfile, Login(bob, "client-bob", false).data.profileId);
            var stranger = CreateNetworkCore("stranger");
            Assert.Equal(LinkSocialNetworkStatus.UnknownUser, Link(stranger, LinkSocialNetworkAction.SaveCurrent));

            var receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"t-1\",\"Payload\":\"coins_1\"}";
            Assert.Equal(PurchaseVerificationStatus.OK, Verify(alice, receipt));
            Assert.Equal(PurchaseVerificationStatus.Invalid, Verify(alice, receipt));
            Assert.Equal(PurchaseVerificationStatus.Invalid, Verify(alice, "not a receipt"));

            var done = false;
            var scoresStatus = SendScoresStatus.NotInitialized;
            ScoreboardPlayerInfo[] top = null;
            alice.SendScores(aliceProfile, "Alice", 4, 300, (status, topScores, localScores) =>
            {
                scoresStatus = status;
                top = topScores;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(SendScoresStatus.OK, scoresStatus);
            var own = Assert.Single(top);
            Assert.Equal(aliceProfile, own.userId);
            Assert.Equal(1, own.rank);
            Assert.Equal(300, own.popularity);

            UnityEngine.Object.DestroyImmediate(alice.gameObject);
            UnityEngine.Object.DestroyImmediate(bob.gameObject);
            UnityEngine.Object.DestroyImmediate(stranger.gameObject);
        }

        [Fact]
        public void StartupSyncTakesTheNewerSaveUploadedByAnotherDevice()
        {
            var device = new GameObject("device");
            SetSettings(device.AddComponent<NetworkCore>());
            var controller = device.AddComponent<NetworkController>();
            var savePath = Path.Combine(Application.persistentDataPath, "save.json");
            File.WriteAllText(savePath, "old club");
            File.SetLastWriteTimeUtc(savePath, DateTime.UtcNow.AddHours(-1));

            Assert.True(controller.QuickInit());
            RunUntil(() => controller.profileId != string.Empty);
            var profileId = controller.profileId;

            // Another device restores the same profile through the player's Facebook account and
            // uploads a newer save.
            var other = CreateNetworkCore("other");
            var deviceCore = device.GetComponent<NetworkCore>();
            Assert.Equal(SendFriendsStatus.UpdateOK, SendFriends(deviceCore, "fb-player", "Player"));
            Login(other, "client-other", false);
            Assert.Equal(SendFriendsStatus.AccessDenied, SendFriends(other, "fb-player", "Player"));
            Assert.Equal(LinkSocialNetworkStatus.OK, Link(other, LinkSocialNetworkAction.Restore));
            Assert.Equal(profileId, Login(other, "client-other", true).data.profileId);
            var newSavePath = Path.Combine(folder, "new.json");
            File.WriteAllText(newSavePath, "new club");
            Assert.Equal(SendProfileDataStatus.OK, Upload(other, profileId, newSavePath, 5, 500).status);

            var result = StartupSynchronizationStatus.InitializationFailedQuit;
            var done = false;
            controller.StartupLoginAndSync(savePath, true, status =>
            {
                result = status;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(StartupSynchronizationStatus.OK, result);
            Assert.Equal("new club", File.ReadAllText(savePath));
            Assert.NotNull(controller.downloadedFileTimeStamps);
            Assert.Equal(profileId, controller.downloadedFileTimeStamps.profileId);

            // The other device uploaded last; now this one holds the profile again.
            Assert.Equal(SendProfileDataStatus.UploadFailed, Upload(other, profileId, newSavePath, 5, 500).status);

            var friendSavePath = Path.Combine(Application.persistentDataPath, "friend.json");
            var download = DownloadFriendSaveStatus.Failed;
            done = false;
            controller.DownloadFriendSaveFromServer(profileId, friendSavePath, true, status =>
            {
                download = status;
                done = true;
            });
            RunUntil(() => done);
            Assert.Equal(DownloadFriendSaveStatus.OK, download);
            Assert.Equal("new club", File.ReadAllText(friendSavePath));

            UnityEngine.Object.DestroyImmediate(device);
            UnityEngine.Object.DestroyImmediate(other.gameObject);
        }

        [Fact]
        public void PurchaseIsDeclinedUnlessPaidAndThenReachesTheHandler()
        {
            var entries = new Dictionary<string, IAPEntryData>
            {
                { "coins_1", new IAPEntryData { marketId = "com.game.coins1", productType = ProductType.Consumable, defaultCost = 0.99m } }
            };
            var iap = new IAPManager(entries);
            ProductInfo info;
            Assert.False(iap.GetProductInfo("coins_1", out info));
            RunUntil(() => iap.isInitialized);
            Assert.True(iap.GetProductInfo("coins_1", out info));
            Assert.True(info.availableToPurchase);
            Assert.Equal("$0.99", info.metaData.localizedPriceString);
            Assert.False(iap.GetProductInfo("unknown", out info));

            var failures = new List<PurchaseFailureReason>();
            var granted = new List<string>();
            iap.onPurchaseFailed += (product, reason) => failures.Add(reason);
            iap.onProcessPurchase += (product, storeId) =>
            {
                granted.Add(product.definition.id + "@" + storeId);
                return true;
            };

            Assert.True(iap.BuyProduct("coins_1"));
            RunUntil(() => failures.Count == 1);
            Assert.Equal(PurchaseFailureReason.PaymentDeclined, failures[0]);
            Assert.Empty(granted);

            StandardPurchasingModule.payNextPurchase = true;
            Assert.True(iap.BuyProduct("coins_1"));
            RunUntil(() =>
            {
                iap.Update();
                return granted.Count == 1;
            });
            Assert.Equal("coins_1@com.game.coins1", granted[0]);
            Assert.Single(failures);
        }

        NetworkCore CreateNetworkCore(string name)
        {
            var core = new GameObject(name).AddComponent<NetworkCore>();
            SetSettings(core);
            return core;
        }

        void SetSettings(NetworkCore core)
        {
            var settings = ScriptableObject.CreateInstance<NetworkCoreSettings>();
            settings.bootHost = server.baseUrl;
            settings.bootHostURLPath = "/boot";
            settings.clientVersion = 1;
            typeof(NetworkCore).GetField("settings", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(core, settings);
        }

        (LoginStatus status, LoginData data, bool isNew) Login(NetworkCore core, string clientId, bool switchToSelf)
        {
            var done = false;
            var result = (LoginStatus.NotInitialized, (LoginData)null, false);
            core.Login(clientId, switchToSelf, (status, data, isNew) =>
            {
                result = (status, data, isNew);
                done = true;
            });
            RunUntil(() => done);
            return result;
        }

        (SendProfileDataStatus status, NetworkFileTimeStamps stamps) Upload(NetworkCore core, string profileId, string path, int level, int experience)
        {
            var done = false;
            var result = (SendProfileDataStatus.NotInitialized, (NetworkFileTimeStamps)null);
            core.SendProfileData(profileId, new FileInfo(path), level, experience, (status, stamps) =>
            {
                result = (status, stamps);
                done = true;
            });
            RunUntil(() => done);
            return result;
        }

        SendFriendsStatus SendFriends(NetworkCore core, string userId, string name, params string[] friendIds)
        {
            var done = false;
            var result = SendFriendsStatus.NotInitialized;
            core.SendFriends("facebook", userId, name, null, friendIds, status =>
            {
                result = status;
                done = true;
            });
            RunUntil(() => done);
            return result;
        }

        LinkSocialNetworkStatus Link(NetworkCore core, LinkSocialNetworkAction action)
        {
            var done = false;
            var result = LinkSocialNetworkStatus.NotInitialized;
            core.LinkSocialNetwork("facebook", action, status =>
            {
                result = status;
                done = true;
            });
            RunUntil(() => done);
            return result;
        }

        PurchaseVerificationStatus Verify(NetworkCore core, string receipt)
        {
            var done = false;
            var result = PurchaseVerificationStatus.NotInitialized;
            core.PurchaseVerification(receipt, status =>
            {
                result = status;
                done = true;
            });
            RunUntil(() => done);
            return result;
        }

        static void RunUntil(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(20), "timed out waiting for the network callback");
                EngineHost.RunFrame(0.02f);
                Thread.Sleep(2);
            }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
