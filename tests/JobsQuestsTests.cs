/*
 * Each test starts the game once to get a new player's savegame.json and edits that JSON to set
 * the player up: level, finished tutorials, quests and the time of the last save. It then starts
 * new runs on the same data path and drives them by clicking objects found by their hierarchy
 * paths. Results are checked both in the texts the UI shows and in the state of the live GameCore.
 * Edits to the save are made only after a run has been disposed, so the next run reads the changed
 * file. Every run ends by asserting that it logged no errors.
 */
using System;
using System.IO;
using System.Linq;
using Data.PlayerProfile;
using Data.Quests;
using Logic.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the daily quests, the daily bonus, the visitor quests window, the rank achievements and the
    /// tutorials, played through the start's composition. Where a job needs a player further on (a level, a
    /// rank, a day gone by), the new player's save is changed as that player's would be, then played on.
    /// </summary>
    [Collection("Engine")]
    public class JobsQuestsTests
    {
        /// <summary>
        /// Looks the core up again on every call instead of caching it, so each new run's scene is
        /// searched for its own GameCore.
        /// </summary>
        static GameCore Core()
        {
            return GameObject.Find("/_MainGame").GetComponentInChildren<GameCore>();
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so a window that exists but is hidden
        /// counts as not shown here.
        /// </summary>
        static bool Shown(string path)
        {
            return GameObject.Find(path) != null;
        }

        /// <summary>A new player's save, then changed as the test's player needs it.</summary>
        static string NewSave(Action<JObject> change)
        {
            // Declared outside the using block so the path outlives the run that created it.
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.dataPath;
                // Waiting for the save file as well as the start means a first save has been
                // written before it is read and edited below; if it never appears, the assert
                // fails the test.
                Assert.True(run.RunUntil(() => run.Started && File.Exists(Path.Combine(dataPath, "savegame.json"))));
            }
            // The edit happens after the run is disposed, so the game does not hold or rewrite the
            // file while it is changed.
            Change(dataPath, change);
            return dataPath;
        }

        /// <summary>
        /// Reads, changes and rewrites the whole save. Each key path a change writes through must
        /// already exist in a new player's save; otherwise the chained indexers reach null and
        /// throw.
        /// </summary>
        static void Change(string dataPath, Action<JObject> change)
        {
            var file = Path.Combine(dataPath, "savegame.json");
            var save = JObject.Parse(File.ReadAllText(file));
            change(save);
            File.WriteAllText(file, save.ToString());
        }

        /// <summary>
        /// Sets level and experience together, so the experience a test adds later is counted from
        /// a known point, such as 57 at level 2.
        /// </summary>
        static void Level(JObject save, int level, int experience)
        {
            save["PlayerProfilePersistentData"]["data"]["level"] = level;
            save["PlayerProfilePersistentData"]["data"]["experience"] = experience;
        }

        /// <summary>
        /// Writes saveTime as the current UTC time minus the given hours, in the round-trip "o"
        /// format, so the next start sees that much time gone by: 24 hours gives a new bonus day
        /// and 5 hours ends the main quest's cooldown.
        /// </summary>
        static void SavedHoursAgo(JObject save, double hours)
        {
            save["saveTime"] = DateTime.UtcNow.AddHours(-hours).ToString("o");
        }

        /// <summary>
        /// Builds one quest entry as it is stored in the save. With the defaults, a quest pays 60
        /// coins and 14 experience and has no reward or repair resource. The entry is marked daily
        /// and new, with iterationsDone as its progress toward iterationsGoal.
        /// </summary>
        static JObject DailyQuest(DailyQuestType type, int goal, int done = 0, int coins = 60, int exp = 14,
            ResourceType rewardResource = ResourceType.None, ResourceType repairResource = ResourceType.None)
        {
            return new JObject
            {
                ["dailyQuestType"] = (int)type, ["iterationsGoal"] = goal, ["iterationsDone"] = done, ["relatedId"] = 0,
                ["rewardCoins"] = coins, ["rewardExperience"] = exp, ["rewardResource"] = (int)rewardResource,
                ["repairResource"] = (int)repairResource, ["type"] = (int)QuestType.Daily, ["isNew"] = true
            };
        }

        /// <summary>The visitor quests row of a waiting slot, or null.</summary>
        static string TimerRow()
        {
            // Transform enumerates its direct children, hence the Cast. The first row whose time
            // child is active is returned as a full path, so callers can append child names to it.
            var row = GameObject.Find("/_GUIRoot/visitorQuests/items").transform.Cast<Transform>()
                .FirstOrDefault(r => Shown("/_GUIRoot/visitorQuests/items/" + r.name + "/time"));
            return row == null ? null : "/_GUIRoot/visitorQuests/items/" + row.name;
        }

        /// <summary>
        /// The fullest row is chosen once, by the number left after dropping the first character of
        /// each row's count text. Every one of the count deletions then goes to that same row, even
        /// if another row becomes fuller on the way.
        /// </summary>
        static void DeleteFromFullestRow(int count)
        {
            GameRun.Click("/_GUIRoot/hud/btnStorage");
            GameRun.Click("/_GUIRoot/storage/delete");
            var rows = GameObject.Find("/_GUIRoot/storage/items").transform.Cast<Transform>().ToList();
            var fullest = rows.OrderByDescending(r => int.Parse(GameRun.Text("/_GUIRoot/storage/items/" + r.name + "/count").Substring(1))).First().name;
            for (int i = 0; i < count; i++)
            {
                GameRun.Click("/_GUIRoot/storage/items/" + fullest + "/delete");
            }
            GameRun.Click("/_GUIRoot/storage/btnClose");
        }

        /// <summary>
        /// Opens the daily bonus, takes the first box (the free one) and closes the window, leaving
        /// the HUD as it was before.
        /// </summary>
        static void TakeDailyBonus()
        {
            GameRun.Click("/_GUIRoot/hud/btnDailyBonus");
            GameRun.Click("/_GUIRoot/dailyBonus/items/item0");
            GameRun.Click("/_GUIRoot/dailyBonus/btnClose");
        }

        [Fact]
        public void DailyQuestsAdvanceClaimIntoStorageNotWhenFullSkipForBucksAndRenewAfterCooldown()
        {
            // In the edited save the main quest has 1 of 3 iterations done and the other three
            // quests are fresh. Storage starts with 15 Equip_01, so later counts are measured
            // against a known amount.
            var dataPath = NewSave(save =>
            {
                Level(save, 2, 57);
                // Marking the decor tutorial done keeps it from starting at level 2, where the
                // tutorial test shows it otherwise runs and points at the shop.
                save["Tutorials"]["completed"] = new JArray("TutorBuyDecorQuest");
                save["PlayerProfilePersistentData"]["storageData"]["resources"] = new JObject { ["Equip_01"] = 15 };
                // The main quest, the first entry, is shown apart from the list. The rows item0 to
                // item2 hold the other three in save order, so item1 is the video quest.
                save["DailyQuests"]["quests"] = new JArray(
                    DailyQuest(DailyQuestType.DailyQuest, 3, 1, 2, 3, ResourceType.Storage_01, ResourceType.Equip_01),
                    DailyQuest(DailyQuestType.ClaimDailyReward, 1), DailyQuest(DailyQuestType.VideoAd, 1),
                    DailyQuest(DailyQuestType.ExerciseTotal, 5));
            });
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                // A reference to the live storage, read again after every click, so its counts
                // reflect each claim or deletion.
                var storage = Core().playerProfile.storage;
                GameRun.Click("/_GUIRoot/hud/btnDailyQuests");
                Assert.Equal("Daily bonus", GameRun.Text("/_GUIRoot/dailyQuests/questNamesRoot/item0/questTitle"));
                Assert.Equal("Video", GameRun.Text("/_GUIRoot/dailyQuests/questNamesRoot/item1/questTitle"));
                Assert.Equal("Workouts", GameRun.Text("/_GUIRoot/dailyQuests/questNamesRoot/item2/questTitle"));
                // 1 of 3 iterations done rounds to 33%; each completed side quest adds one, giving
                // 67% and then 100%.
                Assert.Equal("33%", GameRun.Text("/_GUIRoot/dailyQuests/mainQuestItem/progressText"));

                // The daily bonus, from the quest's own button, and a watched video each complete their quest,
                // and every completed quest advances the main one.
                GameRun.Click("/_GUIRoot/dailyQuests/objectivesGrid/dailyBonus");
                GameRun.Click("/_GUIRoot/dailyBonus/items/item0");
                GameRun.Click("/_GUIRoot/dailyBonus/btnClose");
                GameRun.Click("/_GUIRoot/hud/btnDailyQuests");
                Assert.True(Shown("/_GUIRoot/dailyQuests/questNamesRoot/item0/questStatusesRoot/completedQuestStateIcon"));
                Assert.Equal("67%", GameRun.Text("/_GUIRoot/dailyQuests/mainQuestItem/progressText"));
                GameRun.Click("/_GUIRoot/dailyQuests/questNamesRoot/item1");
                GameRun.Click("/_GUIRoot/dailyQuests/objectivesGrid/ad");
                // The video completes some time after the click, so the percentage is polled, with
                // 2 as the limit, instead of read at once.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/dailyQuests/mainQuestItem/progressText") == "100%", 2));

                // The main quest's 2 + 3 resources would fit in 14 of 20, but its 3 experience first reach level 3,
                // whose reward (2 resources) goes into the storage: refused with the warning.
                Assert.True(storage.countTotal > 15);
                // Deleting countTotal minus 14 leaves exactly 14; with 17 in storage, 3 are
                // deleted.
                DeleteFromFullestRow(storage.countTotal - 14);
                GameRun.Click("/_GUIRoot/hud/btnDailyQuests");
                GameRun.Click("/_GUIRoot/dailyQuests/presentView/present");
                Assert.Equal("Storage is full", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                // The refused claim changes nothing: storage is still at the 14 it was cut down
                // to.
                Assert.Equal(14, storage.countTotal);
                GameRun.Click("/_GUIRoot/confirmWnd/btnClose");

                // One more deleted makes room; now the present gives all its resources and the level its own.
                DeleteFromFullestRow(1);
                // Counts taken just before the claim, so the assertions below measure only what
                // this claim added.
                int storage01 = storage.GetResourcesCount(ResourceType.Storage_01);
                int equip01 = storage.GetResourcesCount(ResourceType.Equip_01);
                GameRun.Click("/_GUIRoot/hud/btnDailyQuests");
                GameRun.Click("/_GUIRoot/dailyQuests/presentView/present");
                Assert.Equal(storage01 + 2 + 1, storage.GetResourcesCount(ResourceType.Storage_01));
                Assert.Equal(equip01 + 3, storage.GetResourcesCount(ResourceType.Equip_01));
                // Polls until the HUD's btnStorageFake object is no longer active before going on.
                Assert.True(run.RunUntil(() => !Shown("/_GUIRoot/hud/btnStorageFake"), 3));

                // The video quest is claimed for its coins, waits out its cooldown, and is skipped for bucks:
                // a new quest takes its row.
                var coins = int.Parse(GameRun.Text("/_GUIRoot/hud/coins"));
                GameRun.Click("/_GUIRoot/hud/btnDailyQuests");
                Assert.True(Shown("/_GUIRoot/dailyQuests/mainQuestItem/questStatusesRoot/waitingQuestStateIcon"));
                // Cooling down, the present has nothing to give and warns of nothing.
                GameRun.Click("/_GUIRoot/dailyQuests/presentView/present");
                Assert.False(Shown("/_GUIRoot/confirmWnd"));
                GameRun.Click("/_GUIRoot/dailyQuests/questNamesRoot/item1");
                GameRun.Click("/_GUIRoot/dailyQuests/BtnClaim");
                Assert.Equal(coins + 60, int.Parse(GameRun.Text("/_GUIRoot/hud/coins")));
                Assert.True(Shown("/_GUIRoot/dailyQuests/questNamesRoot/item1/questStatusesRoot/waitingQuestStateIcon"));
                Assert.Equal("A new quest comes soon.", GameRun.Text("/_GUIRoot/dailyQuests/questDescription"));
                run.Wait(0.1f);
                var bucks = int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks"));
                // The skip cost is read from the window rather than fixed, so the check holds for
                // whatever price is shown.
                var skipCost = int.Parse(GameRun.Text("/_GUIRoot/dailyQuests/buySkipButton/buySkipButtonCostText"));
                GameRun.Click("/_GUIRoot/dailyQuests/buySkipButton");
                Assert.Equal(bucks - skipCost, int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")));
                Assert.True(run.RunUntil(() => !Shown("/_GUIRoot/dailyQuests/questNamesRoot/item1/questStatusesRoot/waitingQuestStateIcon"), 2));
                Assert.True(Shown("/_GUIRoot/dailyQuests/questNamesRoot/item1/questStatusesRoot/normalQuestStateIcon"));
                // Index 2 is where the video quest stood in the edited save. After the skip, the
                // entry there is an unclaimed quest.
                Assert.False(Core().quests.dailyQuests.quests[2].claimed);
                Assert.Empty(run.errors);
            }

            // Five hours later the main quest's cooldown is over: a new main quest, not yet begun.
            Change(dataPath, save => SavedHoursAgo(save, 5));
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/_GUIRoot/hud/btnDailyQuests");
                Assert.Equal("0%", GameRun.Text("/_GUIRoot/dailyQuests/mainQuestItem/progressText"));
                Assert.True(Shown("/_GUIRoot/dailyQuests/mainQuestItem/questStatusesRoot/newQuestStateIcon"));
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void DailyBonusFirstBoxFreeWithTheMandatoryRewardOthersForBucksAndTheNextDayMovesOn()
        {
            // Exactly 5 bucks makes the prices below decide what can be bought: 4 for the second
            // box, then 8 for the third.
            var dataPath = NewSave(save => save["PlayerProfilePersistentData"]["data"]["fitBucks"] = 5);
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                var storage = Core().playerProfile.storage;
                GameRun.Click("/_GUIRoot/hud/btnDailyBonus");
                Assert.Equal("Day 1", GameRun.Text("/_GUIRoot/dailyBonus/currentDay"));
                // Nine boxes in all; the last one is still closed.
                Assert.Equal(9, GameObject.Find("/_GUIRoot/dailyBonus/items").transform.childCount);
                Assert.True(Shown("/_GUIRoot/dailyBonus/items/item8/closedBox"));
                Assert.Equal("1", GameRun.Text("/_GUIRoot/dailyBonus/mandatoryReward/item0/count"));

                GameRun.Click("/_GUIRoot/dailyBonus/items/item0");
                Assert.True(Shown("/_GUIRoot/dailyBonus/items/item0/icon"));
                // The free first box puts at least one resource into storage.
                Assert.True(storage.countTotal >= 1);
                Assert.Equal("4", GameRun.Text("/_GUIRoot/dailyBonus/items/item1/unlockPrice/item0/count"));
                var bucks = int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks"));
                GameRun.Click("/_GUIRoot/dailyBonus/items/item1");
                Assert.False(Shown("/_GUIRoot/dailyBonus/items/item1/closedBox"));
                // Paying 4 and getting at most 3 back from the box leaves no more than the
                // starting amount minus 1.
                Assert.True(int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")) <= bucks - 4 + 3);

                // The third box costs 8, more than is left: refused.
                bucks = int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks"));
                Assert.Equal("8", GameRun.Text("/_GUIRoot/dailyBonus/items/item2/unlockPrice/item0/count"));
                GameRun.Click("/_GUIRoot/dailyBonus/items/item2");
                Assert.Equal("Not enough money", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                Assert.Equal(bucks, int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")));
                // The refused box stays closed in the core's data, not only on screen.
                Assert.True(Core().quests.dailyBonus.items[2].closed);
                GameRun.Click("/_GUIRoot/confirmWnd/btnClose");
                GameRun.Click("/_GUIRoot/hud/btnDailyBonus");
                GameRun.Click("/_GUIRoot/dailyBonus/btnClose");
                // Once the bonus window has been opened and closed again after the day's box was
                // taken, the HUD no longer shows its button.
                Assert.False(Shown("/_GUIRoot/hud/btnDailyBonus"));
                Assert.Empty(run.errors);
            }

            // Saved yesterday: a new day, the next day of the cycle.
            Change(dataPath, save => SavedHoursAgo(save, 24));
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/_GUIRoot/hud/btnDailyBonus");
                Assert.Equal("Day 2", GameRun.Text("/_GUIRoot/dailyBonus/currentDay"));
                // On the new day the first box is closed again, ready to be taken.
                Assert.True(Shown("/_GUIRoot/dailyBonus/items/item0/closedBox"));
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void VisitorQuestsListObjectivesRewardsTimersSkipAnEmptySlotAndOpenTheStyleWindow()
        {
            // 3 bucks is one less than the 4 that skipping a visitor slot costs below.
            var dataPath = NewSave(save => save["PlayerProfilePersistentData"]["data"]["fitBucks"] = 3);
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                Transform visitor = null;
                // Polls until a club child named as a visitor, "C:" then an id up to the first
                // space, has a visitor quest and a selectable person. "C:12 x" gives the id 12.
                // The match is stored in visitor by the assignment inside the lambda.
                Assert.True(run.RunUntil(() => (visitor = GameObject.Find("/Club").transform.Cast<Transform>()
                    .FirstOrDefault(c => c.name.StartsWith("C:") && Core().quests.GetVisitorQuest(int.Parse(c.name.Substring(2).Split(' ')[0])) != null
                        && Core().personManager.GetPerson(int.Parse(c.name.Substring(2).Split(' ')[0])).data.isSelectable)) != null));
                GameRun.Click("/_GUIRoot/hud/btnVisitorQuests");
                // The first row shows the objective as 0 of 1 and rewards of more than zero.
                Assert.Equal("0/1", GameRun.Text("/_GUIRoot/visitorQuests/items/item0/objectives"));
                Assert.True(int.Parse(GameRun.Text("/_GUIRoot/visitorQuests/items/item0/rewardCoins")) > 0);
                Assert.True(int.Parse(GameRun.Text("/_GUIRoot/visitorQuests/items/item0/rewardExp")) > 0);
                GameRun.Click("/_GUIRoot/visitorQuests/btnClose");

                // A kicked visitor leaves the slot waiting, with its timer and skip price.
                GameRun.Click("/Club/" + visitor.name);
                // Kicking asks for confirmation, so the visitor leaves only after btnConfirm.
                GameRun.Click("/_GUIRoot/hud/visitorPanel/btnKick");
                GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm");
                GameRun.Click("/_GUIRoot/hud/btnVisitorQuests");
                var row = TimerRow();
                // The pattern takes 2m 00s or any time from 1m 00s to 1m 59s, so the check holds
                // whether or not a second has passed since the kick.
                Assert.Matches("^(2m 00s|1m [0-5][0-9]s)$", GameRun.Text(row + "/time"));
                Assert.Equal("4", GameRun.Text(row + "/skipPrice"));

                // With 3 bucks the skip is refused; a claimed rank task pays 10 and then it is paid.
                GameRun.Click(row + "/btnSkip");
                // The refused skip leaves the 3 bucks untouched and opens the warning.
                Assert.Equal("3", GameRun.Text("/_GUIRoot/hud/fitBucks"));
                Assert.Equal("Not enough money", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                GameRun.Click("/_GUIRoot/confirmWnd/btnClose");
                TakeDailyBonus();
                GameRun.Click("/HQ");
                GameRun.Click("/_GUIRoot/hq/btnAchievements");
                // The third rank task is claimed from the HQ, paying 10 bucks.
                GameRun.Click("/_GUIRoot/rankAchievements/items/item2/btnClaim");
                var bucks = int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks"));
                // 3 + 10 = 13 at least; the daily bonus taken just before may add more.
                Assert.True(bucks >= 13);
                GameRun.Click("/_GUIRoot/hud/btnVisitorQuests");
                GameRun.Click(TimerRow() + "/btnSkip");
                Assert.Equal(bucks - 4, int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")));
                // Once the only waiting slot is skipped, no row shows a timer; this is polled with
                // 2 as the limit.
                Assert.True(run.RunUntil(() => TimerRow() == null, 2));

                // The last row tells the style level of the next visitor and opens the style window.
                var rows = GameObject.Find("/_GUIRoot/visitorQuests/items").transform.Cast<Transform>().Where(r => r.gameObject.activeSelf).ToList();
                var last = "/_GUIRoot/visitorQuests/items/" + rows.Last().name;
                Assert.Equal("Next visitor at style level 2", GameRun.Text(last + "/nextVisitor"));
                GameRun.Click(last);
                Assert.True(Shown("/_GUIRoot/styleWindow"));
                // The style window opens at level 1, one below the level the next visitor needs.
                Assert.Equal("1", GameRun.Text("/_GUIRoot/styleWindow/styleLevel"));
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void RankTasksProgressFromPlayAreClaimedAndTheLastRaisesTheRankFromTheHQ()
        {
            // In the edited save the first two rank tasks are already claimed, the first with 2
            // steps done. Only the third is left to claim.
            var dataPath = NewSave(save =>
            {
                Level(save, 2, 20);
                save["Tutorials"]["completed"] = new JArray("TutorBuyDecorQuest");
                var tasks = (JArray)save["RankAchievementsData"]["tasksData"];
                tasks[0]["stepsCompleted"] = 2;
                tasks[0]["claimed"] = true;
                tasks[1]["claimed"] = true;
            });
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                TakeDailyBonus();
                // The HUD counter shows the one task still to claim; it is polled because it may
                // update after the start.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/hud/btnAchievements/counter") == "1", 2));

                GameRun.Click("/HQ");
                GameRun.Click("/_GUIRoot/hq/btnAchievements");
                Assert.Equal("Rookie", GameRun.Text("/_GUIRoot/rankAchievements/rankName"));
                // 67% agrees with two tasks claimed out of three rows.
                Assert.Equal("67%", GameRun.Text("/_GUIRoot/rankAchievements/completed"));
                Assert.Equal("1/1", GameRun.Text("/_GUIRoot/rankAchievements/items/item2/steps"));
                var bucks = int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks"));
                // Neither a claimed task nor the rank before its last task pays.
                var rank = Core().GetComponent<Logic.Facades.LogicRankAchievements>();
                rank.OnClaim(0);
                rank.OnClaimLevelUp();
                Assert.Equal(bucks, int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")));
                GameRun.Click("/_GUIRoot/rankAchievements/items/item2/btnClaim");
                Assert.Equal(bucks + 10, int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")));

                // Every task of the rank claimed: the rank level-up window, and its reward.
                Assert.Equal("2", GameRun.Text("/_GUIRoot/rankLvlUp/rank"));
                Assert.Equal("20", GameRun.Text("/_GUIRoot/rankLvlUp/reward"));
                Assert.Empty(run.errors);
            }
            // Quit with the level-up window open: the next start offers it again.
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started && Shown("/_GUIRoot/rankLvlUp")));
                var bucks = int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks"));
                GameRun.Click("/_GUIRoot/rankLvlUp/btnClaim");
                // Claiming it now pays the 20 shown before.
                Assert.Equal(bucks + 20, int.Parse(GameRun.Text("/_GUIRoot/hud/fitBucks")));

                // The next rank's tasks, and one of them done by buying a machine.
                GameRun.Click("/_GUIRoot/hud/btnShop");
                GameRun.Click("/_GUIRoot/shopUltimate/categoryEquip");
                GameRun.Click("/_GUIRoot/shopUltimate/items/item0");
                GameRun.Click("/_GUIRoot/hud/btnAchievements");
                Assert.Equal("Trainer", GameRun.Text("/_GUIRoot/rankAchievements/rankName"));
                Assert.Equal("1/1", GameRun.Text("/_GUIRoot/rankAchievements/items/item0/steps"));
                Assert.True(Shown("/_GUIRoot/rankAchievements/items/item0/btnClaim"));
                Assert.Equal("0/200", GameRun.Text("/_GUIRoot/rankAchievements/items/item1/steps"));
                // The rank in the logic moved to 2 along with the name shown.
                Assert.Equal(2, Core().GetComponent<Logic.Facades.LogicRankAchievements>().currentRank);
                Assert.Empty(run.errors);
            }
        }

        [Fact]
        public void TutorialsRunAtTheirLevelOrOnTheFirstSportClubVisitAndDoNotComeBack()
        {
            // Level 2: the decor tutorial points at the shop, opens its decor tab and ends with a decor bought.
            var dataPath = NewSave(save => Level(save, 2, 20));
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                // The tutorial marks the shop button by adding a cloned arrow under it; its
                // appearance is polled with 5 as the limit.
                Assert.True(run.RunUntil(() => Shown("/_GUIRoot/hud/btnShop/TutorialIconArrow(Clone)"), 5));
                Assert.StartsWith("Decorations make your club stylish", GameRun.Text("/_GUIRoot/tutorialMsg/messagePanelLeft/descriptionTextLeft"));
                GameRun.Click("/_GUIRoot/hud/btnShop");
                Assert.Equal("Decorations", GameRun.Text("/_GUIRoot/shopUltimate/categoryTitle"));
                // Opening the shop removes the arrow, so the tutorial has moved past this step.
                Assert.True(run.RunUntil(() => !Shown("/_GUIRoot/hud/btnShop/TutorialIconArrow(Clone)"), 1));
                GameRun.Click("/_GUIRoot/shopUltimate/items/item0");
                // Buying the first decoration ends the tutorial and hides its message panel.
                Assert.False(Core().quests.tutorial.isRunning);
                Assert.False(Shown("/_GUIRoot/tutorialMsg/messagePanelLeft"));
                Assert.Empty(run.errors);
            }

            // Level 4 with the club at its first size: the equipment tutorial, message, shop, the machine to buy.
            Change(dataPath, save => Level(save, 4, 120));
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                Assert.True(run.RunUntil(() => Shown("/_GUIRoot/tutorialMsg/modalMsgView"), 5));
                Assert.Equal("New equipment", GameRun.Text("/_GUIRoot/tutorialMsg/modalMsgView/txtTitle"));
                GameRun.Click("/_GUIRoot/tutorialMsg/modalMsgView/btnClose");
                Assert.True(run.RunUntil(() => Shown("/_GUIRoot/hud/btnShop/TutorialIconArrow(Clone)"), 2));
                GameRun.Click("/_GUIRoot/hud/btnShop");
                Assert.Equal("Equipment", GameRun.Text("/_GUIRoot/shopUltimate/categoryTitle"));
                // This tutorial marks the third shop item, the machine to buy, and ends once it is
                // bought.
                Assert.True(Shown("/_GUIRoot/shopUltimate/items/item2/TutorialIconArrow(Clone)"));
                GameRun.Click("/_GUIRoot/shopUltimate/items/item2");
                Assert.False(Core().quests.tutorial.isRunning);
                Assert.Empty(run.errors);
            }

            // With the sport club open, its tutorial waits for the first visit there.
            Change(dataPath, save =>
            {
                // Opens the sport club in the save: expand level 1, width 4 and its first block
                // unlocked.
                var sportClub = save["RoomsPersistentData"]["roomsData"]["SportClub"];
                sportClub["expandLevel"] = 1;
                sportClub["currentSize"]["x"] = 4;
                sportClub["blocks"][0]["unlocked"] = true;
            });
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                // Two seconds in the club with no tutorial running shows the sport club tutorial
                // does not start until the sport club is visited.
                run.Wait(2f);
                Assert.False(Core().quests.tutorial.isRunning);
                GameRun.Click("/SportClub");
                Assert.True(run.RunUntil(() => Shown("/_GUIRoot/tutorialMsg/modalMsgView"), 5));
                Assert.Equal("Sport events", GameRun.Text("/_GUIRoot/tutorialMsg/modalMsgView/txtTitle"));
                GameRun.Click("/_GUIRoot/tutorialMsg/modalMsgView/btnClose");
                Assert.True(run.RunUntil(() => Shown("/SportLaneQuestBoard/TutorialArrow(Clone)"), 3));
                // Clicking the lane quest icon opens its window and ends the tutorial.
                GameRun.Click("/_GUIRoot/overheadUI/LaneQuestIcon");
                Assert.True(Shown("/_GUIRoot/sportLaneQuest"));
                Assert.False(Core().quests.tutorial.isRunning);
                Assert.Empty(run.errors);
            }

            // Done tutorials stay done after a restart, in the club and in the sport club.
            using (var run = new GameRun(dataPath))
            {
                // Another start on the unchanged save: after visiting the sport club and waiting 3
                // seconds, no tutorial is running and no message is shown.
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/SportClub");
                run.Wait(3f);
                Assert.False(Core().quests.tutorial.isRunning);
                Assert.False(Shown("/_GUIRoot/tutorialMsg/modalMsgView"));
                Assert.Empty(run.errors);
            }
        }
    }
}
