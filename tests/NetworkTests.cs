/*
 * Runs a NetworkCore against a local game Server. Each test gets a port found free and a temp
 * folder split into device and server data, and both are disposed afterwards. Each helper starts
 * one NetworkCore request and steps engine frames with RunUntil until its callback sets a done
 * flag, then returns what the callback received. The test covers a first and a repeat login, an
 * upload and a download of the same file against one server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Core.Network.Core;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Runs NetworkCore against the game server stand-in on a free loopback port, stepping frames
    /// until the callbacks arrive.
    /// </summary>
    [Collection("Engine")]
    public class NetworkTests : IDisposable
    {
        readonly string folder;
        readonly Server server;

        public NetworkTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N"));
            // The device's persistent data lives in its own subfolder, apart from the server's
            // storage.
            EngineHost.SetPersistentDataPath(Path.Combine(folder, "device"));
            server = new Server(FreePort(), Path.Combine(folder, "server"));
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            // An IOException while deleting the folder is swallowed so cleanup problems do not
            // fail the test.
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

            // A client id never seen before gets a new profile, so isNew is true and a profile id
            // is returned.
            var login = Login(core, "client-a", false);
            Assert.Equal(LoginStatus.OK, login.status);
            Assert.True(login.isNew);
            Assert.False(string.IsNullOrEmpty(login.data.profileId));
            Assert.Equal("client-a", login.data.activeClientId);
            // The clock offset comes from the server's Date header.
            Assert.True(core.clientFromServerTimeDifference.Duration() < TimeSpan.FromMinutes(1));

            // Logging in again with the same client id returns the same profile and is not new.
            var again = Login(core, "client-a", false);
            Assert.Equal(LoginStatus.OK, again.status);
            Assert.False(again.isNew);
            Assert.Equal(login.data.profileId, again.data.profileId);

            var save = Encoding.UTF8.GetBytes("{\"level\":3,\"coins\":120}");
            var savePath = Path.Combine(folder, "save.json");
            File.WriteAllBytes(savePath, save);
            // Uploads the file with level 3 and 120 as the experience argument. The returned
            // stamps carry the profile id and a server save time.
            var upload = Upload(core, login.data.profileId, savePath, 3, 120);
            Assert.Equal(SendProfileDataStatus.OK, upload.status);
            Assert.Equal(login.data.profileId, upload.stamps.profileId);
            Assert.NotEqual(DateTime.MinValue, upload.stamps.serverSaveTime);

            var downloadPath = Path.Combine(folder, "download.json");
            var done = false;
            var downloadStatus = GetProfileDataStatus.NotInitialized;
            NetworkFileTimeStamps downloadStamps = null;
            // Downloads into a new path. The bytes must match the upload, and the save stamps must
            // equal those returned by the upload.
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

            // Destroys the core's object so it does not stay in the engine for later tests.
            UnityEngine.Object.DestroyImmediate(core.gameObject);
        }

        NetworkCore CreateNetworkCore(string name)
        {
            var core = new GameObject(name).AddComponent<NetworkCore>();
            SetSettings(core);
            return core;
        }

        void SetSettings(NetworkCore core)
        {
            // Settings created in code point the boot host at the local server. They are written
            // into NetworkCore's private settings field by reflection.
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

        /// <summary>
        /// Fails after 20 s. Each pass steps a 0.02 s frame so NetworkCore can deliver callbacks,
        /// then sleeps 2 ms.
        /// </summary>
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
            // Binding port 0 makes the OS choose a free loopback port. The listener is stopped so
            // the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
