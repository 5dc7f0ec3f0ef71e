/*
 * Plays the sport club's jobs through the running game. Play wraps each job in a GameRun with the
 * club tutorials off and waits for the start; on the way out it returns the GUI to its default
 * window and checks that no errors were logged. Most jobs first call OpenSportClub, which takes
 * the fresh profile to level 3 and opens the club; the other helpers buy in the agency, widen the
 * bench or backdate the save between runs. The lane quest job shares one data folder across three
 * runs, each loading the save the run before wrote, moved back in time by AwayFor.
 */
using System;
using System.IO;
using System.Linq;
using Data.Person;
using Data.PlayerProfile;
using Logic;
using Logic.Core;
using Logic.Facades;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using View.CameraHelpers;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The sport club's jobs, played through the start's composition: the player reaches level 3,
    /// opens the sport club (paying it and skipping its building time for bucks), then uses the
    /// sportsmen list and agency, training, the lane quest board, the time quest and the juice bar.
    /// The club tutorials are switched off with the game's own switch, so they do not get in the way.
    /// </summary>
    [Collection("Engine")]
    public class JobsSportTests
    {
        static GameCore Core
        {
            // Found again on each read, so it always belongs to the run in progress.
            get { return GameObject.Find("/_MainGame").GetComponentInChildren<GameCore>(); }
        }

        static void Play(Action<GameRun> job, string dataPath = null)
        {
            // The switch is static, so it is put back in finally even when the job's assertions
            // throw. Tests in one xUnit collection never run side by side, so no other run sees it
            // set. A data path makes the run load that folder's save.
            DebugHacks.disableTutorialInit = true;
            try
            {
                using (var run = new GameRun(dataPath))
                {
                    Assert.True(run.RunUntil(() => run.Started));
                    job(run);
                    // The open window is closed before leaving: windows listen to the game's static events while shown.
                    GameObject.Find("/_GUIRoot").GetComponent<View.UI.GUIRoot>().windows.ShowDefault();
                    Assert.Empty(run.errors);
                }
            }
            finally
            {
                DebugHacks.disableTutorialInit = false;
            }
        }

        static void Click(string path)
        {
            // Unlike GameRun.Click alone, a tap that finds nothing fails the test and names the
            // path.
            Assert.True(GameRun.Click(path), "no tap on " + path);
        }

        static void CloseLevelUps(GameRun run)
        {
            // The wait lets a level-up window appear. The loop then closes windows as long as one
            // shows, since one grant of experience may pass several levels.
            run.Wait(0.2f);
            while (GameRun.Click("/_GUIRoot/levelUp/btnClose"))
            {
                run.Wait(0.2f);
            }
        }

        /// <summary>
        /// Level 3 from experience, then a tap on the sport club, its unlock paid and its building
        /// time skipped for bucks; the camera goes in.
        /// </summary>
        static void OpenSportClub(GameRun run)
        {
            // 60 experience takes the fresh profile to level 3, the level the club needs.
            Core.playerProfile.AddExperience(60, false);
            CloseLevelUps(run);
            Click("/SportClub");
            Assert.Equal("Open the sport club to train sportsmen.", GameRun.Text("/_GUIRoot/gymUnlock/descriptionText"));
            // The first tap pays the unlock and the window turns to the building notice. A second
            // tap on the same button skips the building time, so the club is at expand stage 1 at
            // once.
            Click("/_GUIRoot/gymUnlock/unlockButton");
            Assert.Equal("The sport club is being built.", GameRun.Text("/_GUIRoot/gymUnlock/descriptionText"));
            Click("/_GUIRoot/gymUnlock/unlockButton");
            Assert.Equal(1, Core.roomManager.GetRoomExpandStage("SportClub"));
            // The sportsmen button's counter appears only after the club opens; Text reads null
            // until then.
            Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/btnSportsmans/counter") != null));
        }

        static void BuyInAgency(params SportsmanType[] types)
        {
            Click("/_GUIRoot/hud/btnSportsmans");
            Click("/_GUIRoot/sportsmen/btnSell");
            foreach (var type in types)
            {
                // The agency's row index is the type's enum value, so Sportsman_1 is bought from
                // item1.
                Click("/_GUIRoot/sportsmenAgency/items/item" + (int)type);
            }
            Click("/_GUIRoot/sportsmenAgency/btnClose");
        }

        static void ExpandBench(GameRun run)
        {
            Click("/_GUIRoot/hud/btnSportsmans");
            Click("/_GUIRoot/sportsmen/btnIncCapacity");
            Click("/_GUIRoot/buyWithResources/btnBuy");
            // Only the part after the slash is checked, so the wait works with any number of
            // sportsmen on the bench.
            Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/btnSportsmans/counter").EndsWith("/6")));
        }

        /// <summary>
        /// The player comes back later: the save says it was written that long ago.
        /// </summary>
        static void AwayFor(string dataPath, TimeSpan time)
        {
            var file = Path.Combine(dataPath, "savegame.json");
            var save = JObject.Parse(File.ReadAllText(file));
            // The span is taken off the saveTime the last run wrote, so a later call shifts the
            // newer save and not the first one; a save written at noon with three hours taken
            // reads nine in the morning.
            save["saveTime"] = ((DateTime)save["saveTime"]) - time;
            File.WriteAllText(file, save.ToString());
        }

        /// <summary>
        /// Four sportsmen fill the bench of four and a fifth offers the upgrade to six. A gymnast
        /// is then sold for coins, and the list's beginner row takes the camera to each beginner in
        /// turn.
        /// </summary>
        [Fact]
        public void SportsmenAreListedBoughtSoldAndTheBenchExpanded()
        {
            Play(run =>
            {
                OpenSportClub(run);
                Click("/_GUIRoot/hud/btnSportsmans");
                Click("/_GUIRoot/sportsmen/btnSell");
                Assert.Equal("Beginner", GameRun.Text("/_GUIRoot/sportsmenAgency/items/item0/name"));
                int bucks = Core.playerProfile.fitBucks;
                // Three beginners from item0 and one from item1 at one buck each give bucks - 4
                // and an agency count of 4/4.
                foreach (var row in new[] { 0, 0, 0, 1 })
                {
                    Click("/_GUIRoot/sportsmenAgency/items/item" + row);
                }
                Assert.Equal(bucks - 4, Core.playerProfile.fitBucks);
                Assert.Equal("4/4", GameRun.Text("/_GUIRoot/sportsmenAgency/sportsmenCount"));

                // The bench is full: one more offers the bench upgrade, bought with resources (lacking ones for bucks).
                Click("/_GUIRoot/sportsmenAgency/items/item0");
                Assert.Equal("No room for sportsmen", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                Click("/_GUIRoot/confirmWnd/btnConfirm");
                Assert.Equal("6", GameRun.Text("/_GUIRoot/buyWithResources/expandSportsmenLimit/newSize"));
                Click("/_GUIRoot/buyWithResources/btnBuy");
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/btnSportsmans/counter") == "4/6"));

                Click("/_GUIRoot/hud/btnSportsmans");
                Click("/_GUIRoot/sportsmen/btnSell");
                Click("/_GUIRoot/sportsmenAgency/tabSell");
                Assert.Equal("Gymnast", GameRun.Text("/_GUIRoot/sportsmenAgency/items/item1/name"));
                int coins = Core.playerProfile.coins;
                Click("/_GUIRoot/sportsmenAgency/items/item1");
                // The gymnast sells for 80 coins and its row vanishes (Text null); the count drops
                // from 4/6 to 3/6 once he has left.
                Assert.Equal(coins + 80, Core.playerProfile.coins);
                Assert.Null(GameRun.Text("/_GUIRoot/sportsmenAgency/items/item1/name"));
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/sportsmenAgency/sportsmenCount") == "3/6"));
                Click("/_GUIRoot/sportsmenAgency/btnClose");

                // The list groups the sportsmen by type; its row takes the camera to each of its type in turn.
                Assert.True(run.RunUntil(() => Core.sportsmen.GetSportsmanCount(SportsmanType.Sportsman_0, null, PersonState.Idle) == 3));
                Click("/_GUIRoot/hud/btnSportsmans");
                Assert.Equal("Beginner", GameRun.Text("/_GUIRoot/sportsmen/items/item0/name"));
                Assert.Equal("x3", GameRun.Text("/_GUIRoot/sportsmen/items/item0/count"));
                var camera = Camera.main.GetComponent<CameraController>();
                var lookAt = camera.GetLookAtPoint();
                var seen = new System.Collections.Generic.HashSet<int>();
                // Three taps on one row select three different beginners, each named in the HUD's
                // sportsman panel. A set of three ids proves none was picked twice, and the camera
                // ends away from where it started, in the sport club.
                for (int i = 0; i < 3; i++)
                {
                    Click("/_GUIRoot/sportsmen/items/item0");
                    int selected = Core.personManager.selectedCharacterId;
                    Assert.Equal(SportsmanType.Sportsman_0, Core.sportsmen.GetMember(selected).sportsmanType);
                    Assert.Equal(Core.sportsmen.GetMember(selected).data.name, GameRun.Text("/_GUIRoot/hud/sportsmanPanel/sportsmanName"));
                    seen.Add(selected);
                    run.Wait(0.5f);
                }
                Assert.Equal(3, seen.Count);
                Assert.NotEqual(lookAt, camera.GetLookAtPoint());
                Assert.Equal("SportClub", Core.roomManager.activeRoomName);
            });
        }

        /// <summary>
        /// The first sport equipment is bought and set up in the club and trains a gymnast into an
        /// acrobat, with the missing gymnast and wrist straps bought for bucks. The list shows the
        /// sportsman under the new type with a clock until the training ends.
        /// </summary>
        [Fact]
        public void SportEquipmentTrainsASportsmanIntoTheNextType()
        {
            Play(run =>
            {
                OpenSportClub(run);
                Click("/_GUIRoot/hud/btnShop");
                Click("/_GUIRoot/shopUltimate/categorySportEquip");
                Click("/_GUIRoot/shopUltimate/items/item0");
                // The new equipment is tapped and the confirm answered, then tapped again; once it
                // reports Idle, a third tap opens its training view.
                Click("/SportClub/E:1 sportEquipRings");
                Click("/_GUIRoot/confirmWnd/btnConfirm");
                Click("/SportClub/E:1 sportEquipRings");
                Assert.Equal(Data.Estate.EquipmentState.Idle, Core.equipmentManager.equipment[1].state);
                Click("/SportClub/E:1 sportEquipRings");
                Assert.Equal("Acrobat", GameRun.Text("/_GUIRoot/sportsmanTrainingView/exercises/item1/name"));

                // No gymnast to train into an acrobat: one is bought for bucks.
                int bucks = Core.playerProfile.fitBucks;
                // With no gymnast, the offer buys one for 10 bucks.
                Click("/_GUIRoot/sportsmanTrainingView/exercises/item1/btnTrain");
                Assert.Equal("Not enough sportsmen", GameRun.Text("/_GUIRoot/confirmWithBucks/header"));
                Click("/_GUIRoot/confirmWithBucks/btnConfirm");
                Assert.Equal(bucks - 10, Core.playerProfile.fitBucks);

                // No wrist straps either: the shop opens on the sport resources, or one is bought for bucks.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/confirmWithBucks/header") == "Not enough resources"));
                Click("/_GUIRoot/confirmWithBucks/btnOpenShop");
                Assert.Equal("Sport resources", GameRun.Text("/_GUIRoot/shopUltimate/categoryTitle"));
                Click("/_GUIRoot/shopUltimate/btnClose");
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/sportsmanTrainingView/exercises/item1/name") == "Acrobat"));
                Assert.True(run.RunUntil(() => Core.sportsmen.GetSportsmanCount(SportsmanType.Sportsman_1, null, PersonState.Idle) == 1));
                // This time the straps are bought on the offer, for 2 bucks.
                Click("/_GUIRoot/sportsmanTrainingView/exercises/item1/btnTrain");
                bucks = Core.playerProfile.fitBucks;
                Click("/_GUIRoot/confirmWithBucks/btnConfirm");
                Assert.Equal(bucks - 2, Core.playerProfile.fitBucks);

                // The gymnast trains, using the wrist straps.
                Assert.Equal(0, Core.playerProfile.storage.GetResourcesCount(ResourceType.Sport_02));
                Assert.True(run.RunUntil(() => Core.equipmentManager.equipment[1].state == Data.Estate.EquipmentState.Working));

                // The list shows the sportsman under the type being trained for, with the clock; then as an acrobat.
                Click("/_GUIRoot/hud/btnSportsmans");
                Assert.Equal("Acrobat", GameRun.Text("/_GUIRoot/sportsmen/items/item0/name"));
                Assert.NotNull(GameObject.Find("/_GUIRoot/sportsmen/items/item0/timeIcon"));
                // Either Idle or ExerciseComplete counts as a finished acrobat; 20 gives the
                // training time to run out.
                Assert.True(run.RunUntil(() => Core.sportsmen.GetSportsmanCount(SportsmanType.Sportsman_2, null, PersonState.Idle, PersonState.ExerciseComplete) == 1, 20f));
                Click("/_GUIRoot/sportsmen/btnClose");
                Click("/_GUIRoot/hud/btnSportsmans");
                Assert.Equal("x1", GameRun.Text("/_GUIRoot/sportsmen/items/item0/count"));
                Assert.Null(GameObject.Find("/_GUIRoot/sportsmen/items/item0/timeIcon"));
            });
        }

        /// <summary>
        /// Three runs share one save. The first claims a training event, skips the cooldown and
        /// buys out a round of two events; the second comes three hours later to a new round, and
        /// the third comes three days after that to a failed one.
        /// </summary>
        [Fact]
        public void LaneQuestRoundsAreClaimedCooledDownAndFailed()
        {
            string dataPath = null;
            Play(run =>
            {
                dataPath = run.dataPath;
                OpenSportClub(run);
                Click("/SportLaneQuestBoard");
                Assert.Equal("Training event", GameRun.Text("/_GUIRoot/sportLaneQuest/questNames/item0/questName"));
                Assert.Equal("0/1", GameRun.Text("/_GUIRoot/sportLaneQuest/objectives/item0/objectiveCount"));

                // Claiming without the sportsman offers to buy him; help brings one instead.
                Click("/_GUIRoot/sportLaneQuest/btnClaim");
                Assert.Equal("Not enough sportsmen", GameRun.Text("/_GUIRoot/confirmWithBucks/header"));
                Click("/_GUIRoot/confirmWithBucks/btnClose");
                Click("/SportLaneQuestBoard");
                Click("/_GUIRoot/sportLaneQuest/btnHelp");
                Assert.Equal("1/1", GameRun.Text("/_GUIRoot/sportLaneQuest/objectives/item0/objectiveCount"));
                // The event has its sportsman now: help brings no one more.
                Click("/_GUIRoot/sportLaneQuest/btnHelp");
                Assert.Equal(1, Core.sportsmen.GetSportsmanCount(SportsmanType.Sportsman_1, null));
                int coins = Core.playerProfile.coins;
                // Claiming pays 80 coins and sends the sportsman off: he is counted as Leaving.
                Click("/_GUIRoot/sportLaneQuest/btnClaim");
                Assert.Equal(coins + 80, Core.playerProfile.coins);
                Assert.Equal(1, Core.sportsmen.GetSportsmanCount(SportsmanType.Sportsman_1, null, PersonState.Leaving));
                Assert.Equal("Well done! New events come soon.", GameRun.Text("/_GUIRoot/sportLaneQuest/bubbleText"));

                // The cooldown is skipped for bucks: a round of two events.
                int bucks = Core.playerProfile.fitBucks;
                Click("/_GUIRoot/sportLaneQuest/btnSkipCooldown");
                // Only a drop in bucks is checked, not its size.
                Assert.True(Core.playerProfile.fitBucks < bucks);
                Assert.Equal("City championship", GameRun.Text("/_GUIRoot/sportLaneQuest/questNames/item1/questName"));
                Assert.Equal("The events are running. Send your sportsmen!", GameRun.Text("/_GUIRoot/sportLaneQuest/bubbleText"));
                Assert.Null(GameObject.Find("/_GUIRoot/sportLaneQuest/btnSkipCooldown"));
                var lane = Core.sportLaneQuest;
                // Help is asked up to three times while the first event still needs sportsmen; the
                // bound ends the loop if help brings no one.
                for (int i = 0; i < 3 && lane.GetNeededSportsmensCount(lane.currentLaneQuest.GetQuest(0)) > 0; i++)
                {
                    Click("/_GUIRoot/sportLaneQuest/btnHelp");
                }
                Click("/_GUIRoot/sportLaneQuest/btnClaim");
                // The claim may bring level-up windows, after which the board may be shut; it is
                // reopened if so.
                CloseLevelUps(run);
                if (GameObject.Find("/_GUIRoot/sportLaneQuest") == null)
                {
                    Click("/SportLaneQuestBoard");
                }
                Assert.NotNull(GameObject.Find("/_GUIRoot/sportLaneQuest/questNames/item0/claimedIcon"));
                Click("/_GUIRoot/sportLaneQuest/questNames/item1");
                bucks = Core.playerProfile.fitBucks;
                int missing = lane.GetNeededSportsmensCount(lane.currentLaneQuest.GetQuest(1));
                Click("/_GUIRoot/sportLaneQuest/btnBuyComplete");
                Assert.Equal(LaneQuestState.WaitForNewQuests, lane.currentLaneQuest.state);
                Assert.NotNull(lane.sequenceReward);
                // Each missing sportsman costs 10 bucks, and a bucks-only sequence reward adds 2
                // back. With 2 missing and that reward the total falls by 20 - 2 = 18.
                Assert.Equal(bucks - missing * 10 + (lane.sequenceReward.type == Data.Cost.CostType.BucksOnly ? 2 : 0), Core.playerProfile.fitBucks);
            });

            // Back after the cooldown: the next round is on the board.
            AwayFor(dataPath, TimeSpan.FromHours(3));
            Play(run =>
            {
                CloseLevelUps(run);
                Click("/SportLaneQuestBoard");
                Assert.Equal("Local event", GameRun.Text("/_GUIRoot/sportLaneQuest/questNames/item0/questName"));
                Assert.Equal(LaneQuestState.ProgressAccumulation, Core.sportLaneQuest.currentLaneQuest.state);
            }, dataPath);

            // Back after the round's days: it failed.
            AwayFor(dataPath, TimeSpan.FromDays(3));
            Play(run =>
            {
                Click("/SportLaneQuestBoard");
                Assert.Equal("You have failed\nto apply in time", GameRun.Text("/_GUIRoot/sportLaneQuest/bubbleText"));
                Assert.Null(GameObject.Find("/_GUIRoot/sportLaneQuest/btnClaim"));
                Assert.Null(GameObject.Find("/_GUIRoot/sportLaneQuest/btnBuyComplete"));
            }, dataPath);
        }

        /// <summary>
        /// The time quest agent refuses until the club is open, then again until level 5. The quest
        /// is then filled from the agency and claimed for coins and fit points, and the wait for
        /// the next quest is skipped for bucks.
        /// </summary>
        [Fact]
        public void TimeQuestOpensWithTheSportClubAndLevelFiveAndIsClaimed()
        {
            Play(run =>
            {
                Click("/TimeQuestAgent");
                Assert.Equal("Open the sport club to take time quests.", GameRun.Text("/_GUIRoot/confirmWnd/message"));
                Click("/_GUIRoot/confirmWnd/btnConfirm");
                OpenSportClub(run);
                Click("/TimeQuestAgent");
                Assert.Equal("Time quests open at level 5.", GameRun.Text("/_GUIRoot/confirmWnd/message"));
                Click("/_GUIRoot/confirmWnd/btnConfirm");
                Assert.Null(GameObject.Find("/_GUIRoot/overheadUI/TimeQuestIcon"));

                // 140 more experience takes the level-3 profile to level 5, and the overhead icon
                // appears.
                Core.playerProfile.AddExperience(140, false);
                CloseLevelUps(run);
                Click("/_GUIRoot/overheadUI/TimeQuestIcon");
                var quest = Core.sportTimeQuest.quest;
                // The goal is read from the quest itself, so the checks follow whichever quest was
                // drawn.
                var goal = quest.objectives[0].iterationsGoal;
                Assert.Equal("0/" + goal, GameRun.Text("/_GUIRoot/sportTimeQuest/quest/objectives/item0/objectiveCount"));
                Assert.False(GameObject.Find("/_GUIRoot/sportTimeQuest/quest/btnClaim").GetComponent<Button>().interactable);
                Click("/_GUIRoot/sportTimeQuest/btnClose");

                // The bench is widened to six before buying.
                ExpandBench(run);
                // Each objective's type is repeated its goal times: 2 of Sportsman_0 and 1 of
                // Sportsman_1 give [Sportsman_0, Sportsman_0, Sportsman_1], bought one by one.
                BuyInAgency(quest.objectives.SelectMany(o => Enumerable.Repeat(o.sportsmanType, o.iterationsGoal)).ToArray());
                Click("/_GUIRoot/overheadUI/TimeQuestIcon");
                Assert.Equal(goal + "/" + goal, GameRun.Text("/_GUIRoot/sportTimeQuest/quest/objectives/item0/objectiveCount"));
                int coins = Core.playerProfile.coins;
                Click("/_GUIRoot/sportTimeQuest/quest/btnClaim");
                // Coins need only rise by at least the first reward's count.
                Assert.True(Core.playerProfile.coins >= coins + quest.rewards[0].count);
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/fitPoints/fitPointsCount") == Core.playerProfile.fitPoints.ToString(), 3));
                // After the claim no sportsman is left idle or entering.
                Assert.Equal(0, Core.sportsmen.GetSportsmanCount(null, null, PersonState.Idle, PersonState.Entering));

                // The next quest comes after a wait, skipped for bucks.
                CloseLevelUps(run);
                Click("/_GUIRoot/overheadUI/TimeQuestIcon");
                Assert.NotNull(GameRun.Text("/_GUIRoot/sportTimeQuest/waitingForNewQuest/newQuestTime"));
                int bucks = Core.playerProfile.fitBucks;
                // The skip costs bucks and brings a new quest object whose first objective is back
                // at 0.
                Click("/_GUIRoot/sportTimeQuest/waitingForNewQuest/btnSkip");
                Assert.True(Core.playerProfile.fitBucks < bucks);
                Assert.NotSame(quest, Core.sportTimeQuest.quest);
                Assert.StartsWith("0/", GameRun.Text("/_GUIRoot/sportTimeQuest/quest/objectives/item0/objectiveCount"));
            });
        }

        [Fact]
        public void JuiceBarTellsItOpensWithTheSportClub()
        {
            // Before the club opens, the juice bar shows its locked message; afterwards a tap
            // opens no locked view.
            Play(run =>
            {
                Click("/JuiceBar");
                Assert.Equal("The juice bar opens together with the sport club.", GameRun.Text("/_GUIRoot/juiceBarLockedView/message"));
                Click("/_GUIRoot/juiceBarLockedView/btnClose");
                OpenSportClub(run);
                Click("/JuiceBar");
                Assert.Null(GameObject.Find("/_GUIRoot/juiceBarLockedView"));
            });
        }
    }
}
