/*
 * Drives whole game runs through GameRun and checks start, save and settings behaviour from
 * outside. Each test clicks UI objects by path, waits with RunUntil, and then inspects
 * savegame.json in the run's data folder, the loaded scenes or static singletons. Several tests
 * run the game twice over one data folder. Between the runs they edit the save or reset
 * process-wide state, so the second run acts as a later launch. The Engine collection keeps these
 * tests from running in parallel with other tests in that collection. Runs that reach the game
 * also assert that run.errors stayed empty.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Core;
using Data.Estate;
using Logic.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using View.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the start, the save and the settings, played through the start's composition.
    /// </summary>
    [Collection("Engine")]
    public class JobsStartSaveTests
    {
        /// <summary>
        /// Gets the IGameCore under the /_MainGame root so tests can read logic state the UI does
        /// not show, such as the lane quest timer and the equipment list.
        /// </summary>
        static IGameCore TheGameCore()
        {
            return GameObject.Find("/_MainGame").GetComponentInChildren<IGameCore>();
        }

        /// <summary>
        /// Parses savegame.json as it is on disk at this moment, so an assertion on it only passes
        /// once the game has actually written the change.
        /// </summary>
        static JObject Save(string dataPath)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(dataPath, "savegame.json")));
        }

        /// <summary>What a new process starts without: the settings and the language read on first use.</summary>
        static void ForgetProcessState()
        {
            // Clearing the loaded flag makes Settings read its stored values again, and nulling
            // the Loc singleton makes the language load again. Without this, the next run would
            // only see the first run's in-memory values, and persistence would go unchecked.
            typeof(Settings).GetField("loaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            typeof(Data.Loc).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>Runs the action and returns what it printed (the stand-ins print opened links there).</summary>
        static string Printed(Action action)
        {
            // Console.Out is swapped for a StringWriter. Restoring it in finally keeps later
            // output on the real console even when an assertion inside the action throws. Opened
            // links show up here as lines beginning "OpenURL: ".
            var previous = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(previous);
            }
            return writer.ToString();
        }

        [Fact]
        public void NewPlayersFirstSaveRunsTheSaveCreatedPath()
        {
            using (var run = new GameRun())
            {
                // A new player's first start is done once the game has started and the first
                // savegame.json exists.
                Assert.True(run.RunUntil(() => run.Started && File.Exists(Path.Combine(run.dataPath, "savegame.json"))));
                // Passing true to GetComponentInChildren also finds the splash view when it sits
                // on an inactive object.
                var tip = GameObject.Find("/_GUIRootLoader").GetComponentInChildren<SplashScreenView>(true).genericView.GetComponent<Text>("tip");
                Assert.True(run.RunUntil(() => (tip.text ?? "").StartsWith("Tip: ")));
                // A new profile's first save holds 99999999 coins, which is the starting amount
                // the shop checks in the other tests subtract from.
                Assert.Equal(99999999, (int)Save(run.dataPath)["PlayerProfilePersistentData"]["data"]["coins"]);
                // The save-created path lets the aux scene in once its delays are over.
                Assert.True(run.RunUntil(() => SceneManager.GetSceneByName(Start.Composition.auxScene).isLoaded, 5f));
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void ReturningPlayerGetsBackWhatPlayChangedAndTheTimeAway()
        {
            // Declared outside the first run so that the second run can reuse the same data folder
            // and the visitor's icon path.
            string dataPath;
            string visitorIcon;
            using (var run = new GameRun())
            {
                dataPath = run.dataPath;
                Assert.True(run.RunUntil(() => run.Started));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item0"));
                // Shop item0 costs 100 coins here: 99999999 − 100 = 99999899.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/coins") == "99999899"));
                Transform icon = null;
                // The assignment inside the lambda keeps the matching icon once the wait ends. A
                // match is an overhead child whose name starts with "C:" and whose label reads
                // "Question".
                Assert.True(run.RunUntil(() => (icon = GameObject.Find("/_GUIRoot/overheadUI").transform.Cast<Transform>()
                    .FirstOrDefault(t => t.name.StartsWith("C:") && GameRun.Text("/_GUIRoot/overheadUI/" + t.name + "/label") == "Question")) != null));
                visitorIcon = "/_GUIRoot/overheadUI/" + icon.name;
                // Clicking the icon answers the visitor's question. The short wait lets some
                // frames pass before the run is disposed.
                Assert.True(GameRun.Click(visitorIcon));
                run.Wait(0.2f);
                Assert.Empty(run.errors);
            }

            // An hour away from the game.
            var save = Save(dataPath);
            // The lane quest's remaining seconds as saved, used below as the bound for the
            // reloaded timer.
            var lane = (float)save["LaneQuestPersistentData"]["questStateTimer"]["secondsToFinish"];
            // Moves saveTime one hour earlier, in UTC and round-trip "o" format, so the next start
            // counts an hour spent away.
            save["saveTime"] = DateTime.Parse((string)save["saveTime"]).ToUniversalTime().AddHours(-1).ToString("o");
            File.WriteAllText(Path.Combine(dataPath, "savegame.json"), save.ToString());

            // The second run over the same folder plays the returning player.
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                Assert.Equal("99999899", GameRun.Text("/_GUIRoot/hud/coins"));
                // The treadmill bought in the first run is found again in the Club by a child name
                // ending in " equipTreadmill".
                Assert.Contains(GameObject.Find("/Club").transform.Cast<Transform>(), t => t.name.EndsWith(" equipTreadmill"));
                // The same icon path now shows a label starting with "Desire", so the visitor was
                // restored under its old name with its state moved past the question.
                Assert.True(run.RunUntil(() => (GameRun.Text(visitorIcon + "/label") ?? "").StartsWith("Desire")));
                // The visitor comes back where it stood, its body parts with it.
                var visitor = GameObject.Find(visitorIcon.Replace("/_GUIRoot/overheadUI/", "/Club/").Replace(" icon", "")).transform;
                Assert.NotEqual(Vector3.zero, visitor.position);
                // Each skinned body part must sit at local zero, so the parts follow the restored
                // root and keep no offsets of their own.
                Assert.All(visitor.GetComponentsInChildren<SkinnedMeshRenderer>(true), part => Assert.Equal(Vector3.zero, part.transform.localPosition));
                // The hour of 3600 s must have come off the timer, with 10 s of slack. For
                // example, a saved 5000 s allows at most 1410 s after reload.
                Assert.InRange(TheGameCore().sportLaneQuest.currentLaneQuest.currentStateTimer.secondsToFinish, 0f, lane - 3590f);
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void ChangesAreSavedAtOnceOrOnPauseAndPauseSchedulesTheReminders()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item0"));
                // A wait of only 0.05 s is enough because the purchase is written immediately, not
                // after a delay.
                run.Wait(0.05f);
                Assert.Equal(99999899, (int)Save(run.dataPath)["PlayerProfilePersistentData"]["data"]["coins"]);

                // Sending a pause simulates the app going to the background, and that is when the
                // equipment reminder must be scheduled. The pause is then lifted so play
                // continues.
                EngineHost.SendApplicationPause(true);
                Assert.Contains(SA_Singleton<UM_NotificationController>.instance.scheduled, n => n.text == "New Equipment is ready to use!");
                EngineHost.SendApplicationPause(false);

                // The end of the assembly is a SaveSoon change; pausing writes it before its delay is over.
                var treadmill = TheGameCore().equipmentManager.equipment.Values.Single(e => e.roomName == "Club");
                Assert.True(run.RunUntil(() => treadmill.state == EquipmentState.AssemblyComplete, 10f));
                // The test takes the last equipmentData entry in the file as the treadmill's, and
                // reads it straight after the pause.
                EngineHost.SendApplicationPause(true);
                Assert.Equal((int)EquipmentState.AssemblyComplete, (int)Save(run.dataPath)["EquipmentPersistentData"]["equipmentData"].Last["state"]);
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void AnUnreadableSaveOffersSupportOrQuitAndIsLeftAlone()
        {
            // A fresh temp folder lets the save be put in place before the game first starts.
            var dataPath = Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            var savePath = Path.Combine(dataPath, "savegame.json");
            // A version one above currentSerializationVersion is a save this build cannot read.
            var tooNew = "{\"version\":" + (Data.Serialization.currentSerializationVersion + 1) + ",\"saveTime\":\"2026-01-01T00:00:00Z\"}";
            File.WriteAllText(savePath, tooNew);
            using (var run = new GameRun(dataPath))
            {
                // The loader shows a confirm modal instead of entering the game, so globalState
                // must not be Game.
                Assert.True(run.RunUntil(() => GameObject.Find("/_GUIRootLoader/modalConfirm") != null));
                Assert.Equal("Contact support", GameRun.Text("/_GUIRootLoader/modalConfirm/btnOk/label"));
                Assert.Equal("Quit", GameRun.Text("/_GUIRootLoader/modalConfirm/btnCancel/label"));
                Assert.NotEqual(GlobalState.Game, PersistentCore.globalState);

                // The OK button both opens a mailto link to the support address and requests quit.
                var printed = Printed(() => Assert.True(GameRun.Click("/_GUIRootLoader/modalConfirm/btnOk")));
                Assert.Contains("OpenURL: mailto:" + Start.Composition.supportEmail + "?subject=", printed);
                Assert.True(EngineHost.quitRequested);
            }
            // The file is unchanged after the run, so an unreadable save is neither overwritten
            // nor deleted.
            Assert.Equal(tooNew, File.ReadAllText(savePath));

            // A cut-off save fails in the reading, before its version is looked at.
            File.WriteAllText(savePath, "{\"version\":");
            // Truncated JSON must bring up the same modal and also leave the file untouched.
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => GameObject.Find("/_GUIRootLoader/modalConfirm") != null));
            }
            Assert.Equal("{\"version\":", File.ReadAllText(savePath));
        }

        [Fact]
        public void SettingsAreKeptTheLinksOpenAndTheLanguageSwitchReloads()
        {
            const string main = "/_GUIRoot/settingsWnd/mainPanel/";
            string dataPath;
            // The finally block restores the settings even when an assertion fails, so later tests
            // in this process are not affected.
            try
            {
                using (var run = new GameRun())
                {
                    dataPath = run.dataPath;
                    Assert.True(run.RunUntil(() => run.Started));
                    Assert.True(GameRun.Click("/_GUIRoot/hud/btnSettings"));
                    // Both toggles are switched off here, which the second run then expects to
                    // read back.
                    Assert.True(GameRun.Click(main + "music"));
                    Assert.True(GameRun.Click(main + "sound"));
                    // There are five clicks but only four link buttons. btnSettings opens no link,
                    // so exactly four OpenURL lines are expected.
                    var printed = Printed(() =>
                    {
                        GameRun.Click(main + "btnBeltatorGames");
                        GameRun.Click(main + "btnMoreGames");
                        GameRun.Click(main + "btnFeedBack");
                        GameRun.Click("/_GUIRoot/hud/btnSettings");
                        GameRun.Click(main + "btnFriendship");
                    });
                    Assert.Equal(4, printed.Split('\n').Count(line => line.StartsWith("OpenURL: ")));
                    Assert.Contains("OpenURL: mailto:" + Start.Composition.supportEmail + "?subject=FitnessClub%20improvements", printed);
                    Assert.Contains("OpenURL: mailto:" + Start.Composition.supportEmail + "?subject=FitnessClub%20Beltator%20Games%20friendship", printed);

                    Assert.True(GameRun.Click("/_GUIRoot/hud/btnSettings"));
                    // Picks the second language in the list. Closing the panel with btnBack makes
                    // the game leave Game state and start again, after which the shop title is in
                    // the new language.
                    Assert.True(GameRun.Click(main + "btnCurrentLanguage"));
                    Assert.True(GameRun.Click("/_GUIRoot/settingsWnd/localizationPanel/languages/item1"));
                    Assert.True(GameRun.Click("/_GUIRoot/settingsWnd/localizationPanel/btnBack"));
                    Assert.True(run.RunUntil(() => PersistentCore.globalState != GlobalState.Game));
                    Assert.True(run.RunUntil(() => run.Started));
                    Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                    Assert.Equal("Тренажёры", GameRun.Text("/_GUIRoot/shopUltimate/categoryTitle"));
                    Assert.Empty(run.errors);
                }

                // Resetting the static state makes the second run read music, sound and language
                // from storage rather than from memory.
                ForgetProcessState();
                using (var run = new GameRun(dataPath))
                {
                    Assert.True(run.RunUntil(() => run.Started));
                    Assert.False(Sound.instance.musicOn);
                    Assert.False(Sound.instance.soundOn);
                    Assert.Equal("Русский", Data.Loc.instance.currentLanguageInfo.localizedName);
                    Assert.Empty(run.errors);
                }
            }
            finally
            {
                // The next tests start as a new player would: music, sound and English.
                Settings.musicOn = true;
                Settings.soundOn = true;
                // Sets English again so the next test does not start in the language chosen above.
                Data.Loc.instance.SetLanguage("English");
            }
        }
    }
}
