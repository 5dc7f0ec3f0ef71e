/*
 * Runs the server, friends and sign-in jobs against a real Server on a free loopback port, with
 * each test in its own temp folder. The constructor starts the server, and Dispose stops it and
 * clears the static sign-in state, so the next test starts with no one signed in. Play builds a
 * GameRun for one device folder and sets the account and its single friend. ServerState,
 * ServerHasSave and ServerKnowsPlayer read the files the server writes to check what reached it.
 * Each run sits in a using block, so it is disposed before the next device starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Core;
using Core.SocialAPI;
using GameServer;
using GooglePlayGames;
using Newtonsoft.Json.Linq;
using Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the server, the friends and the sign-in, played through the start's composition against the server
    /// stand-in on a free loopback port.
    /// </summary>
    [Collection("Engine")]
    public class JobsNetworkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, and the Guid in the path gives each one its
        /// own folder and server.
        /// </summary>
        readonly string folder;
        readonly Server server;

        public JobsNetworkTests()
        {
            folder = Path.Combine(Path.GetTempPath(), "JobsNetworkTests-" + Guid.NewGuid().ToString("N"));
            // The server keeps its data in a subfolder, apart from the device folders made by
            // Play.
            server = new Server(FreePort(), Path.Combine(folder, "server"));
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            PlayGamesPlatform.Instance.SignOut();
            SignInIdentity.id = null;
            SignInIdentity.name = null;
            // A new empty list, not null, so code reading the friends sees no friends.
            SignInIdentity.friends = new List<KeyValuePair<string, string>>();
        }

        /// <summary>The game on a device whose Google Play (and Facebook) account is userId, listing friendId.</summary>
        GameRun Play(string device, string userId, string friendId, string serverUrl = null)
        {
            // Signs out first, so no account from an earlier run is still signed in.
            PlayGamesPlatform.Instance.SignOut();
            // Each device name gets its own folder, so two devices keep separate saves. serverUrl
            // points a run at another address, such as a port with nothing listening.
            var run = new GameRun(Path.Combine(folder, device), serverUrl ?? server.baseUrl);
            // The account id doubles as its display name, and the one friend uses its id as its
            // name too.
            SignInIdentity.id = userId;
            SignInIdentity.name = userId;
            SignInIdentity.friends = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(friendId, friendId) };
            return run;
        }

        /// <summary>What the server keeps (written whole after every change), once it has kept something.</summary>
        JToken ServerState(string path)
        {
            var file = Path.Combine(server.dataFolder, "server.json");
            // Returns null both when nothing has been written yet and, through SelectToken, when
            // the path is not in the file.
            return File.Exists(file) ? JObject.Parse(File.ReadAllText(file)).SelectToken(path) : null;
        }

        bool ServerHasSave(string profileId)
        {
            // Returns false for an empty id without touching the disk.
            return profileId != string.Empty && File.Exists(Path.Combine(server.dataFolder, "saves", profileId + ".sav"));
        }

        /// <summary>A player's account known to the server: linked to a profile that has a save.</summary>
        bool ServerKnowsPlayer(string userId)
        {
            // Accounts are keyed by network and id, for example "googleplay:" followed by the user
            // id.
            var account = ServerState("accounts['googleplay:" + userId + "']");
            // An account only counts once its linked profile also has a save file on the server.
            return account != null && ServerHasSave((string)account["profileId"]);
        }

        static string ProfileId()
        {
            return PersistentCore.instance.networkController.profileId;
        }

        static string FitBucks()
        {
            return GameRun.Text("/_GUIRoot/hud/fitBucks");
        }

        [Fact]
        public void ReturningPlayerChoosesTheServersNewerSaveAndKeepsTheProfile()
        {
            string profileId;
            using (var run = Play("device", "alice", "bob"))
            {
                // During play the save and the scores go up.
                Assert.True(run.RunUntil(() => run.Started && ServerHasSave(ProfileId()) && ServerState("profiles['" + ProfileId() + "'].score.profileLevel") != null));
                profileId = ProfileId();
                Assert.True(run.RunUntil(() => ServerKnowsPlayer("alice")));
                Assert.Equal(1, (int)ServerState("profiles['" + profileId + "'].score.profileLevel"));
                // The message lists the run's errors, so a failure shows what went wrong.
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }

            // Another device with its own club (the bundled one) signs in with the same account: asked, it takes the
            // account's game, keeps its own club and uploads it to that profile.
            Directory.CreateDirectory(Path.Combine(folder, "other"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Resources", "DemoLevels", "premadeFriend.json"), Path.Combine(folder, "other", "savegame.json"));
            using (var run = Play("other", "alice", "bob"))
            {
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRootLoader/modalConfirm/header") == "Account linked to another game"));
                Assert.True(GameRun.Click("/_GUIRootLoader/modalConfirm/btnOk"));
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRootLoader/modalConfirm/header") == "Choose your game"));
                Assert.True(GameRun.Click("/_GUIRootLoader/modalConfirm/btnCancel"));
                var profile = "profiles['" + profileId + "'].";
                // The upload is done once the profile's last client is also its active one.
                Assert.True(run.RunUntil(() => run.Started && (string)ServerState(profile + "lastClientId") == (string)ServerState(profile + "activeClientId")));
                // The second device ends up on the account's profile, not a new one.
                Assert.Equal(profileId, ProfileId());
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }

            // The server is not running: the game goes on offline with the club of this device.
            using (var run = Play("device", "alice", "bob", "http://127.0.0.1:" + FreePort()))
            {
                Assert.True(run.RunUntil(() => run.Started));
                // Offline, the first device plays its own save, which has no treadmill.
                Assert.Null(GameObject.Find("/Club/E:4 equipTreadmill"));
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }

            // Back online: the player is asked which save to play and takes the server's.
            using (var run = Play("device", "alice", "bob"))
            {
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRootLoader/modalConfirm/header") == "Choose your game"));
                Assert.True(GameRun.Click("/_GUIRootLoader/modalConfirm/btnOk"));
                Assert.True(run.RunUntil(() => run.Started));
                // The server's save is the one the second device uploaded, built from the bundled
                // club, which has a treadmill and a bench press.
                Assert.NotNull(GameObject.Find("/Club/E:4 equipTreadmill"));
                Assert.NotNull(GameObject.Find("/Club/E:5 equipBenchPress"));
                Assert.Equal(profileId, ProfileId());
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }
        }

        [Fact]
        public void FriendsListShowsThePremadeAndTheServersFriendsAndFacebookPaysOnce()
        {
            using (var run = Play("bob", "bob", "alice"))
            {
                // The second account must be known to the server before the first account can see
                // it as a friend.
                Assert.True(run.RunUntil(() => run.Started && ServerKnowsPlayer("bob")));
            }
            using (var run = Play("alice", "alice", "bob"))
            {
                Assert.True(run.RunUntil(() => run.Started && ProfileId() != string.Empty));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnFriends"));
                // The server's friend is listed in the second row, after the premade friend in the
                // first.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/friendsList/items/item1/name") == "bob"));
                Assert.Equal("Coach Max", GameRun.Text("/_GUIRoot/friendsList/items/item0/name"));
                // A friend's level comes from the score the server keeps.
                Assert.Equal("1", GameRun.Text("/_GUIRoot/friendsList/items/item1/level"));
                Assert.Equal("Add friend", GameRun.Text("/_GUIRoot/friendsList/items/item2/addFriend"));

                var fitBucks = int.Parse(FitBucks());
                Assert.True(GameRun.Click("/_GUIRoot/friendsList/btnConnect"));
                // Connecting Facebook pays 10 bucks.
                Assert.True(run.RunUntil(() => FitBucks() == (fitBucks + 10).ToString()));
                Assert.True(run.RunUntil(() => GameObject.Find("/_GUIRoot/friendsList/btnInvite") != null));
                Assert.True(GameRun.Click("/_GUIRoot/friendsList/btnInvite"));
                // One invite is recorded after the invite button is clicked.
                Assert.Single(PersistentCore.instance.GetComponent<SocialNetworkFacebook>().invites);

                // Shown again, the list pays no second bonus.
                Assert.True(GameRun.Click("/_GUIRoot/friendsList/btnClose"));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnFriends"));
                // Gives a second bonus time to appear if the list were to pay one again.
                run.Wait(0.5f);
                Assert.Equal((fitBucks + 10).ToString(), FitBucks());
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }
        }

        [Fact]
        public void PickingAFriendShowsTheirGymAndBackReturnsToTheOwnClub()
        {
            using (var run = Play("bob", "bob", "alice"))
            {
                Assert.True(run.RunUntil(() => run.Started));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                // The friend buys the first shop item, so their save holds a treadmill as E:4.
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item0"));
                Assert.True(run.RunUntil(() => ServerKnowsPlayer("bob")));
            }
            using (var run = Play("alice", "alice", "bob"))
            {
                Assert.True(run.RunUntil(() => run.Started && ProfileId() != string.Empty));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnFriends"));
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/friendsList/items/item1/name") == "bob"));
                Assert.True(GameRun.Click("/_GUIRoot/friendsList/items/item1"));
                // Waits until the friend's gym has loaded as a demo level and the game is in play.
                Assert.True(run.RunUntil(() => GameObject.Find("/_DemoLevel") != null && PersistentCore.globalState == GlobalState.Game));
                Assert.NotNull(GameObject.Find("/Club/E:4 equipTreadmill"));

                Assert.True(GameRun.Click("/_GUIRoot/hud/btnBack"));
                // Back reloads the player's own club, which has no treadmill.
                Assert.True(run.RunUntil(() => run.Started));
                Assert.Null(GameObject.Find("/Club/E:4 equipTreadmill"));

                // The premade friend's gym is the save bundled with the game.
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnFriends"));
                Assert.True(GameRun.Click("/_GUIRoot/friendsList/items/item0"));
                Assert.True(run.RunUntil(() => GameObject.Find("/_DemoLevel") != null && PersistentCore.globalState == GlobalState.Game));
                // The bench press, E:5, comes from the bundled save.
                Assert.NotNull(GameObject.Find("/Club/E:5 equipBenchPress"));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnBack"));
                Assert.True(run.RunUntil(() => run.Started));
                Assert.Null(GameObject.Find("/Club/E:5 equipBenchPress"));
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }
        }

        [Fact]
        public void GooglePlaySignsInAtStartAndLinksTheAccountToTheProfile()
        {
            using (var run = Play("alice", "alice", "bob"))
            {
                var social = PersistentCore.instance.socialManager;
                Assert.True(run.RunUntil(() => run.Started && social.GetNetworkState(SocialNetwork.GooglePlay) == SocialNetworkState.LoggedIn));
                Assert.Equal("alice", social.GetSelfUserData(SocialNetwork.GooglePlay, true).name);
                // The account and its friends reach the server, linked to the player's profile.
                Assert.True(run.RunUntil(() => ServerKnowsPlayer("alice")));
                // The account on the server links to the same profile the game is using.
                Assert.Equal(ProfileId(), (string)ServerState("accounts['googleplay:alice'].profileId"));

                // Game Center stays unavailable.
                Assert.Equal(SocialNetworkState.Unavailable, social.GetNetworkState(SocialNetwork.GameCenter));
                // Starts as OK, so Failed can only come from the callback, and the assert right
                // after shows the callback ran before TryLogin returned.
                var gameCenter = LoginResult.OK;
                social.TryLogin(SocialNetwork.GameCenter, result => gameCenter = result);
                Assert.Equal(LoginResult.Failed, gameCenter);
                Assert.True(run.errors.Count == 0, string.Join("\n", run.errors));
            }
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped so the port is free for whoever binds to it next.
            listener.Stop();
            return port;
        }
    }
}
