using System;
using System.Collections.Generic;
using System.Linq;
using Core.EventSystem;
using Data;
using Data.Estate;
using Data.Estate.Static;
using Data.Estate.Upgrades;
using Data.PlayerProfile;
using Data.Room;
using Logic.Facades;
using Logic.Facades.Interfaces.EquipmentManager;
using Logic.Serialization;
using Logic.Shop;
using UnityEngine;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Estate
{
    /// <summary>
    /// The equipment and decor of the club: creates them, keeps their state, selection, edit
    /// mode, repairs and upgrades, and their save block. The sport club's equipment stands in
    /// fixed (static) places, one per row of the sportEquipment table, locked until bought.
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Estate/Equipment Manager")]
    [DisallowMultipleComponent]
    public class EquipmentManager : BaseLogicFacade, IEquipmentManager, ILogicEquipmentManager, IPersistent
    {
        public EquipmentUseHPCosts[] hpCostsPerTier = new EquipmentUseHPCosts[]
        {
            new EquipmentUseHPCosts(5, 10),
            new EquipmentUseHPCosts(10, 15),
            new EquipmentUseHPCosts(15, 20),
        };
        public int equipmentInitialHP = EquipmentData.equipmentDefaultInitialHP;
        public int equipmentMinHP = EquipmentData.equipmentDefaultMinHP;
        public int equipmentMaxHP = EquipmentData.equipmentDefaultMaxHP;
        public int maxSameEquipment = 4;
        public float repairTimeSeconds = 10f;

        readonly Dictionary<int, Equipment> equipment_ = new Dictionary<int, Equipment>();
        EquipmentPersistentData persistentData = new EquipmentPersistentData { equipmentData = new List<EquipmentData>() };
        EquipmentPurchaseProtocol purchaseProtocol_;
        int selectedEquipmentId_ = EquipmentData.InvalidId;
        bool isInEditMode_;

        Logic.Core.IGameCore IEquipmentManager.gameCore { get { return gameCore; } }

        public Dictionary<int, Equipment> equipment { get { return equipment_; } }
        public IShopPurchaseProtocol purchaseProtocol { get { return purchaseProtocol_; } }
        public bool isInEditMode { get { return isInEditMode_; } }
        public int selectedEquipmentId { get { return selectedEquipmentId_; } }
        public EquipmentUseHPCosts[] useHPCosts { get { return hpCostsPerTier; } }
        public int minHP { get { return equipmentMinHP; } }
        public int maxHP { get { return equipmentMaxHP; } }
        public int initialHP { get { return equipmentInitialHP; } }
        public int maxSameEquipmentCount { get { return maxSameEquipment; } }

        void Awake()
        {
            purchaseProtocol_ = new EquipmentPurchaseProtocol(this);
        }

        void OnDestroy()
        {
            foreach (var e in equipment_.Values)
            {
                e.Destroy();
            }
        }

        public Equipment GetEquipment(int equipmentId)
        {
            Equipment result;
            return equipment_.TryGetValue(equipmentId, out result) ? result : null;
        }

        public void SetEquipmentState(Equipment equipment, EquipmentState state)
        {
            if (equipment.data.state == state)
                return;

            equipment.data.state = state;
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
        }

        #region Queries

        public int GetEquipmentsCount(int estateTypeId, EstateType.Subtype subtype = EstateType.Subtype.Training)
        {
            if (estateTypeId == -1)
                return equipment_.Values.Count(e => !e.data.isLocked && e.data.estateType.itemType == subtype);
            return equipment_.Values.Count(e => !e.data.isLocked && e.data.estateType.id == estateTypeId);
        }

        /// <summary>
        /// A locked static place of that estate type in the room, which buying it unlocks; null
        /// when every such place is taken.
        /// </summary>
        public StaticEquipmentID? FindAvailableLockedStaticEquipment(string roomName, int estateTypeId)
        {
            var found = equipment_.Values.FirstOrDefault(e => e.data.isStatic && e.data.isLocked && e.data.roomName == roomName && e.data.estateType.id == estateTypeId);
            return found != null ? found.data.staticEquipmentId : (StaticEquipmentID?)null;
        }

        /// <summary>
        /// Whether one more piece of that type may be bought: fewer than the maximum owned, and
        /// the club at least as big (in cells) as the estate type's "gymSize for …" column for
        /// the next piece.
        /// </summary>
        public bool IsCanBuyThis(int estateTypeId)
        {
            if (GetEquipmentsCount(estateTypeId) >= maxSameEquipmentCount)
                return false;

            var need = SquareNeedForThis(estateTypeId);
            return need <= 0 || GetClubSizeInCells() >= need;
        }

        /// <summary>
        /// Club size in cells needed to own one more piece of that type; 0 when there is no such
        /// need (the first piece, or no size set for it).
        /// </summary>
        public int SquareNeedForThis(int estateTypeId)
        {
            EstateType estateType;
            if (!DataTables.instance.estateTypes.TryGetValue(estateTypeId, out estateType))
                return 0;

            var count = GetEquipmentsCount(estateTypeId);
            if (count <= 0 || estateType.countForGymSize == null || count - 1 >= estateType.countForGymSize.Length)
                return 0;

            return Math.Max(0, estateType.countForGymSize[count - 1]);
        }

        /// <summary>
        /// The first piece of that estate type and subtype in the room, in one of the states
        /// (any state when none is given), at the given static place when one is given.
        /// </summary>
        public Equipment FindEquipment(int estateTypeId, EstateType.Subtype subtype, string roomName, StaticEquipmentID? staticEquipmentId, params EquipmentState[] states)
        {
            return equipment_.Values.FirstOrDefault(e =>
                e.data.estateType.id == estateTypeId
                && e.data.estateType.itemType == subtype
                && (roomName == null || e.data.roomName == roomName)
                && (staticEquipmentId == null || string.IsNullOrEmpty(staticEquipmentId.Value.name) || e.data.staticEquipmentId == staticEquipmentId.Value)
                && (states == null || states.Length == 0 || states.Contains(e.data.state)));
        }

        int GetClubSizeInCells()
        {
            var roomManager = gameCore.roomManager;
            var size = roomManager != null ? roomManager.GetRoomSize(roomManager.GetRoomNameOfType(RoomType.Club)) : null;
            return size != null ? size.x * size.y : 0;
        }

        #endregion

        #region Selection and edit mode

        public void SelectEquipmentRequest(int equipmentId)
        {
            if (selectedEquipmentId_ == equipmentId)
                return;

            var equipment = GetEquipment(equipmentId);
            if (equipment == null || !equipment.isSelectable)
                return;

            DeselectEquipmentIfSelectedRequest(selectedEquipmentId_);

            selectedEquipmentId_ = equipmentId;
            StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(equipment, true);
            if (isInEditMode_)
                StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>.Send(equipment, equipment.canSellOrStore);
        }

        public void DeselectEquipmentIfSelectedRequest(int equipmentId)
        {
            if (equipmentId == EquipmentData.InvalidId || selectedEquipmentId_ != equipmentId)
                return;

            selectedEquipmentId_ = EquipmentData.InvalidId;
            var equipment = GetEquipment(equipmentId);
            if (equipment != null)
                StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>.Send(equipment, false);
        }

        /// <summary>
        /// Edit mode changes how every editable piece is shown: each gets a preview-mode change.
        /// </summary>
        public void SetEditModeRequest(bool editMode)
        {
            if (isInEditMode_ == editMode)
                return;

            DeselectEquipmentIfSelectedRequest(selectedEquipmentId_);
            isInEditMode_ = editMode;

            foreach (var equipment in equipment_.Values.ToArray())
            {
                if (equipment.isEditable)
                    StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>.Send(equipment);
            }

            if (!editMode)
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
        }

        public bool MoveEquipmentRequest(int equipmentId, EquipmentPlacement placement)
        {
            var equipment = GetEquipment(equipmentId);
            if (!isInEditMode_ || equipment == null || !equipment.isEditable)
                return false;

            equipment.data.placement = placement;
            gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
            return true;
        }

        #endregion

        #region Equipment jobs

        public bool UseEquipmentRequest(int characterId, int equipmentId, Exercise exercise)
        {
            var equipment = GetEquipment(equipmentId);
            var person = gameCore.personManager != null ? gameCore.personManager.GetPerson(characterId) : null;
            if (equipment == null || person == null || exercise == null)
                return false;

            return person.TryToUseEquipment(equipment, exercise);
        }

        public void SkipAssemblyRequest(int equipmentId)
        {
            var equipment = GetEquipment(equipmentId);
            if (equipment != null)
                equipment.SkipAssembly();
        }

        public void ConfirmAssemblyCompleteRequest(int equipmentId)
        {
            var equipment = GetEquipment(equipmentId);
            if (equipment != null && equipment.state == EquipmentState.AssemblyComplete)
                equipment.ConfirmAssemblyComplete();
        }

        /// <summary>
        /// Repairs a broken piece with one unit of its estate type's resource (bought with bucks
        /// when the storage has none); the repair then takes repairTimeSeconds.
        /// </summary>
        public bool RepairEquipmentRequest(int equipmentId)
        {
            var equipment = GetEquipment(equipmentId);
            if (equipment == null || !equipment.isBroken)
                return false;

            var resource = (ResourceType)equipment.estateType.resourceId;
            var repairCost = new Cost(Cost.CostType.ResourcesOnly, 1, 0);
            repairCost.resourceType = resource;
            repairCost.AddResource(resource, 1);

            var available = playerProfile.storage.GetResourcesCount(resource);
            return equipment.RepairEquipmentRequest(repairCost, available, repairTimeSeconds);
        }

        public int GetSkipRepairCost(int equipmentId)
        {
            var equipment = GetEquipment(equipmentId);
            if (equipment == null || !equipment.isRepairing)
                return 0;

            var remaining = equipment.assemblyEndTime - DateTime.UtcNow;
            return remaining > TimeSpan.Zero ? global::Core.DynamicPrice.GetSkipCost(Mathf.RoundToInt((float)remaining.TotalSeconds)) : 0;
        }

        /// <summary>
        /// Ends a repair at once for the bucks its remaining time costs.
        /// </summary>
        public bool SkipRepairEquipmentRequest(int equipmentId)
        {
            var equipment = GetEquipment(equipmentId);
            if (equipment == null || !equipment.isRepairing)
                return false;

            var cost = GetSkipRepairCost(equipmentId);
            if (cost > 0 && !playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, cost, 0), new MoneyInfo("Skip", "Repair"), false))
                return false;

            equipment.SkipRepairEquipmentRequest();
            return true;
        }

        #endregion

        #region Upgrades

        EquipmentUpgradeInfo GetNextUpgrade(Equipment equipment)
        {
            EquipmentUpgradeInfo info;
            var key = new EquipmentUpgradeInfo.Key(equipment.estateType.id, equipment.upgradeLevel + 1);
            return DataTables.instance.equipmentUpgrades.TryGetValue(key, out info) ? info : null;
        }

        /// <summary>
        /// Whether the piece can be upgraded: no upgrade rows for its type (FeatureUnavailable),
        /// the next one needs a higher player level (EquipmentLocked), it can be bought now
        /// (EquipmentAvailable), or every upgrade is done (EquipmentFull).
        /// </summary>
        public UpgradeAvailabilityState GetUpgradeAvailability(int equipmentId, out int nextUpgradeUnlockLevel)
        {
            nextUpgradeUnlockLevel = 0;
            var equipment = GetEquipment(equipmentId);
            if (equipment == null)
                return UpgradeAvailabilityState.FeatureUnavailable;

            var next = GetNextUpgrade(equipment);
            if (next == null)
            {
                var hasUpgrades = DataTables.instance.equipmentUpgrades.Keys.Any(k => k.estateTypeId == equipment.estateType.id);
                return hasUpgrades ? UpgradeAvailabilityState.EquipmentFull : UpgradeAvailabilityState.FeatureUnavailable;
            }

            nextUpgradeUnlockLevel = next.unlockLevel;
            return playerProfile.level >= next.unlockLevel ? UpgradeAvailabilityState.EquipmentAvailable : UpgradeAvailabilityState.EquipmentLocked;
        }

        public Cost GetUpgradeCost(int equipmentId)
        {
            var equipment = GetEquipment(equipmentId);
            var next = equipment != null ? GetNextUpgrade(equipment) : null;
            return next != null ? next.cost : null;
        }

        /// <summary>
        /// Pays the next upgrade of the piece (missing resources bought with bucks) and raises its
        /// upgrade level.
        /// </summary>
        public bool UpgradeEquipmentRequest(int equipmentId)
        {
            int unlockLevel;
            if (GetUpgradeAvailability(equipmentId, out unlockLevel) != UpgradeAvailabilityState.EquipmentAvailable)
                return false;

            var equipment = GetEquipment(equipmentId);
            if (!playerProfile.SpendMoney(GetUpgradeCost(equipmentId), new MoneyInfo("Upgrade", equipment.estateType.locNameId), true))
                return false;

            equipment.data.upgradeLevel++;
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>.Send(equipment, equipment.data.upgradeLevel);
            return true;
        }

        #endregion

        #region Creation

        int NextEquipmentId()
        {
            return equipment_.Count > 0 ? equipment_.Keys.Max() + 1 : 1;
        }

        /// <summary>
        /// A free cell of the room for a new piece: the first cell, row by row, where no other
        /// piece of the room stands; null when the room is full.
        /// </summary>
        internal EquipmentPlacement? FindFreePlacement(string roomName)
        {
            var size = gameCore.roomManager != null ? gameCore.roomManager.GetRoomSize(roomName) : null;
            if (size == null)
                return null;

            var taken = new HashSet<RoomCoordinates>(equipment_.Values.Where(e => e.data.roomName == roomName && e.data.placement.position != null).Select(e => e.data.placement.position));
            for (var y = 0; y < size.y; y++)
            {
                for (var x = 0; x < size.x; x++)
                {
                    var position = new RoomCoordinates(x, y);
                    if (!taken.Contains(position))
                        return new EquipmentPlacement(position, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a bought piece in the room; it then goes through its assembly.
        /// </summary>
        internal Equipment CreateEquipment(EstateType estateType, string roomName, EquipmentPlacement placement)
        {
            var data = new EquipmentData(NextEquipmentId(), estateType, roomName, initialHP);
            data.placement = placement;
            persistentData.equipmentData.Add(data);

            var equipment = new Equipment(this, data);
            equipment_.Add(data.id, equipment);
            equipment.OnPostCreate();

            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return equipment;
        }

        /// <summary>
        /// Every sport equipment row has its fixed place in the sport club; missing places are
        /// created locked.
        /// </summary>
        void EnsureStaticEquipment()
        {
            var roomManager = gameCore.roomManager;
            var roomName = roomManager != null ? roomManager.GetRoomNameOfType(RoomType.SportClub) : null;
            if (roomName == null || DataTables.instance.sportEquipment == null)
                return;

            var sportEquipment = DataTables.instance.sportEquipment;
            for (var i = 0; i < sportEquipment.Length; i++)
            {
                EstateType estateType;
                if (!DataTables.instance.estateTypes.TryGetValue(sportEquipment[i].id, out estateType))
                    continue;

                var staticId = new StaticEquipmentID(roomName, sportEquipment[i].name);
                if (equipment_.Values.Any(e => e.data.isStatic && e.data.staticEquipmentId == staticId))
                    continue;

                var info = new StaticEquipmentInfo(estateType.id, new EquipmentPlacement(i, 0), true, false);
                var data = new EquipmentData(NextEquipmentId(), estateType, staticId, info);
                persistentData.equipmentData.Add(data);
                equipment_.Add(data.id, new Equipment(this, data));
            }
        }

        void DestroyAll()
        {
            foreach (var e in equipment_.Values.ToArray())
            {
                e.Destroy();
                StaticEvent<EquipmentDeathEvent.Delegate, int>.Send(e.id);
            }
            equipment_.Clear();
            selectedEquipmentId_ = EquipmentData.InvalidId;
        }

        /// <summary>
        /// Builds the pieces of the loaded (or new) data and shows them: each is born restored,
        /// static ones are bound to their fixed places.
        /// </summary>
        void BuildFromData()
        {
            DestroyAll();

            if (persistentData.equipmentData == null)
                persistentData.equipmentData = new List<EquipmentData>();

            // Pieces of estate types no longer in the tables are dropped.
            persistentData.equipmentData.RemoveAll(d => d == null || d.estateType == null);
            foreach (var data in persistentData.equipmentData)
            {
                if (!equipment_.ContainsKey(data.id))
                    equipment_.Add(data.id, new Equipment(this, data));
            }

            EnsureStaticEquipment();

            foreach (var e in equipment_.Values.ToArray())
            {
                StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>.Send(e, true);
                if (e.isStatic)
                    StaticEvent<BindStaticEquipmentEvent.Delegate, StaticEquipmentID, Equipment>.Send(e.staticEquipmentId, e);
            }
        }

        #endregion

        #region IPersistent

        public string propertyName { get { return "EquipmentPersistentData"; } }

        public Type propertyType { get { return typeof(EquipmentPersistentData); } }

        void IPersistent.InitDefaultData()
        {
            persistentData = new EquipmentPersistentData { equipmentData = new List<EquipmentData>() };
        }

        bool IPersistent.Deserialize(object obj)
        {
            if (obj == null)
                return true;
            if (!(obj is EquipmentPersistentData))
                return false;

            persistentData = (EquipmentPersistentData)obj;
            return true;
        }

        object IPersistent.Serialize()
        {
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            BuildFromData();
        }

        /// <summary>
        /// Assembly and repair timers are resumed (or completed when their time passed).
        /// </summary>
        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            foreach (var e in equipment_.Values.ToArray())
            {
                e.OnPostLoad();
            }
        }

        void IPersistent.OnLoadSkipped()
        {
            BuildFromData();
        }

        #endregion
    }
}
