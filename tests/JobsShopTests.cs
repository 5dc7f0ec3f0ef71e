/*
 * Drives the running game in xUnit tests through its scene objects. Each test opens a GameRun and
 * waits for the start, then taps GUI paths and reads their texts and the player profile, and ends
 * by checking that the run logged no errors. The helpers find the game core and GUI objects by
 * scene path on every call, so they always read the run in progress. Experience, resources and
 * purchases are pushed straight into the profile or the purchasing module, and the tests check
 * what the windows and HUD show in answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Core.Advertisement;
using Data.PlayerProfile;
using Logic.Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using View.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Jobs of the profile, the storage, the shop, the bank, rewarded video and tooltips, played
    /// through the start's composition.
    /// </summary>
    [Collection("Engine")]
    public class JobsShopTests
    {
        /// <summary>
        /// Looked up again on each call rather than kept, so it always belongs to the live run.
        /// </summary>
        static GameCore Core()
        {
            return GameObject.Find("/_MainGame").GetComponentInChildren<GameCore>();
        }

        /// <summary>
        /// GameObject.Find returns only active objects, so a hidden window counts as not shown, the
        /// same as an absent one.
        /// </summary>
        static bool Shown(string path)
        {
            return GameObject.Find(path) != null;
        }

        /// <summary>
        /// Experience as a claimed quest pays it, to the level it reaches.
        /// </summary>
        static void ReachLevel(GameRun run, int level)
        {
            var profile = Core().playerProfile;
            // Row level - 1 of the level table is read, so level 2 reads the row at index 1; a
            // missing "exp" gives 0.
            var exp = Data.DataTables.instance.playerLevels.rows[level - 1].GetInt("exp", 0);
            // Only the gap from the current experience is added, so the profile lands exactly on
            // the row's figure and the check below confirms that figure means the asked level.
            profile.AddExperience(exp - profile.experience);
            Assert.Equal(level, profile.level);
        }

        static System.Collections.Generic.List<string> LevelUpRows()
        {
            // Rows come in hierarchy order from the level-up window's active items, each read as
            // the text of its "text" Text, so rows[0] is the first row shown.
            return GameObject.Find("/_GUIRoot/levelUp/items").GetComponentsInChildren<LevelUpViewItem>().Select(i => i.genericView.GetComponent<Text>("text").text).ToList();
        }

        static void Press(string path)
        {
            // Presses without releasing, which brings up a tooltip; EngineHost.Release or a tap
            // ends it.
            EngineHost.Press(GameObject.Find(path));
        }

        /// <summary>
        /// Level 2 and then level 3 are reached straight from experience. After each, the level-up
        /// window's rows are checked and the window closed, and the rate-us window must appear only
        /// after the level-3 window closes.
        /// </summary>
        [Fact]
        public void LevelUpListsRewardsAndUnlocksPaysAndMarksShopItemsNewThenRateUs()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                ReachLevel(run, 2);
                Assert.Equal("2", GameRun.Text("/_GUIRoot/levelUp/level"));
                var rows = LevelUpRows();
                Assert.Equal("100", rows[0]);
                Assert.Contains("Equipment/Dumbbells", rows);
                Assert.Contains("Club expansion", rows);
                // A fresh start shows 99999999 coins in the bank test, so the 100 of the first row
                // gives 99999999 + 100 = 100000099.
                Assert.Equal("100000099", GameRun.Text("/_GUIRoot/hud/coins"));
                Assert.Equal(1, Core().playerProfile.storage.GetResourcesCount(ResourceType.Expand_01));

                // Below the rate-us level closing the window shows nothing more.
                GameRun.Click("/_GUIRoot/levelUp/btnClose");
                Assert.False(Shown("/_GUIRoot/levelUp"));
                Assert.False(Shown("/_GUIRoot/rateUs"));
                // After level 2 the shop counter reads 5, and in the shop the new dumbbell rack at
                // item2 carries the new icon while item0 does not.
                Assert.Equal("5", GameRun.Text("/_GUIRoot/hud/btnShop/counter"));
                GameRun.Click("/_GUIRoot/hud/btnShop");
                Assert.Equal("Dumbbell rack", GameRun.Text("/_GUIRoot/shopUltimate/items/item2/title"));
                Assert.True(Shown("/_GUIRoot/shopUltimate/items/item2/newIcon"));
                Assert.False(Shown("/_GUIRoot/shopUltimate/items/item0/newIcon"));
                GameRun.Click("/_GUIRoot/shopUltimate/btnClose");

                // Each row shows its own unlock, none an earlier level's: the water cooler is decor.
                ReachLevel(run, 3);
                Assert.Contains("Decor/Cooler", LevelUpRows());
                GameRun.Click("/_GUIRoot/levelUp/btnClose");
                // Closing the level-3 window brings rate-us where closing the level-2 one did not.
                Assert.True(Shown("/_GUIRoot/rateUs"));
                Assert.Empty(run.errors);
            }
        }

        /// <summary>
        /// The storage is filled to 20, listed with a tooltip and trimmed by deleting. It then
        /// overflows from the daily bonus and is upgraded with resources, and from level 5 its
        /// overhead icon opens it.
        /// </summary>
        [Fact]
        public void StorageFillsToCapacityListsWithHintsDeletesWarnsWhenFullAndUpgradesWithResources()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                var profile = Core().playerProfile;
                // 2 + 1 + 17 = 20 fills the capacity exactly, so the single Expand_02 after it is
                // refused and AddResource returns false.
                Assert.True(profile.AddResource(ResourceType.Storage_01, 2, null));
                Assert.True(profile.AddResource(ResourceType.Storage_02, 1, null));
                Assert.True(profile.AddResource(ResourceType.Expand_01, 17, null));
                Assert.False(profile.AddResource(ResourceType.Expand_02, 1, null));

                // A tap on the storage building opens it; its overhead icon waits for level 5.
                Assert.False(Shown("/_GUIRoot/overheadUI/SingleActionIcon"));
                GameRun.Click("/StorageRoom");
                Assert.Equal("20/20", GameRun.Text("/_GUIRoot/storage/capacity"));
                Assert.Equal("x17", GameRun.Text("/_GUIRoot/storage/items/item0/count"));
                Press("/_GUIRoot/storage/items/item0");
                Assert.Equal("Bricks", GameRun.Text("/_GUIRoot/tooltip/titleText"));
                EngineHost.Release(GameObject.Find("/_GUIRoot/storage/items/item0"));
                Assert.False(Shown("/_GUIRoot/tooltip"));

                // The storage's delete button comes first, then the row's own delete takes one
                // from item0: x17 becomes x16 and 20/20 becomes 19/20.
                GameRun.Click("/_GUIRoot/storage/delete");
                GameRun.Click("/_GUIRoot/storage/items/item0/delete");
                Assert.Equal("x16", GameRun.Text("/_GUIRoot/storage/items/item0/count"));
                Assert.Equal("19/20", GameRun.Text("/_GUIRoot/storage/capacity"));
                // A kind new to the storage comes in while the window is open: its row follows the others.
                Assert.True(profile.AddResource(ResourceType.Expand_02, 1, null));
                // One more deleted gives x15 on item0, and the Expand_02 just added is listed as
                // item3, after the three kinds already held.
                GameRun.Click("/_GUIRoot/storage/items/item0/delete");
                Assert.Equal("x15", GameRun.Text("/_GUIRoot/storage/items/item0/count"));
                Assert.Equal("x1", GameRun.Text("/_GUIRoot/storage/items/item3/count"));
                GameRun.Click("/_GUIRoot/storage/btnClose");

                // The daily bonus brings a resource too many: the storage warns and offers its upgrade.
                profile.AddResource(ResourceType.Expand_01, 1, null);
                GameRun.Click("/_GUIRoot/hud/btnDailyBonus");
                GameRun.Click("/_GUIRoot/dailyBonus/items/item0");
                Assert.Equal("Storage is full", GameRun.Text("/_GUIRoot/confirmWnd/header"));
                GameRun.Click("/_GUIRoot/confirmWnd/btnConfirm");
                // The cost row reads 2/2: the two Storage_01 held meet what the upgrade asks.
                // After the buy none is left and capacity goes from 20 to 40.
                Assert.Equal("2/2", GameRun.Text("/_GUIRoot/buyWithResources/costView/item0/count"));
                GameRun.Click("/_GUIRoot/buyWithResources/btnBuy");
                Assert.Equal("The storage now holds 40 instead of 20.", GameRun.Text("/_GUIRoot/confirmWnd/message"));
                Assert.Equal(40, profile.storage.capacity);
                Assert.Equal(0, profile.storage.GetResourcesCount(ResourceType.Storage_01));
                Assert.Equal("99999999", GameRun.Text("/_GUIRoot/hud/fitBucks"));

                // A tap on the building under the notice opens the storage with the HUD's buttons back.
                GameRun.Click("/StorageRoom");
                Assert.True(Shown("/_GUIRoot/storage"));
                Assert.True(Shown("/_GUIRoot/hud/btnShop"));
                GameRun.Click("/_GUIRoot/storage/btnClose");
                ReachLevel(run, 5);
                GameRun.Click("/_GUIRoot/levelUp/btnClose");
                GameRun.Click("/_GUIRoot/rateUs/btnClose");
                // RunUntil repeats the tap until GameRun.Click returns true, as it does once the
                // icon is there; 2 is the limit given to it.
                Assert.True(run.RunUntil(() => GameRun.Click("/_GUIRoot/overheadUI/SingleActionIcon"), 2));
                Assert.True(Shown("/_GUIRoot/storage"));
                // A reward goes in past the capacity.
                Assert.True(profile.AddResource(ResourceType.Expand_02, 40, null, true));
                Assert.Empty(run.errors);
            }
        }

        /// <summary>
        /// After level 3 the sport club is unlocked through its own window. The shop's equipment,
        /// sport equipment and sport resource tabs are checked for locks, a sport resource is
        /// bought and goes on cooldown, and the bank tabs show the promo and the coin packs.
        /// </summary>
        [Fact]
        public void UltimateShopTabsLocksSportResourcesRestockPromoAndBankButtons()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                ReachLevel(run, 3);
                GameRun.Click("/_GUIRoot/levelUp/btnClose");
                GameRun.Click("/_GUIRoot/rateUs/btnClose");

                // The sport club is unlocked as the player does it: tap it, pay, let the time run out, tap it.
                GameRun.Click("/SportClub");
                GameRun.Click("/_GUIRoot/gymUnlock/unlockButton");
                // The wait outlasts the club's building time, so the second tap finishes the
                // unlock and the room reaches expand stage 1.
                run.Wait(10.5f);
                GameRun.Click("/SportClub");
                Assert.True(run.RunUntil(() => Core().roomManager.GetRoomExpandStage("SportClub") == 1, 3));
                run.Wait(1f);

                GameRun.Click("/_GUIRoot/hud/btnShop");
                GameRun.Click("/_GUIRoot/shopUltimate/categoryEquip");
                // Item3 carries no lock; after the tap on item2 the loop below waits for item2 to
                // show a size lock.
                Assert.False(Shown("/_GUIRoot/shopUltimate/items/item3/locked"));
                GameRun.Click("/_GUIRoot/shopUltimate/items/item2");
                // The camera shows the new piece and may pass between rooms, which closes the shop: open it again.
                // Passing the sport club starts its sport events tutorial: close its message.
                run.Wait(2f);
                Assert.True(run.RunUntil(() =>
                {
                    GameRun.Click("/_GUIRoot/tutorialMsg/modalMsgView/btnClose");
                    if (!Shown("/_GUIRoot/shopUltimate"))
                    {
                        GameRun.Click("/_GUIRoot/hud/btnShop");
                        GameRun.Click("/_GUIRoot/shopUltimate/categoryEquip");
                    }
                    // Each pass closes the tutorial message and reopens the shop on the equipment
                    // tab if it was closed. It succeeds only when item2's lock text reads as
                    // expected, since Text gives null while the path is absent.
                    return GameRun.Text("/_GUIRoot/shopUltimate/items/item2/locked/lockText") == "Needs a club of 32 cells";
                }, 5));

                GameRun.Click("/_GUIRoot/shopUltimate/categorySportEquip");
                Assert.Equal("Sport equipment", GameRun.Text("/_GUIRoot/shopUltimate/categoryTitle"));
                Assert.StartsWith("Needs: ", GameRun.Text("/_GUIRoot/shopUltimate/items/item1/locked/lockText"));
                GameRun.Click("/_GUIRoot/shopUltimate/categorySportResources");
                Assert.StartsWith("Needs: ", GameRun.Text("/_GUIRoot/shopUltimate/items/item2/locked/lockText"));
                // Read just before the buy so its price of 50 can be checked as a difference.
                var coins = Core().playerProfile.coins;
                GameRun.Click("/_GUIRoot/shopUltimate/items/item0");
                Assert.Equal("1", GameRun.Text("/_GUIRoot/shopUltimate/items/item0/info"));
                Assert.Equal(coins - 50, Core().playerProfile.coins);
                Assert.Equal("20s", GameRun.Text("/_GUIRoot/shopUltimate/items/item0/locked/lockText"));
                // A second tap during the 20s cooldown buys nothing: Sport_01 stays at 1 while the
                // countdown reaches 18s.
                GameRun.Click("/_GUIRoot/shopUltimate/items/item0");
                Assert.Equal(1, Core().playerProfile.storage.GetResourcesCount(ResourceType.Sport_01));
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/shopUltimate/items/item0/locked/lockText") == "18s", 4));

                // The promo of level 2 waits in the bank; its time runs from when it is seen.
                GameRun.Click("/_GUIRoot/shopUltimate/btnAddFitBucks");
                Assert.Equal("Fitbucks", GameRun.Text("/_GUIRoot/shopUltimate/tabTitle"));
                Assert.False(Shown("/_GUIRoot/shopUltimate/categoryTitle"));
                Assert.Equal("Special offer!", GameRun.Text("/_GUIRoot/shopUltimate/promo/header"));
                Assert.Equal("$0.99", GameRun.Text("/_GUIRoot/shopUltimate/promo/price"));
                Assert.Equal("$1.99", GameRun.Text("/_GUIRoot/shopUltimate/promo/oldPrice"));
                // The promo's minute runs from the moment it is seen: 1m 00s on opening, 58s once
                // two seconds have passed.
                Assert.Equal("1m 00s", GameRun.Text("/_GUIRoot/shopUltimate/promo/timeLeft"));
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/shopUltimate/promo/timeLeft") == "58s", 4));
                GameRun.Click("/_GUIRoot/shopUltimate/btnAddCoins");
                Assert.Equal("Coins", GameRun.Text("/_GUIRoot/shopUltimate/tabTitle"));
                Assert.Equal("1000 coins", GameRun.Text("/_GUIRoot/shopUltimate/items/item0/title"));
                Assert.Empty(run.errors);
            }
        }

        /// <summary>
        /// A tap on a pack that is not paid leaves coins and purchase history unchanged. A paid one
        /// adds 1000 coins and records the product id.
        /// </summary>
        [Fact]
        public void BankPricesFromTheCatalogueUnpaidGivesNothingPaidGivesCoinsAndIsKept()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/_GUIRoot/hud/btnAddCoins");
                Assert.Equal("Coins", GameRun.Text("/_GUIRoot/shopUltimate/tabTitle"));
                Assert.Equal("$0.99", GameRun.Text("/_GUIRoot/shopUltimate/items/item0/priceText"));
                Assert.Equal("$49.99", GameRun.Text("/_GUIRoot/shopUltimate/items/item5/priceText"));

                GameRun.Click("/_GUIRoot/shopUltimate/items/item0");
                // A short wait lets the unpaid purchase settle before checking that nothing was
                // paid out or recorded.
                run.Wait(0.3f);
                Assert.Equal("99999999", GameRun.Text("/_GUIRoot/shopUltimate/coins"));
                Assert.Empty(Core().shop.persistentData.purchaseHistory);

                // After this static flag is set, the next purchase, the tap below, is paid.
                StandardPurchasingModule.payNextPurchase = true;
                GameRun.Click("/_GUIRoot/shopUltimate/items/item0");
                // 99999999 + 1000 = 100000999, the pack titled 1000 coins in the shop test.
                Assert.True(run.RunUntil(() => GameRun.Text("/_GUIRoot/shopUltimate/coins") == "100000999", 3));
                Assert.Equal(new[] { "coins_pack_1" }, Core().shop.persistentData.purchaseHistory);
                Assert.Equal("100000999", GameRun.Text("/_GUIRoot/hud/coins"));
                Assert.Empty(run.errors);
            }
        }

        /// <summary>
        /// At level 1 there is no video button. From level 2 each watched video pays one buck until
        /// five views hide the button, and a save backdated two hours brings it back.
        /// </summary>
        [Fact]
        public void RewardedVideoFromLevelTwoPaysBucksUpToItsLimitPerPeriod()
        {
            // Kept outside the first run so the second run loads the same save.
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.dataPath;
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/_GUIRoot/hud/btnAddFitBucks");
                Assert.False(Shown("/_GUIRoot/shopUltimate/btnRewardedVideo"));
                GameRun.Click("/_GUIRoot/shopUltimate/btnClose");

                ReachLevel(run, 2);
                GameRun.Click("/_GUIRoot/levelUp/btnClose");
                GameRun.Click("/_GUIRoot/hud/btnAddFitBucks");
                var bucks = Core().playerProfile.fitBucks;

                // The player closes a video before its end: the ad network tells only that it was shown and closed.
                // Nothing is paid or counted, and the music and sound come back.
                var network = (IRewardedVideoAdListener)typeof(Advertisements).GetField("currentNetwork", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Advertisements.instance);
                // With the callbacks cleared, only the shown and closed events called by hand
                // below reach the network, as for a video closed early.
                Appodeal.setRewardedVideoCallbacks(null);
                Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/btnRewardedVideo"));
                Assert.False(Sound.instance.musicOn);
                network.onRewardedVideoShown();
                network.onRewardedVideoClosed();
                Appodeal.setRewardedVideoCallbacks(network);
                // The callbacks go back to the network and a new rewarded video is cached, so the
                // taps in the loop show videos again.
                Appodeal.cache(Appodeal.REWARDED_VIDEO);
                Assert.True(run.RunUntil(() => Sound.instance.musicOn && Sound.instance.soundOn, 2));
                Assert.Equal(bucks, Core().playerProfile.fitBucks);

                // View n brings the total to bucks + n, so five views end on bucks + 5, and after
                // the fifth the button is hidden.
                for (var view = 1; view <= 5; view++)
                {
                    Assert.True(GameRun.Click("/_GUIRoot/shopUltimate/btnRewardedVideo"));
                    Assert.True(run.RunUntil(() => Core().playerProfile.fitBucks == bucks + view, 2));
                }
                Assert.Equal((bucks + 5).ToString(), GameRun.Text("/_GUIRoot/shopUltimate/bucks"));
                Assert.False(Shown("/_GUIRoot/shopUltimate/btnRewardedVideo"));
                Assert.Empty(run.errors);
            }

            // The period's views used, then two hours away: the hour's period has ended and videos may be
            // watched again at once.
            var file = Path.Combine(dataPath, "savegame.json");
            // The save written as the first run closed is edited: the watched count is set to 5
            // and saveTime is moved two hours back in round-trip ("o") form.
            var save = JObject.Parse(File.ReadAllText(file));
            save["PlayerProfilePersistentData"]["adverticementsData"]["videoWatchedCount"] = 5;
            save["saveTime"] = DateTime.UtcNow.AddHours(-2).ToString("o");
            File.WriteAllText(file, save.ToString());
            using (var run = new GameRun(dataPath))
            {
                Assert.True(run.RunUntil(() => run.Started));
                GameRun.Click("/_GUIRoot/hud/btnAddFitBucks");
                Assert.True(Shown("/_GUIRoot/shopUltimate/btnRewardedVideo"));
                Assert.Empty(run.errors);
            }
        }

        /// <summary>
        /// Pressing the first cost row of the storage upgrade shows that resource's tooltip, which
        /// fades in and goes on a tap.
        /// </summary>
        [Fact]
        public void TooltipGivesTheResourceNameAndDescriptionNearTheCostList()
        {
            using (var run = new GameRun())
            {
                Assert.True(run.RunUntil(() => run.Started));
                Assert.False(Shown("/_GUIRoot/tooltip"));
                GameRun.Click("/_GUIRoot/hud/btnStorage");
                GameRun.Click("/_GUIRoot/storage/upgrade");
                Press("/_GUIRoot/buyWithResources/costView/item0");
                Assert.Equal("Shelves", GameRun.Text("/_GUIRoot/tooltip/titleText"));
                Assert.Equal("Needed to enlarge the storage.", GameRun.Text("/_GUIRoot/tooltip/descriptionText"));
                // The CanvasGroup's alpha rises to 1 over time, so it is waited for rather than
                // read at once.
                Assert.True(run.RunUntil(() => GameObject.Find("/_GUIRoot/tooltip").GetComponent<CanvasGroup>().alpha == 1, 2));
                GameRun.Click("/_GUIRoot/buyWithResources/costView/item0");
                Assert.False(Shown("/_GUIRoot/tooltip"));
                Assert.Empty(run.errors);
            }
        }
    }
}
