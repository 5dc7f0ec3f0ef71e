/*
 * Plays the club's features through the running game: clicks and taps go to GUI paths and to
 * actors under /Club, while the asserts read state straight from the GameCore managers. Every test
 * starts with Start and calls Finish in its finally block, so the tutorial switch is reset and the
 * run disposed even when an assert throws. The helpers build on one another. IdleVisitor waits for
 * a visitor with an open quest, Machine finds or buys its equipment, SendTo taps the visitor, then
 * the piece, then the exercise slot, and Exercise chains these and skips the workout. The "Engine"
 * collection keeps these tests from running in parallel with other tests in that collection.
 */
using System;
using System.Linq;
using Data;
using Data.Estate;
using Data.Person;
using Logic;
using Logic.Core;
using Logic.Estate;
using Logic.Quests;
using UnityEngine;
using View.Rooms;
using Xunit;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Game.Tests
{
    /// <summary>
    /// The club's jobs, played through the start's composition: visitors come in with quests, are
    /// sent to equipment bought in the shop, exercise (or skip it), are paid or sent away; equipment
    /// wears, breaks, is repaired and upgraded; the room gets paints, grows and the sport club
    /// opens; the style window shows what the style is made of. The tutorials are switched off with
    /// the game's own switch, so they do not get in the way.
    /// </summary>
    [Collection("Engine")]
    public class JobsClubTests
    {
        /// <summary>
        /// Looked up by scene path on every use, so it returns the GameCore of the run that is live
        /// now and not one held from a run that has since been disposed.
        /// </summary>
        static GameCore Core
        {
            get { return GameObject.Find("/_MainGame").GetComponentInChildren<GameCore>(); }
        }

        static GameRun Start()
        {
            // Set before the GameRun is built, so the start already sees the tutorials as switched
            // off.
            DebugHacks.disableTutorialInit = true;
            var run = new GameRun();
            // The test fails here if the run never reports Started within RunUntil's wait.
            Assert.True(run.RunUntil(() => run.Started));
            return run;
        }

        static void Finish(GameRun run)
        {
            run.Dispose();
            // Reset after disposing, so code outside these tests sees the switch at its default
            // again.
            DebugHacks.disableTutorialInit = false;
        }

        /// <summary>
        /// The club's actor of a person ("C:id") or a piece ("E:id").
        /// </summary>
        static GameObject Actor(string key)
        {
            // Actors are the direct children of /Club, each named by its key followed by a space.
            // The added space keeps a key such as "E:1" from matching "E:12". The result is null
            // when no such actor exists.
            return GameObject.Find("/Club").transform.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith(key + " "));
        }

        static bool Tap(string key)
        {
            // Returns the result of the click so callers can assert that the tap hit something.
            return EngineHost.Click(Actor(key));
        }

        /// <summary>
        /// A visitor with an open quest, once it stands idle in the club.
        /// </summary>
        static VisitorQuestLogic IdleVisitor(GameRun run, params int[] except)
        {
            // The quest is assigned inside the predicate, so the match found on the last poll is
            // the one returned.
            VisitorQuestLogic quest = null;
            // A timer is set on a quest whose visitor was sent away, and except names visitors the
            // caller has already used. Both are skipped, and so is any visitor not yet Idle.
            Assert.True(run.RunUntil(() => (quest = Core.quests.visitorQuests.quests.FirstOrDefault(q => q.timer == null && !q.completed && !except.Contains(q.visitorId)
                && Core.personManager.GetPerson(q.visitorId).data.state == PersonState.Idle)) != null));
            return quest;
        }

        /// <summary>
        /// The club's piece of that type, bought from the shop and its assembly finished for bucks
        /// when the club has none.
        /// </summary>
        static Equipment Machine(int estateTypeId)
        {
            // Reuses the first piece of that type already in the club, whatever room it is in.
            var equipment = Core.equipmentManager.equipment.Values.FirstOrDefault(e => e.estateType.id == estateTypeId);
            if (equipment == null)
            {
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                // The shop row is the item's index in itemsEquip. For example, an id at index 0
                // clicks item0, which is the treadmill bought for 100 coins in the equipment test.
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item" + Core.shopUltimate.itemsEquip.FindIndex(i => i.id == estateTypeId)));
                // Single also checks that the purchase made exactly one piece of this type.
                equipment = Core.equipmentManager.equipment.Values.Single(e => e.estateType.id == estateTypeId);
                // The first tap opens the window that finishes the assembly for bucks, and the
                // second tap confirms the finished assembly, which makes the piece Idle.
                Assert.True(Tap("E:" + equipment.id));
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm"));
                Assert.True(Tap("E:" + equipment.id));
            }
            // Checked for both reused and new pieces, since SendTo needs a machine that is free.
            Assert.Equal(EquipmentState.Idle, equipment.state);
            return equipment;
        }

        /// <summary>
        /// Selects the visitor and the piece, then picks the exercise in the selector's slot.
        /// </summary>
        static void SendTo(VisitorQuestLogic quest, Equipment equipment, Exercise exercise)
        {
            Assert.True(Tap("C:" + quest.visitorId));
            Assert.True(Tap("E:" + equipment.id));
            // Selector slots are numbered from 1 while the exercises array starts at 0, so an
            // exercise at index 1 is clicked as Exercise2.
            Assert.True(GameRun.Click("/_GUIRoot/hud/exerciseSelectorPanel/Exercise" + (Array.IndexOf(equipment.estateType.exercises, exercise) + 1) + "/Button"));
        }

        /// <summary>
        /// The visitor's wish done at once: sent to its machine, and its exercise skipped for bucks.
        /// </summary>
        static void Exercise(GameRun run, VisitorQuestLogic quest)
        {
            var exercise = quest.currentObjective.exercise;
            SendTo(quest, Machine(exercise.equipment.id), exercise);
            // The skip panel clicked below is opened by tapping a visitor that is already working
            // out, so the test waits for Workout first.
            Assert.True(run.RunUntil(() => Core.personManager.GetPerson(quest.visitorId).data.state == PersonState.Workout));
            Assert.True(Tap("C:" + quest.visitorId));
            Assert.True(GameRun.Click("/_GUIRoot/hud/skipPanel/btnSkip"));
            // Returns only once the quest counts as done, so callers can claim it or check the
            // machine's health straight away.
            Assert.True(run.RunUntil(() => quest.completed));
        }

        [Fact]
        public void VisitorsComeInWhileTheStyleCapacityAllowsAndTakeQuests()
        {
            var run = Start();
            try
            {
                // The style capacity is the number of visitors the club takes in, used below as
                // the expected quest count.
                int capacity = Core.roomManager.roomCapacity.GetStyleCapacity("Club");
                // A new visitor walks in to the lobby before it takes work.
                Assert.True(run.RunUntil(() => Core.quests.visitorQuests.quests.Count > 0));
                var first = Core.personManager.GetPerson(Core.quests.visitorQuests.quests[0].visitorId);
                // A visitor still entering cannot be given a task yet.
                Assert.Equal(PersonState.Entering, first.data.state);
                Assert.False(first.canSetTask);
                // Waits until the club is full and every visitor stands idle, so none is still
                // walking in.
                Assert.True(run.RunUntil(() => Core.quests.visitorQuests.quests.Count == capacity
                    && Core.quests.visitorQuests.quests.All(q => Core.personManager.GetPerson(q.visitorId).data.state == PersonState.Idle)));
                // The HUD counter shows quests over capacity, for example "3/3" when the capacity
                // is 3.
                Assert.Equal(capacity + "/" + capacity, GameRun.Text("/_GUIRoot/hud/btnVisitorQuests/counter"));
                foreach (var quest in Core.quests.visitorQuests.quests)
                {
                    // The icon label is found by the actor's full name, which carries the visitor
                    // key, and it has 2 s to switch to the question icon.
                    Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/overheadUI/" + Actor("C:" + quest.visitorId).name + " icon/label") == "Question", 2f));
                    Assert.Equal(1, quest.objectivesCount);
                }

                // The club is full: no one more comes in.
                run.Wait(2.5f);
                // The count stays at capacity after the wait, so no extra visitor was admitted.
                Assert.Equal(capacity, Core.quests.visitorQuests.quests.Count);
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void AVisitorSentToFreeEquipmentExercisesForItsQuest()
        {
            var run = Start();
            try
            {
                var quest = IdleVisitor(run);
                var exercise = quest.currentObjective.exercise;
                var equipment = Machine(exercise.equipment.id);

                // An exercise the quest does not ask for is refused.
                var other = equipment.estateType.exercises.First(e => e != exercise);
                // The selector stays open after a refused choice, so the right slot can be clicked
                // next without tapping again.
                SendTo(quest, equipment, other);
                // The refusal leaves both the visitor and the machine as they were.
                Assert.Equal(PersonState.Idle, Core.personManager.GetPerson(quest.visitorId).data.state);
                Assert.Equal(EquipmentState.Idle, equipment.state);

                Assert.True(GameRun.Click("/_GUIRoot/hud/exerciseSelectorPanel/Exercise" + (Array.IndexOf(equipment.estateType.exercises, exercise) + 1) + "/Button"));
                // The machine goes Working before the quest is done, and the exercise is then left
                // to run out on its own.
                Assert.True(run.RunUntil(() => equipment.state == EquipmentState.Working));
                Assert.True(run.RunUntil(() => quest.completed));
                // Each exercise wears the machine down from its starting health of 100.
                Assert.True(equipment.health < 100);
                // The visitor's overhead icon turns to the gold one once its quest is complete.
                Assert.Equal("Gold", GameRun.Text("/_GUIRoot/overheadUI/" + Actor("C:" + quest.visitorId).name + " icon/label"));

                Assert.True(GameRun.Click("/_GUIRoot/hud/btnVisitorQuests"));
                // Rows in the quests window follow the order of the quests list, so the quest's
                // index picks its row.
                int row = Core.quests.visitorQuests.quests.IndexOf(quest);
                Assert.Equal("1/1", GameRun.Text("/_GUIRoot/visitorQuests/items/item" + row + "/objectives"));
                // A one-objective quest shows its exercise's coins and experience as the reward.
                Assert.Equal(exercise.profits.coins.ToString(), GameRun.Text("/_GUIRoot/visitorQuests/items/item" + row + "/rewardCoins"));
                Assert.Equal(exercise.profits.exp.ToString(), GameRun.Text("/_GUIRoot/visitorQuests/items/item" + row + "/rewardExp"));
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void ARunningExerciseIsSkippedForBucks()
        {
            var run = Start();
            try
            {
                var quest = IdleVisitor(run);
                var exercise = quest.currentObjective.exercise;
                SendTo(quest, Machine(exercise.equipment.id), exercise);
                Assert.True(run.RunUntil(() => Core.personManager.GetPerson(quest.visitorId).data.state == PersonState.Workout));

                // As for a longer exercise with 10.7 s left, which the charge rounds to 11.
                Core.personManager.GetPerson(quest.visitorId).data.exerciseEndTime = DateTime.UtcNow.AddSeconds(10.7);
                // Tapping a working visitor opens the skip panel, whose label holds the charge for
                // the time left.
                Assert.True(Tap("C:" + quest.visitorId));
                int price = int.Parse(GameRun.Text("/_GUIRoot/hud/skipPanel/price"));
                Assert.True(price > 0);
                int bucks = Core.playerProfile.fitBucks;
                Assert.True(GameRun.Click("/_GUIRoot/hud/skipPanel/btnSkip"));
                // Exactly the shown price is taken, no more and no less.
                Assert.Equal(bucks - price, Core.playerProfile.fitBucks);
                // After the skip the quest finishes within 2 s, long before the 10.7 s would have
                // run out.
                Assert.True(run.RunUntil(() => quest.completed, 2f));
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void AQuestIsClaimedOrTheVisitorBecomesASportsmanOrIsSentAway()
        {
            var run = Start();
            try
            {
                // A plain quest pays what its exercise earned.
                var paid = IdleVisitor(run);
                Exercise(run, paid);
                // Read after Exercise, so only the claimed reward is counted; the bucks spent on
                // the skip do not touch coins.
                int coins = Core.playerProfile.coins;
                Assert.True(Tap("C:" + paid.visitorId));
                Assert.True(GameRun.Click("/_GUIRoot/hud/visitorPanel/btnClaim"));
                // Checked on the HUD text, so the shown coins must update on the claim.
                Assert.Equal((coins + paid.reward.coins).ToString(), GameRun.Text("/_GUIRoot/hud/coins"));
                // Experience is shown over 20, the amount that takes the player to level 2 in the
                // equipment test.
                Assert.Equal(paid.reward.experience + "/20", GameRun.Text("/_GUIRoot/hud/profileExp"));
                // A claimed quest is taken out of the list.
                Assert.DoesNotContain(paid, Core.quests.visitorQuests.quests);

                // A visitor sent away leaves, its place kept a while.
                var kicked = IdleVisitor(run, paid.visitorId);
                Assert.True(Tap("C:" + kicked.visitorId));
                Assert.True(GameRun.Click("/_GUIRoot/hud/visitorPanel/btnKick"));
                Assert.Equal("Send the visitor away?", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm"));
                // The timer is set as soon as the visitor is sent away, which also keeps
                // IdleVisitor from returning it.
                Assert.NotNull(kicked.timer);
                Assert.True(run.RunUntil(() => Actor("C:" + kicked.visitorId) == null));

                // A quest whose reward is joining the sport club (one in five, by chance) waits while
                // the bench is full.
                var joining = IdleVisitor(run, paid.visitorId, kicked.visitorId);
                Exercise(run, joining);
                // The last objective's reward is set by hand so this path runs every time instead
                // of by chance.
                joining.objectives.Last().GetData().rewardType = QuestRewardType.BecameSportsmen;
                // The bench is filled until CanAdd says no, however many places it starts with.
                while (Core.sportsmen.CanAdd())
                {
                    Core.sportsmen.CreateSportsman(SportsmanType.Sportsman_0, PersonAppearance.Gender.Male, new MoneyInfo("", ""));
                }
                Assert.True(Tap("C:" + joining.visitorId));
                Assert.True(GameRun.Click("/_GUIRoot/hud/visitorPanel/btnClaim"));
                Assert.Equal("No room for sportsmen", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                // The refused claim leaves the quest open, so it can be claimed again below.
                Assert.False(joining.claimed);
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnClose"));

                // Freeing one place is enough for the same claim to go through.
                Core.sportsmen.RemoveSportsmen(SportsmanType.Sportsman_0, 1, new MoneyInfo("", ""));
                Assert.True(Tap("C:" + joining.visitorId));
                Assert.True(GameRun.Click("/_GUIRoot/hud/visitorPanel/btnClaim"));
                Assert.True(joining.claimed);
                // The new member carries the visitor's name.
                Assert.Contains(Core.sportsmen.members, m => m.data.name == joining.visitorName);
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void EquipmentAndDecorAreBoughtPlacedAssembledSkippedAndConfirmed()
        {
            var run = Start();
            try
            {
                // An item above the player's level is not sold.
                int coins = Core.playerProfile.coins;
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                // At level 1 the third item shows its level lock, and clicking it neither charges
                // coins nor places anything.
                Assert.Equal("Level 2", GameRun.Text("/_GUIRoot/shopUltimate/items/item2/locked/lockText"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item2"));
                Assert.Equal(coins, Core.playerProfile.coins);
                // Only pieces in the Club room are checked, since that is where the treadmill
                // goes.
                Assert.Empty(Core.equipmentManager.equipment.Values.Where(e => e.roomName == "Club"));

                // A treadmill goes up in a free spot; its assembly is skipped for bucks, then confirmed.
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item0"));
                // The treadmill costs 100 coins, taken as soon as it is placed.
                Assert.Equal(coins - 100, Core.playerProfile.coins);
                var treadmill = Core.equipmentManager.equipment.Values.Single(e => e.roomName == "Club");
                Assert.Equal(EquipmentState.Assembling, treadmill.state);
                Assert.NotNull(Actor("E:" + treadmill.id));
                int bucks = Core.playerProfile.fitBucks;
                Assert.True(Tap("E:" + treadmill.id));
                Assert.StartsWith("Finish the assembly now for ", GameRun.Text("/_GUIRoot/confirmWnd/message"));
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm"));
                // Only a drop is checked, since the bucks price depends on the assembly time left.
                Assert.True(Core.playerProfile.fitBucks < bucks);
                Assert.Equal(EquipmentState.AssemblyComplete, treadmill.state);
                // A second tap on the piece confirms the finished assembly.
                Assert.True(Tap("E:" + treadmill.id));
                Assert.Equal(EquipmentState.Idle, treadmill.state);

                // At level 2 decor is sold; a plant assembles over its time and adds its style once confirmed.
                Core.playerProfile.AddExperience(20, false);
                // The click is retried until the window is there to close.
                Assert.True(run.RunUntil(() => GameRun.Click("/_GUIRoot/levelUp/btnClose")));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/categoryDecor"));
                Assert.Equal("Potted plant", GameRun.Text("/_GUIRoot/shopUltimate/items/item0/title"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item0"));
                // The plant is the only decor piece, so Single finds it.
                var plant = Core.equipmentManager.equipment.Values.Single(e => e.estateType.itemType == EstateType.Subtype.Decor);
                // It goes to a free spot, not on top of the treadmill.
                Assert.NotEqual(treadmill.data.placement.position, plant.data.placement.position);
                Assert.Equal(EquipmentState.Assembling, plant.state);
                // Decor finishes on its own time, within 5 s, with no skip.
                Assert.True(run.RunUntil(() => plant.state == EquipmentState.AssemblyComplete, 5f));
                // Style points do not count an assembled piece until it is confirmed.
                Assert.Equal("0/10", GameRun.Text("/_GUIRoot/hud/style/stylePoints"));
                Assert.True(Tap("E:" + plant.id));
                Assert.Equal(EquipmentState.Idle, plant.state);
                // Confirming the plant adds 2 style points, shown within 2 s.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/style/stylePoints") == "2/10", 2f));
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void WornEquipmentBreaksIsRepairedAndUpgraded()
        {
            var run = Start();
            try
            {
                var quest = IdleVisitor(run);
                var machine = Machine(quest.currentObjective.exercise.equipment.id);
                machine.data.health = 1;    // worn out by earlier visitors
                Exercise(run, quest);
                // One exercise at health 1 is enough to break the machine.
                Assert.Equal(EquipmentState.Broken, machine.state);

                // The repair takes one of the machine's resource from the storage, and its time is
                // skipped for bucks.
                var resource = (Data.PlayerProfile.ResourceType)machine.estateType.resourceId;
                // Exactly one is added, so the repair's cost shows as a count of 0 afterwards.
                Core.playerProfile.AddResource(resource, 1, new MoneyInfo("DailyQuest", resource.ToString()));
                Assert.True(Tap("E:" + machine.id));
                Assert.Equal("Broken equipment", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm"));
                Assert.Equal(EquipmentState.Repairing, machine.state);
                Assert.Equal(0, Core.playerProfile.storage.GetResourcesCount(resource));
                int bucks = Core.playerProfile.fitBucks;
                // While repairing, a tap offers to finish the repair for bucks.
                Assert.True(Tap("E:" + machine.id));
                Assert.Equal("Finish repair", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm"));
                Assert.True(Core.playerProfile.fitBucks < bucks);
                Assert.True(run.RunUntil(() => machine.state == EquipmentState.Idle, 2f));
                // After repair the health is back above its worn value.
                Assert.True(machine.health > 1);

                // The first upgrade costs coins; the next one needs level 2 and is not made.
                int coins = Core.playerProfile.coins - ((EquipmentManager)Core.equipmentManager).GetUpgradeCost(machine.id).value;
                Assert.True(Tap("E:" + machine.id));
                Assert.True(GameRun.Click("/_GUIRoot/hud/exerciseSelectorPanel/UpgradeButton/Button"));
                Assert.Equal(1, machine.upgradeLevel);
                Assert.Equal(coins, Core.playerProfile.coins);
                // After the first upgrade the button shows the level the next upgrade needs.
                Assert.Equal("2", GameRun.Text("/_GUIRoot/hud/exerciseSelectorPanel/UpgradeButton/LevelRequired"));
                Assert.True(GameRun.Click("/_GUIRoot/hud/exerciseSelectorPanel/UpgradeButton/Button"));
                // The second click opens the buy window, and its buy button does not get past the
                // level lock, so level and coins stay the same.
                Assert.True(GameRun.Click("/_GUIRoot/buyWithResources/btnBuy"));
                Assert.Equal(1, machine.upgradeLevel);
                Assert.Equal(coins, Core.playerProfile.coins);
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void WallsAndFloorsAreBoughtPutOnTheRoomAndKept()
        {
            var run = Start();
            try
            {
                // The north wall and the floor of block 000 are watched by their sprite names.
                var wall = GameObject.Find("/Club/_Blocks/000/wall (North)").GetComponent<TiledSpriteRenderer>();
                var floor = GameObject.Find("/Club/_Blocks/000/floor(Clone)").GetComponent<TiledSpriteRenderer>();
                int coins = Core.playerProfile.coins;
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnShop"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/categoryInterior"));

                // Blue walls wait for level 2.
                Assert.Equal("Level 2", GameRun.Text("/_GUIRoot/shopUltimate/items/item4/locked/lockText"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item4"));
                Assert.Equal(coins, Core.playerProfile.coins);

                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item2"));
                // Buying a paint puts it on the room at once.
                Assert.Equal("wallBrick", wall.sprite.name);
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item3"));
                Assert.Equal("floorWood", floor.sprite.name);
                // The bricks and the wood floor together cost 100 coins.
                Assert.Equal(coins - 100, Core.playerProfile.coins);
                // The owned icon marks the bricks as already bought.
                Assert.NotNull(GameObject.Find("/_GUIRoot/shopUltimate/items/item2/ownedIcon"));

                // Plain walls again, then the bricks back at no cost.
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item0"));
                Assert.Equal("wallPlain", wall.sprite.name);
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/items/item2"));
                Assert.Equal("wallBrick", wall.sprite.name);
                // Coins stay at the earlier total, so choosing owned bricks again is free.
                Assert.Equal(coins - 100, Core.playerProfile.coins);
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void TheClubGrowsByABlockWithResourcesAndTheSportClubIsUnlocked()
        {
            var run = Start();
            try
            {
                // The missing Expand_01 is paid with bucks in the buy window.
                int coins = Core.playerProfile.coins;
                int bucks = Core.playerProfile.fitBucks;
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnStyle"));
                // Expand mode shows a marker on the next block, and tapping it opens the buy
                // window.
                Assert.True(GameRun.Click("/_GUIRoot/styleWindow/btnExpand"));
                Assert.True(GameRun.Click("/Club/_Blocks/001/expandMarker(Clone)"));
                Assert.Equal("Expand the club", GameRun.Text("/_GUIRoot/buyWithResources/header"));
                // The window shows the size after expanding: 32 cells, up from the 16 shown in the
                // style window.
                Assert.Equal("32", GameRun.Text("/_GUIRoot/buyWithResources/expandGym/newSize"));
                Assert.True(GameRun.Click("/_GUIRoot/buyWithResources/btnBuy"));
                // Buying raises the club's expand stage from 0 to 1.
                Assert.Equal(1, Core.roomManager.GetRoomExpandStage("Club"));
                Assert.Equal(32, ((Logic.Rooms.RoomManager)Core.roomManager).GetRoomSizeInCells("Club"));
                // The coin part of the price is 100, and the missing resource is paid with bucks
                // on top.
                Assert.Equal(coins - 100, Core.playerProfile.coins);
                Assert.True(Core.playerProfile.fitBucks < bucks);
                // The new block gets its own floor.
                Assert.NotNull(GameObject.Find("/Club/_Blocks/001/floor(Clone)"));

                // The camera showed the new block from outside; a tap on the roof takes it back in,
                // where the next block waits for level 2.
                Assert.True(run.RunUntil(() => GameRun.Click("/Club/_Blocks/000/roof(Clone)"), 2f));
                Assert.True(run.RunUntil(() => GameRun.Click("/_GUIRoot/hud/btnStyle"), 2f));
                Assert.True(GameRun.Click("/_GUIRoot/styleWindow/btnExpand"));
                // At stage 1 and level 1 the expand button only shows this level notice.
                Assert.Equal("The next expansion opens at level 2.", GameRun.Text("/_GUIRoot/confirmWnd/message"));
                Assert.True(GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm"));

                // The sport club opens at level 3, after its building time or for bucks.
                Assert.True(GameRun.Click("/SportClub"));
                Assert.Equal("The sport club opens at level 3.", GameRun.Text("/_GUIRoot/sportClubLockedView/description"));
                Assert.True(GameRun.Click("/_GUIRoot/sportClubLockedView/btnClose"));
                // The added 60 experience reaches level 3, and its level-up window is closed the
                // same way as before.
                Core.playerProfile.AddExperience(60, false);
                Assert.True(run.RunUntil(() => GameRun.Click("/_GUIRoot/levelUp/btnClose")));
                coins = Core.playerProfile.coins;
                Assert.True(GameRun.Click("/SportClub"));
                Assert.True(GameRun.Click("/_GUIRoot/gymUnlock/unlockButton"));
                // Starting the build costs 500 coins.
                Assert.Equal(coins - 500, Core.playerProfile.coins);
                Assert.Equal("The sport club is being built.", GameRun.Text("/_GUIRoot/gymUnlock/descriptionText"));
                bucks = Core.playerProfile.fitBucks;
                // While the club is building, the same button finishes it for bucks.
                Assert.True(GameRun.Click("/_GUIRoot/gymUnlock/unlockButton"));
                // Finishing the build raises the sport club's expand stage to 1.
                Assert.Equal(1, Core.roomManager.GetRoomExpandStage("SportClub"));
                Assert.True(Core.playerProfile.fitBucks < bucks);
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }

        [Fact]
        public void TheStyleWindowShowsTheStyleAndLeadsToDecorAndToTheExpand()
        {
            var run = Start();
            try
            {
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnStyle"));
                // A fresh club has style level 1, 0 of 10 style points, 16 cells with no style
                // from size, and no decor.
                Assert.Equal("1", GameRun.Text("/_GUIRoot/styleWindow/styleLevel"));
                Assert.Equal("0/10", GameRun.Text("/_GUIRoot/styleWindow/stylePoints"));
                Assert.Equal("16", GameRun.Text("/_GUIRoot/styleWindow/gymSize"));
                Assert.Equal("+0", GameRun.Text("/_GUIRoot/styleWindow/gymSizeStyle"));
                Assert.Equal("0", GameRun.Text("/_GUIRoot/styleWindow/decorCount"));

                Assert.True(GameRun.Click("/_GUIRoot/styleWindow/btnBuyDecor"));
                // The decor button closes the style window and opens the shop on the decor
                // category.
                Assert.Null(GameObject.Find("/_GUIRoot/styleWindow"));
                Assert.Equal("Decorations", GameRun.Text("/_GUIRoot/shopUltimate/categoryTitle"));
                Assert.Equal("Potted plant", GameRun.Text("/_GUIRoot/shopUltimate/items/item0/title"));
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/btnClose"));

                Assert.True(GameRun.Click("/_GUIRoot/hud/btnStyle"));
                Assert.True(GameRun.Click("/_GUIRoot/styleWindow/btnExpand"));
                // The expand button shows the marker of block 001.
                Assert.NotNull(GameObject.Find("/Club/_Blocks/001/expandMarker(Clone)"));
                Assert.True(GameRun.Click("/_GUIRoot/hud/btnBack"));
                // Back takes away the expand mode's marker and its own button.
                Assert.Null(GameObject.Find("/Club/_Blocks/001/expandMarker(Clone)"));
                Assert.Null(GameObject.Find("/_GUIRoot/hud/btnBack"));
                Assert.Empty(run.errors);
            }
            finally
            {
                Finish(run);
            }
        }
    }
}
