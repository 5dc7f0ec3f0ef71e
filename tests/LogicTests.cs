using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.PlayerProfile;
using Data.Room;
using Logic.Core;
using Logic.Estate;
using Logic.Helpers;
using Logic.Player;
using Logic.Rooms;
using Logic.Serialization;
using Logic.Shop;
using UnityEngine;
using Xunit;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// The logic managers' rules: spending and its shortfall, level-up at the playerLevels
    /// thresholds, storage capacity, equipment states, room expand and unlock. Each test builds
    /// the logic object the way the game-mode prefab holds it (GameCore with the managers), on a
    /// new game loaded through SaveGame, with the shipped tables.
    /// </summary>
    [Collection("Engine")]
    public class LogicTests : IDisposable
    {
        readonly LogicObject fixture;
        readonly PlayerProfileManager profile;
        readonly RoomManager rooms;
        readonly EquipmentManager equipment;

        public LogicTests()
        {
            fixture = new LogicObject("LogicTests", typeof(PlayerProfileManager), typeof(RoomManager), typeof(EquipmentManager), typeof(LogicShop), typeof(GameCore));
            profile = fixture.logic.GetComponent<PlayerProfileManager>();
            rooms = fixture.logic.GetComponent<RoomManager>();
            equipment = fixture.logic.GetComponent<EquipmentManager>();
        }

        public void Dispose()
        {
            fixture.Dispose();
        }

        void ReachLevel(int level)
        {
            var threshold = ExpirienceLevels.levelUpsData[level - 1];
            if (profile.experience < threshold)
                profile.AddExperience(threshold - profile.experience);
            Assert.Equal(level, profile.level);
        }

        [Fact]
        public void SpendingTakesThePriceAndAShortfallTakesNothing()
        {
            var notEnough = new List<Cost>();
            profile.onNotEnoughMoneyEvent += (cost, spendBucks) => notEnough.Add(cost);
            var coins = profile.coins;
            var bucks = profile.fitBucks;

            Assert.True(profile.SpendMoney(new Cost(Cost.CostType.CoinsOnly, 100, 0), new MoneyInfo("Test", "Coins"), false));
            Assert.Equal(coins - 100, profile.coins);

            // More coins than owned: refused without bucks, nothing taken, the presenter told.
            var tooMuch = new Cost(Cost.CostType.CoinsOnly, profile.coins + 150, 0);
            Assert.False(profile.SpendMoney(tooMuch, new MoneyInfo("Test", "Coins"), false));
            Assert.Equal(coins - 100, profile.coins);
            Assert.Equal(bucks, profile.fitBucks);
            Assert.Same(tooMuch, notEnough.Single());
            Assert.Equal(150, profile.GetShortageCost(tooMuch).value);

            // With bucks allowed, the coins owned go and the missing ones are bought with bucks.
            Assert.True(profile.SpendMoney(tooMuch, new MoneyInfo("Test", "Coins"), true));
            Assert.Equal(0, profile.coins);
            Assert.Equal(bucks - Cost.CoinsToFitBucks(150), profile.fitBucks);

            // A resource missing from the storage is bought with bucks at its shop price.
            var resourceCost = new Cost(Cost.CostType.ResourcesOnly, 0, 0);
            resourceCost.AddResource(ResourceType.Equip_01, 2);
            Assert.False(profile.CanSpend(resourceCost));
            var bucksBefore = profile.fitBucks;
            Assert.True(profile.SpendMoney(resourceCost, new MoneyInfo("Test", "Resource")));
            Assert.Equal(bucksBefore - 2 * Cost.RecourcePriceInFitbucks(ResourceType.Equip_01), profile.fitBucks);
        }

        [Fact]
        public void LevelRisesAtTheTableThresholdsWithTheirRewards()
        {
            var levels = ExpirienceLevels.levelUpsData;
            var presenterLevelUps = 0;
            var sentLevels = new List<int>();
            Action<int> onLevel = l => sentLevels.Add(l);
            profile.onLevelUpEvent += () => presenterLevelUps++;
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
                var reward = DataTables.instance.playerLevels.rows[1].GetInt("coins", 0);
                Assert.Equal(reward, profile.levelUpReward.value);
                Assert.Equal(coins + reward, profile.coins);

                // One gain across two thresholds gives both level-ups in order.
                profile.AddExperience(levels[3] - profile.experience);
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
        public void StorageTakesResourcesUpToItsCapacity()
        {
            var storage = profile.storage;
            var capacity = storage.capacity;
            Assert.Equal(DataTables.instance.storageCapacity[0].capacity, capacity);

            Assert.True(profile.AddResource(ResourceType.Equip_01, capacity, new MoneyInfo("Test", "Fill")));
            Assert.True(storage.isFull);
            Assert.False(profile.AddResource(ResourceType.Equip_01, 1, new MoneyInfo("Test", "Over")));
            Assert.Equal(capacity, storage.GetResourcesCount(ResourceType.Equip_01));
            Assert.False(storage.CanAcceptResourcesCompletely(new Dictionary<ResourceType, int> { { ResourceType.Equip_01, 1 } }));

            // A forced addition goes past capacity; spending frees room again.
            Assert.True(profile.AddResource(ResourceType.Equip_01, 1, new MoneyInfo("Test", "Forced"), true));
            Assert.Equal(capacity + 1, storage.GetResourcesCount(ResourceType.Equip_01));
            var cost = new Cost(Cost.CostType.ResourcesOnly, 0, 0);
            cost.AddResource(ResourceType.Equip_01, 3);
            Assert.True(profile.SpendMoney(cost, new MoneyInfo("Test", "Spend"), false));
            Assert.Equal(capacity - 2, storage.GetResourcesCount(ResourceType.Equip_01));
            Assert.True(storage.CanAcceptResourcesCompletely(new Dictionary<ResourceType, int> { { ResourceType.Equip_01, 2 } }));
        }

        [Fact]
        public void BoughtEquipmentAssemblesWearsOutAndIsRepaired()
        {
            var estateType = DataTables.instance.estateTypes.Values.First(e => e.itemType == EstateType.Subtype.Training && e.levelRequirement <= 1 && e.assemblyTime > TimeSpan.Zero);
            var item = new ShopItemData
            {
                category = ShopItemCategory.EQUIPMENTS,
                id = estateType.id,
                name = estateType.locNameId,
                estateTypeData = estateType,
                price = new Cost(Cost.CostType.CoinsOnly, 100, estateType.levelRequirement),
            };
            var coins = profile.coins;

            Assert.True(equipment.purchaseProtocol.Purchase(item));
            Assert.Equal(coins - 100, profile.coins);
            var bought = equipment.equipment.Values.Single(e => !e.isStatic);
            Assert.Equal("Club", bought.roomName);
            Assert.Equal(EquipmentState.Assembling, bought.state);
            Assert.Equal(1, equipment.GetEquipmentsCount(estateType.id));

            equipment.SkipAssemblyRequest(bought.id);
            Assert.Equal(EquipmentState.AssemblyComplete, bought.state);
            equipment.ConfirmAssemblyCompleteRequest(bought.id);
            Assert.Equal(EquipmentState.Idle, bought.state);

            // A use that takes its last health breaks it.
            equipment.SetEquipmentState(bought, EquipmentState.Working);
            bought.data.health = 1;
            bought.EndExercise(estateType.exercises[0]);
            Assert.Equal(EquipmentState.Broken, bought.state);
            Assert.Equal(0, bought.health);

            Assert.True(equipment.RepairEquipmentRequest(bought.id));
            Assert.Equal(EquipmentState.Repairing, bought.state);
            Assert.True(equipment.SkipRepairEquipmentRequest(bought.id));
            Assert.Equal(EquipmentState.Idle, bought.state);
            Assert.InRange(bought.health, equipment.minHP, equipment.maxHP);
        }

        [Fact]
        public void SportEquipmentStandsLockedUntilBought()
        {
            var sportEquip = DataTables.instance.sportEquipment[0];
            var estateType = DataTables.instance.estateTypes[sportEquip.id];
            var place = equipment.FindAvailableLockedStaticEquipment("SportClub", estateType.id);
            Assert.NotNull(place);
            Assert.Equal(0, equipment.GetEquipmentsCount(estateType.id));

            var item = new ShopItemData { category = ShopItemCategory.SPORT_EQUIPMENTS, id = estateType.id, estateTypeData = estateType, price = sportEquip.cost };
            Assert.True(equipment.purchaseProtocol.Purchase(item));
            var unlocked = equipment.FindEquipment(estateType.id, estateType.itemType, "SportClub", place);
            Assert.Equal(EquipmentState.Assembling, unlocked.state);
            Assert.Null(equipment.FindAvailableLockedStaticEquipment("SportClub", estateType.id));
        }

        [Fact]
        public void ClubExpandsWithItsTableCostAndSize()
        {
            Assert.Equal("Club", rooms.GetRoomNameOfType(RoomType.Club));
            Assert.Equal(0, rooms.GetRoomExpandStage("Club"));
            Assert.True(rooms.IsRoomAtInitialSize("Club"));
            Assert.Equal(16, rooms.GetRoomSizeInCells("Club"));

            var row = DataTables.instance.expand[RoomExpandInfo.CreateKey(1, "Club")];
            var cost = rooms.GetExpandCost("Club");
            Assert.Equal(row.cost, cost.value);
            Assert.Equal(row.resource1, cost.resources[ResourceType.Expand_01]);

            var coins = profile.coins;
            var styleBefore = rooms.roomCapacity.GetTotalStylePoints("Club");
            Assert.True(rooms.TryExpandRequest("Club", -1));
            Assert.Equal(1, rooms.GetRoomExpandStage("Club"));
            Assert.False(rooms.IsRoomAtInitialSize("Club"));
            Assert.Equal((4 + row.expandWidth) * (4 + row.expandHeight), rooms.GetRoomSizeInCells("Club"));
            Assert.Equal(coins - row.cost, profile.coins);
            Assert.Equal(styleBefore + row.addStyle, rooms.roomCapacity.GetTotalStylePoints("Club"));
        }

        [Fact]
        public void SportClubUnlocksAtItsLevelAfterItsTimer()
        {
            var row = DataTables.instance.expand[RoomExpandInfo.CreateKey(1, "SportClub")];
            Assert.Equal(0, rooms.GetRoomExpandStage("SportClub"));
            Assert.Equal(row.unlockLevel, rooms.GetNextExpandUnlockLevel("SportClub"));

            // Below the unlock level there is nothing to buy.
            Assert.True(profile.level < row.unlockLevel);
            Assert.Null(rooms.GetExpandCost("SportClub"));
            Assert.False(rooms.TryUnlockRequest("SportClub"));

            ReachLevel(row.unlockLevel);
            Assert.NotNull(rooms.GetExpandCost("SportClub"));
            Assert.True(rooms.TryUnlockRequest("SportClub"));
            var timer = rooms.GetUnlockTimer("SportClub");
            Assert.NotNull(timer);
            Assert.True(timer.secondsToFinish > 0f);
            Assert.Equal(0, rooms.GetRoomExpandStage("SportClub"));
            Assert.False(rooms.TryUnlockRequest("SportClub"));

            // Completing before the timer is out pays the skip in bucks.
            var bucks = profile.fitBucks;
            var skip = DynamicPrice.GetSkipCost((int)timer.secondsToFinish);
            Assert.True(rooms.CompleteUnlockRequest("SportClub"));
            Assert.Equal(1, rooms.GetRoomExpandStage("SportClub"));
            Assert.Null(rooms.GetUnlockTimer("SportClub"));
            Assert.InRange(bucks - profile.fitBucks, 0, skip);
        }
    }
}
