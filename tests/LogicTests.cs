/*
 * Checks the logic managers' rules by calling them directly and observing their properties, events
 * and the static level-up event. Each test gets its own LogicObject, built in the constructor with
 * the profile, room, equipment, shop and core components. xUnit disposes that object after the
 * test, so no spending, experience or purchase carries over to another test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Logic.Core;
using Logic.Estate;
using Logic.Helpers;
using Logic.Player;
using Logic.Rooms;
using Logic.Shop;
using Xunit;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Game.Tests
{
    /// <summary>
    /// The logic managers' rules: spending and its shortfall, level-up at the playerLevels
    /// thresholds, sport equipment locked until bought. Each test builds
    /// the logic object the way the game-mode prefab holds it (GameCore with the managers), on a
    /// new game loaded through SaveGame, with the shipped tables.
    /// </summary>
    [Collection("Engine")]
    public class LogicTests : IDisposable
    {
        readonly LogicObject fixture;
        readonly PlayerProfileManager profile;
        readonly EquipmentManager equipment;

        public LogicTests()
        {
            // RoomManager is included so the fixture registers the Club and SportClub rooms before
            // loading. The equipment test needs the SportClub room.
            fixture = new LogicObject("LogicTests", typeof(PlayerProfileManager), typeof(RoomManager), typeof(EquipmentManager), typeof(LogicShop), typeof(GameCore));
            profile = fixture.logic.GetComponent<PlayerProfileManager>();
            equipment = fixture.logic.GetComponent<EquipmentManager>();
        }

        public void Dispose()
        {
            fixture.Dispose();
        }

        [Fact]
        public void SpendingTakesThePriceAndAShortfallTakesNothing()
        {
            // Records every cost passed to onNotEnoughMoneyEvent, so the test can check the event
            // fired once and with which Cost.
            var notEnough = new List<Cost>();
            profile.onNotEnoughMoneyEvent += (cost, spendBucks) => notEnough.Add(cost);
            var coins = profile.coins;
            var bucks = profile.fitBucks;

            Assert.True(profile.SpendMoney(new Cost(Cost.CostType.CoinsOnly, 100, 0), new MoneyInfo("Test", "Coins"), false));
            Assert.Equal(coins - 100, profile.coins);

            // More coins than owned: refused without bucks, nothing taken, the presenter told.
            var tooMuch = new Cost(Cost.CostType.CoinsOnly, profile.coins + 150, 0);
            // For example, with 1000 coins left, tooMuch is 1150. The shortfall of 150 is refused
            // when bucks are not allowed.
            Assert.False(profile.SpendMoney(tooMuch, new MoneyInfo("Test", "Coins"), false));
            Assert.Equal(coins - 100, profile.coins);
            Assert.Equal(bucks, profile.fitBucks);
            // Same checks that the event hands over the very Cost instance, and Single checks that
            // it fired exactly once.
            Assert.Same(tooMuch, notEnough.Single());
            Assert.Equal(150, profile.GetShortageCost(tooMuch).value);

            // With bucks allowed, the coins owned go and the missing ones are bought with bucks.
            Assert.True(profile.SpendMoney(tooMuch, new MoneyInfo("Test", "Coins"), true));
            // All owned coins are spent, and the 150 missing coins cost CoinsToFitBucks(150) in
            // bucks.
            Assert.Equal(0, profile.coins);
            Assert.Equal(bucks - Cost.CoinsToFitBucks(150), profile.fitBucks);

            // A resource missing from the storage is bought with bucks at its shop price.
            var resourceCost = new Cost(Cost.CostType.ResourcesOnly, 0, 0);
            resourceCost.AddResource(ResourceType.Equip_01, 2);
            // A new profile holds no Equip_01, so CanSpend is false. SpendMoney below omits the
            // bucks flag and still succeeds by paying bucks.
            Assert.False(profile.CanSpend(resourceCost));
            var bucksBefore = profile.fitBucks;
            Assert.True(profile.SpendMoney(resourceCost, new MoneyInfo("Test", "Resource")));
            // The bucks taken are two units times the per-unit shop price.
            Assert.Equal(bucksBefore - 2 * Cost.ResourcePriceInFitbucks(ResourceType.Equip_01), profile.fitBucks);
        }

        [Fact]
        public void LevelRisesAtTheTableThresholdsWithTheirRewards()
        {
            // levels[i] is the experience total for level i + 1. One point short of levels[1]
            // stays at level 1, and reaching it gives level 2.
            var levels = ExperienceLevels.levelUpsData;
            var presenterLevelUps = 0;
            var sentLevels = new List<int>();
            Action<int> onLevel = l => sentLevels.Add(l);
            profile.onLevelUpEvent += () => presenterLevelUps++;
            // A static event outlives the test, so the handler is removed in finally.
            StaticEvent<LevelUpEvent.Delegate, int>.Event += onLevel;
            try
            {
                Assert.Equal(1, profile.level);
                profile.AddExperience(levels[1] - 1);
                Assert.Equal(1, profile.level);
                Assert.Equal(0, presenterLevelUps);

                var coins = profile.coins;
                profile.AddExperience(1);
                Assert.Equal(2, profile.level);
                Assert.Equal(1, presenterLevelUps);
                // Row 1 of playerLevels gives the coin reward for reaching level 2, which is added
                // to the profile's coins.
                var reward = DataTables.instance.playerLevels.rows[1].GetInt("coins", 0);
                Assert.Equal(reward, profile.levelUpReward.value);
                Assert.Equal(coins + reward, profile.coins);

                // One gain across two thresholds gives both level-ups in order.
                profile.AddExperience(levels[3] - profile.experience);
                // Experience is raised exactly to levels[3]. That passes two thresholds, so levels
                // 3 and 4 are sent in order and the presenter count goes from 1 to 3.
                Assert.Equal(4, profile.level);
                Assert.Equal(new[] { 2, 3, 4 }, sentLevels.ToArray());
                Assert.Equal(3, presenterLevelUps);
            }
            finally
            {
                StaticEvent<LevelUpEvent.Delegate, int>.Event -= onLevel;
            }
        }

        [Fact]
        public void SportEquipmentStandsLockedUntilBought()
        {
            var sportEquip = DataTables.instance.sportEquipment[0];
            var estateType = DataTables.instance.estateTypes[sportEquip.id];
            // Before the purchase, SportClub has a locked place for this type and no equipment of
            // it.
            var place = equipment.FindAvailableLockedStaticEquipment("SportClub", estateType.id);
            Assert.NotNull(place);
            Assert.Equal(0, equipment.GetEquipmentsCount(estateType.id));

            // Builds the shop item by hand from the sport equipment row, with its cost as the
            // price.
            var item = new ShopItemData { category = ShopItemCategory.SPORT_EQUIPMENTS, id = estateType.id, estateTypeData = estateType, price = sportEquip.cost };
            Assert.True(equipment.purchaseProtocol.Purchase(item));
            // The bought equipment fills that same place and starts in Assembling, and no locked
            // place of the type is left.
            var unlocked = equipment.FindEquipment(estateType.id, estateType.itemType, "SportClub", place);
            Assert.Equal(EquipmentState.Assembling, unlocked.state);
            Assert.Null(equipment.FindAvailableLockedStaticEquipment("SportClub", estateType.id));
        }
    }
}
