/*
 * Keeps the save data of every room, keyed by room name, next to the room setups the presenter
 * registers, and drives room activation, expand stages, unlock timers and wall and floor paint.
 * Saved data and setups arrive in either order: a load goes Deserialize, OnLoaded, OnPostLoad (or
 * OnLoadSkipped), and then OnLoadFinished creates data for rooms that lack it and pushes every
 * room to the presenter; rooms registered after that are pushed at once. Every stage change runs
 * through ApplyNextStage, which grows the room, opens a block, sends RoomSizeUpdatedEvent,
 * schedules a save and raises onRoomsExpandAvailabilityUpdatedEvent. Update watches the unlock
 * timers and raises that same event once when each one runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bridge;
using Core.EventSystem;
using Core.Timer;
using Data;
using Data.PlayerProfile;
using Data.Room;
using Logic.Estate;
using Logic.Facades;
using Logic.Facades.Interfaces.Club;
using Logic.Player;
using Logic.Serialization;
using Logic.Shop;
using Presentation.Facades.Interfaces.Club;
using UnityEngine;
using MoneyInfo = Core.Analytics.Analytics.MoneyInfo;

namespace Logic.Rooms
{
    /// <summary>
    /// The club's rooms: which one is active, their sizes, expand stages, unlock timers, wall and
    /// floor, and their save block. Every room starts at stage 0 (a SportClub is locked there);
    /// reaching stage N is the row (N, room name) of the expand table. A stage is bought either at once (TryExpandRequest) or through an unlock that waits the
    /// row's duration (TryUnlockRequest, then CompleteUnlockRequest).
    /// </summary>
    [AddComponentMenu("Kingdom/Logic/Rooms/Room Manager")]
    [DisallowMultipleComponent]
    [BindBridgeInterface(typeof(IPresentationClub))]
    public class RoomManager : BaseLogicFacade, IRoomManager, ILogicClub, IPersistent
    {
        /// <summary>
        /// Set by the bridge subscribe and cleared by unsubscribe. Every call on it is guarded, so
        /// room state still changes while it is null and only the visuals are skipped.
        /// </summary>
        IPresentationClub presenter;
        /// <summary>
        /// Starts with an empty dictionary so that lookups work before any load. Deserialize or
        /// InitDefaultData replace the whole object.
        /// </summary>
        RoomsPersistentData persistentData = new RoomsPersistentData { roomsData = new Dictionary<string, RoomData>() };
        /// <summary>
        /// Room setups keyed by setup name. Registering the same name again replaces the earlier
        /// setup, and only rooms in this table can be activated.
        /// </summary>
        readonly Dictionary<string, IRoomSetupDataInfo> roomSetups = new Dictionary<string, IRoomSetupDataInfo>();
        /// <summary>
        /// Rooms whose finished unlock timer has already been announced. TryUnlockRequest removes a
        /// room when it starts a new timer, and OnLoadFinished clears the whole set.
        /// </summary>
        readonly HashSet<string> finishedTimersNotified = new HashSet<string>();
        /// <summary>
        /// The empty string, not null, marks that no room is active.
        /// </summary>
        string activeRoomName_ = string.Empty;
        RoomCapacity roomCapacity_;
        WallFloorPurchaseProtocol purchaseProtocol_;
        /// <summary>
        /// Becomes true in OnLoadFinished. Until then RegisterRooms only stores setups, because the
        /// load finish pushes all rooms anyway.
        /// </summary>
        bool loaded;

        public event Action<string> onRoomDeactivatedEvent;
        public event Action<string> onRoomActivatedEvent;
        public event Action onRoomsExpandAvailabilityUpdatedEvent;

        public string activeRoomName { get { return activeRoomName_; } }
        public RoomCapacity roomCapacity { get { return roomCapacity_; } }
        public IShopPurchaseProtocol purchaseProtocol { get { return purchaseProtocol_; } }

        public bool isEditMode
        {
            get { return gameCore.equipmentManager != null && gameCore.equipmentManager.isInEditMode; }
        }

        internal IEquipmentManager equipmentManager { get { return gameCore.equipmentManager; } }

        /// <summary>
        /// roomCapacity and purchaseProtocol stay null until Awake has run.
        /// </summary>
        void Awake()
        {
            roomCapacity_ = new RoomCapacity(this);
            purchaseProtocol_ = new WallFloorPurchaseProtocol(this);
        }

        void Start()
        {
            // A level up can reach a stage's unlockLevel, which makes GetExpandCost non-null, so
            // the expand marks need a refresh.
            StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
        }

        void OnDestroy()
        {
            StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
        }

        void Update()
        {
            // An unlock timer running out makes its stage ready to complete: the presenter
            // refreshes the rooms' expand marks once for it.
            foreach (var kvp in persistentData.roomsData)
            {
                var timer = kvp.Value.expandUnlockTimer;
                // HashSet.Add returns false for a name that is already present, so each finished
                // timer raises the event only once, even though it stays in the data until
                // CompleteUnlockRequest.
                if (timer != null && timer.secondsToFinish <= 0f && finishedTimersNotified.Add(kvp.Key))
                {
                    NotifyExpandAvailability();
                }
            }
        }

        [BindBridgeSubscribe]
        void Subscribe(IPresentationClub presenter)
        {
            this.presenter = presenter;
        }

        [BindBridgeUnsubscribe]
        void Unsubscribe(IPresentationClub presenter)
        {
            this.presenter = null;
        }

        #region Rooms

        /// <summary>
        /// The presenter registers the rooms of the scene when it binds; rooms without saved data
        /// get new data at their initial stage.
        /// </summary>
        public void RegisterRooms(List<IRoomSetupDataInfo> roomsInfo)
        {
            foreach (var info in roomsInfo)
            {
                // The indexer overwrites, so a duplicate name keeps the last setup.
                roomSetups[info.name] = info;
            }

            EnsureRoomsData();
            // Before the load finishes, nothing is pushed to the presenter; OnLoadFinished pushes
            // every room.
            if (loaded)
                ApplyRoomsToPresenter();
        }

        public string GetRoomNameOfType(RoomType roomType)
        {
            var setup = roomSetups.Values.FirstOrDefault(s => s.roomType == roomType);
            return setup != null ? setup.name : null;
        }

        public bool ActivateRoomRequest(string roomName)
        {
            // Unknown or null names are refused, which keeps the active room always a registered
            // one.
            if (roomName == null || !roomSetups.ContainsKey(roomName))
                return false;

            if (activeRoomName_ == roomName)
                return true;

            // The previous room's deactivation events fire before the new room's activation event.
            if (activeRoomName_ != string.Empty)
                DeactivateRoomRequest(activeRoomName_);

            activeRoomName_ = roomName;
            if (onRoomActivatedEvent != null)
                onRoomActivatedEvent(roomName);
            return true;
        }

        public void DeactivateRoomRequest(string roomName)
        {
            if (roomName == null || activeRoomName_ != roomName)
                return;

            activeRoomName_ = string.Empty;
            if (onRoomDeactivatedEvent != null)
                onRoomDeactivatedEvent(roomName);
            // Listeners of both the instance event and the static RoomDeactivatedEvent hear of the
            // change.
            StaticEvent<RoomDeactivatedEvent.Delegate, string>.Send(roomName);
        }

        public int GetRoomExpandStage(string roomName)
        {
            var data = GetRoomData(roomName);
            // An unknown room reads as stage 0, so IsRoomAtInitialSize is also true for it.
            return data != null ? data.expandLevel : 0;
        }

        public RoomCoordinates GetRoomSize(string roomName)
        {
            var data = GetRoomData(roomName);
            return data != null ? data.currentSize : null;
        }

        public bool IsRoomAtInitialSize(string roomName)
        {
            return GetRoomExpandStage(roomName) <= 0;
        }

        public int GetRoomSizeInCells(string roomName)
        {
            var data = GetRoomData(roomName);
            // For example, a 4 by 5 room gives 20 cells; an unknown room gives 0.
            return data != null ? data.currentSize.x * data.currentSize.y : 0;
        }

        /// <summary>
        /// Size in cells the room has after the expand that follows that stage: its initial size
        /// grown by every stage's width and height up to the next one.
        /// </summary>
        public int GetRoomSizeInCells(string roomName, int expandStage)
        {
            IRoomSetupDataInfo setup;
            if (roomName == null || !roomSetups.TryGetValue(roomName, out setup))
                return 0;

            var x = setup.initialSizeInCells.x;
            var y = setup.initialSizeInCells.y;
            // The loop runs to expandStage + 1 and skips missing rows. Initial size 6x6, with
            // stage 1 adding width 2 and stage 2 adding height 2: a call with stage 1 gives 8 by
            // 8, so 64 cells.
            for (var s = 1; s <= expandStage + 1; s++)
            {
                var info = GetExpandInfo(roomName, s);
                if (info != null)
                {
                    x += info.expandWidth;
                    y += info.expandHeight;
                }
            }
            return x * y;
        }

        public int GetPlayerFitPointsCount()
        {
            return playerProfile.fitPoints;
        }

        #endregion

        #region Expand and unlock

        public int GetNextExpandUnlockLevel(string roomName)
        {
            // Returns -1 when the table has no row for the next stage.
            return GetExpandUnlockLevel(roomName, GetRoomExpandStage(roomName) + 1);
        }

        public int GetExpandUnlockLevel(string roomName, int expandStage)
        {
            var info = GetExpandInfo(roomName, expandStage);
            return info != null ? info.unlockLevel : -1;
        }

        /// <summary>
        /// Price of the room's next stage: the row's coins and Expand_01..04 resources. Null when
        /// there is no next stage or the player's level has not reached it.
        /// </summary>
        public Cost GetExpandCost(string roomName)
        {
            var info = GetExpandInfo(roomName, GetRoomExpandStage(roomName) + 1);
            // Returning null for a level that is still too low makes both TryExpandRequest and
            // TryUnlockRequest refuse the stage.
            if (info == null || playerProfile.level < info.unlockLevel)
                return null;

            var cost = new Cost(Cost.CostType.ResourcesAndCoins, info.cost, info.unlockLevel);
            cost.AddResource(ResourceType.Expand_01, info.resource1);
            cost.AddResource(ResourceType.Expand_02, info.resource2);
            cost.AddResource(ResourceType.Expand_03, info.resource3);
            cost.AddResource(ResourceType.Expand_04, info.resource4);
            return cost;
        }

        public bool CanExpandX(string roomName)
        {
            var info = GetExpandInfo(roomName, GetRoomExpandStage(roomName) + 1);
            return info != null && info.expandWidth > 0;
        }

        public bool CanExpandY(string roomName)
        {
            var info = GetExpandInfo(roomName, GetRoomExpandStage(roomName) + 1);
            return info != null && info.expandHeight > 0;
        }

        /// <summary>
        /// Buys the next stage at once (missing resources and coins paid with bucks) and opens
        /// the chosen block of a block grid room.
        /// </summary>
        public bool TryExpandRequest(string roomName, int blockIndex)
        {
            var data = GetRoomData(roomName);
            // A running unlock blocks an instant expand, so the same stage cannot be bought twice.
            if (data == null || data.expandUnlockTimer != null)
                return false;

            var cost = GetExpandCost(roomName);
            if (cost == null)
                return false;

            // If the spend fails, the method returns false and the room is left unchanged.
            if (!playerProfile.SpendMoney(cost, new MoneyInfo("Expand", roomName), true))
                return false;

            ApplyNextStage(roomName, blockIndex);
            return true;
        }

        public TimerFloat GetUnlockTimer(string roomName)
        {
            var data = GetRoomData(roomName);
            return data != null ? data.expandUnlockTimer : null;
        }

        /// <summary>
        /// Pays the next stage and starts its unlock timer (the row's duration); a stage without
        /// duration is reached at once.
        /// </summary>
        public bool TryUnlockRequest(string roomName)
        {
            var data = GetRoomData(roomName);
            if (data == null || data.expandUnlockTimer != null)
                return false;

            // The row is needed for its duration; GetExpandCost reads the same row, so both checks
            // cover a missing stage.
            var info = GetExpandInfo(roomName, data.expandLevel + 1);
            var cost = GetExpandCost(roomName);
            if (info == null || cost == null)
                return false;

            if (!playerProfile.SpendMoney(cost, new MoneyInfo("Unlock", roomName), true))
                return false;

            if (info.duration > TimeSpan.Zero)
            {
                // The timer runs for the row's duration in seconds; a two-hour duration gives a
                // 7200-second timer.
                data.expandUnlockTimer = new TimerFloat((float)info.duration.TotalSeconds);
                // Clearing the room from the set lets Update announce this new timer when it runs
                // out.
                finishedTimersNotified.Remove(roomName);
                // Saving on this frame keeps the payment and the running timer stored together.
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
                NotifyExpandAvailability();
            }
            else
            {
                // A block index of -1 makes ApplyNextStage open the first locked block.
                ApplyNextStage(roomName, -1);
            }
            return true;
        }

        /// <summary>
        /// Reaches the stage whose unlock timer runs; before the timer is out the rest of it is
        /// skipped for bucks.
        /// </summary>
        public bool CompleteUnlockRequest(string roomName)
        {
            var data = GetRoomData(roomName);
            if (data == null || data.expandUnlockTimer == null)
                return false;

            var secondsLeft = data.expandUnlockTimer.secondsToFinish;
            if (secondsLeft > 0f)
            {
                // The remaining seconds are truncated before pricing; 90.7 seconds is priced as
                // 90.
                var skipCost = global::Core.DynamicPrice.GetSkipCost((int)secondsLeft);
                // A skip cost of 0 completes the stage for free. A timer that has already run out
                // skips payment entirely.
                if (skipCost > 0 && !playerProfile.SpendMoney(new Cost(Cost.CostType.BucksOnly, skipCost, 0), new MoneyInfo("Skip", "Unlock " + roomName), false))
                    return false;
            }

            // The timer is dropped before the stage is applied, which lets TryExpandRequest and
            // TryUnlockRequest accept the room again.
            data.expandUnlockTimer = null;
            ApplyNextStage(roomName, -1);
            return true;
        }

        /// <summary>
        /// Callers have already checked that the room data exists, so data is not null-checked
        /// here.
        /// </summary>
        void ApplyNextStage(string roomName, int blockIndex)
        {
            var data = GetRoomData(roomName);
            // The row is read before the increment because it describes the stage being reached,
            // expandLevel + 1.
            var info = GetExpandInfo(roomName, data.expandLevel + 1);

            data.expandLevel++;
            if (info != null)
                data.currentSize = new RoomCoordinates(data.currentSize.x + info.expandWidth, data.currentSize.y + info.expandHeight);

            if (data.blocks != null)
            {
                // A valid index opens that block even if it is already open; any other index opens
                // the first locked block, and nothing opens when every block is open.
                if (blockIndex >= 0 && blockIndex < data.blocks.Length)
                {
                    data.blocks[blockIndex].unlocked = true;
                }
                else
                {
                    var locked = data.blocks.FirstOrDefault(b => !b.unlocked);
                    if (locked != null)
                        locked.unlocked = true;
                }

                IRoomSetupDataInfo setup;
                if (roomSetups.TryGetValue(roomName, out setup) && setup.roomExpandMode == RoomExpandMode.BlockGrid)
                    data.currentSize = GetOpenBlocksSize(data.blocks, setup.blockSize);
            }

            global::Core.PersistentCore.instance.analytics.GameEvent("RoomExpand", "Stage", data.expandLevel);

            // true makes the presenter animate the size change.
            ApplyRoomToPresenter(roomName, true);
            gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            NotifyExpandAvailability();
        }

        #endregion

        #region Wall and floor

        /// <summary>
        /// Puts the wall or floor paint on the room; false when the index is neither.
        /// </summary>
        internal bool SetWallFloor(string roomName, int paintId)
        {
            var data = GetRoomData(roomName);
            if (data == null || presenter == null)
                return false;

            var applied = false;
            // An index the presenter counts as both wall and floor is stored and shown as both.
            if (presenter.IsIdxWall(roomName, paintId))
            {
                data.wallId = paintId;
                presenter.SetWall(roomName, paintId);
                applied = true;
            }
            if (presenter.IsIdxFloor(roomName, paintId))
            {
                data.floorId = paintId;
                presenter.SetFloor(roomName, paintId);
                applied = true;
            }

            if (applied)
                gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
            return applied;
        }

        internal bool IsPaint(string roomName, int paintId)
        {
            return presenter != null && (presenter.IsIdxWall(roomName, paintId) || presenter.IsIdxFloor(roomName, paintId));
        }

        /// <summary>
        /// The room a paint bought now goes to: the active room, else the club.
        /// </summary>
        internal string GetPaintTargetRoom()
        {
            // Returns null when no room is active and no Club room is registered.
            return activeRoomName_ != string.Empty ? activeRoomName_ : GetRoomNameOfType(RoomType.Club);
        }

        internal Logic.Core.IGameCore core { get { return gameCore; } }

        #endregion

        #region Helpers

        /// <summary>
        /// A block grid room spans its open blocks. Blocks are numbered in square shells from
        /// (0,0), as the room view lays them out: (0,0)=0, (1,0)=1, (1,1)=2, (0,1)=3, (2,0)=4 ...
        /// </summary>
        static RoomCoordinates GetOpenBlocksSize(RoomData.RoomBlock[] blocks, int blockSize)
        {
            int width = 0, height = 0;
            for (int i = 0; i < blocks.Length; i++)
            {
                if (!blocks[i].unlocked)
                    continue;
                // The shell is the integer square root and step is the position inside that shell.
                // For i=5: shell 2, step 1, giving width 3 and height 2, which is cell (2,1). For
                // i=7: step 3 is past the shell, so width is 4-3+1=2 and height is 3, which is
                // cell (1,2).
                int shell = (int)Math.Sqrt(i);
                int step = i - shell * shell;
                width = Math.Max(width, (step <= shell ? shell : 2 * shell - step) + 1);
                height = Math.Max(height, Math.Min(step, shell) + 1);
            }
            // The result is the bounding box of the open blocks in cells. Blocks 0 and 1 open with
            // blockSize 4 give 8 by 4.
            return new RoomCoordinates(width * blockSize, height * blockSize);
        }

        internal RoomExpandInfo GetExpandInfo(string roomName, int expandStage)
        {
            if (roomName == null)
                return null;

            RoomExpandInfo info;
            // The key combines stage and room name. A missing row returns null, which every caller
            // reads as "no such stage".
            return DataTables.instance.expand.TryGetValue(RoomExpandInfo.CreateKey(expandStage, roomName), out info) ? info : null;
        }

        RoomData GetRoomData(string roomName)
        {
            RoomData data;
            if (roomName == null || !persistentData.roomsData.TryGetValue(roomName, out data))
                return null;
            return data;
        }

        void EnsureRoomsData()
        {
            // Deserialized data can arrive with a null dictionary.
            if (persistentData.roomsData == null)
                persistentData.roomsData = new Dictionary<string, RoomData>();

            foreach (var setup in roomSetups.Values)
            {
                if (!persistentData.roomsData.ContainsKey(setup.name))
                {
                    // A room without saved data starts at stage 0 with the setup's initial size.
                    var data = new RoomData(setup, 0);
                    // A block grid room opens with its first block; each expand opens the next one.
                    if (data.blocks != null && setup.roomExpandMode == RoomExpandMode.BlockGrid)
                        data.blocks[0].unlocked = true;
                    persistentData.roomsData.Add(setup.name, data);
                }
            }
        }

        void ApplyRoomsToPresenter()
        {
            foreach (var roomName in roomSetups.Keys)
            {
                ApplyRoomToPresenter(roomName, false);

                var data = GetRoomData(roomName);
                if (presenter != null && data != null)
                {
                    // A saved paint id is shown only when the presenter recognises it as a wall or
                    // floor for that room.
                    if (presenter.IsIdxWall(roomName, data.wallId))
                        presenter.SetWall(roomName, data.wallId);
                    if (presenter.IsIdxFloor(roomName, data.floorId))
                        presenter.SetFloor(roomName, data.floorId);
                }
            }
            NotifyExpandAvailability();
        }

        void ApplyRoomToPresenter(string roomName, bool animate)
        {
            var data = GetRoomData(roomName);
            IRoomSetupDataInfo setup;
            if (data == null || !roomSetups.TryGetValue(roomName, out setup))
                return;

            if (presenter != null)
            {
                // Only the unlocked flags are copied to the presenter; rooms without blocks pass
                // null.
                var unlockedBlocks = data.blocks != null ? data.blocks.Select(b => b.unlocked).ToArray() : null;
                presenter.SetSize(roomName, data.expandLevel, data.currentSize, unlockedBlocks, animate);
            }
            // This event is sent even when no presenter is bound.
            StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>.Send(roomName, data, setup);
        }

        void NotifyExpandAvailability()
        {
            if (onRoomsExpandAvailabilityUpdatedEvent != null)
                onRoomsExpandAvailabilityUpdatedEvent();
        }

        void OnLevelUp(int level)
        {
            NotifyExpandAvailability();
        }

        void OnLoadFinished()
        {
            EnsureRoomsData();
            loaded = true;
            // Clearing the set lets Update announce, once each, every timer that had already run
            // out after the fast-forward.
            finishedTimersNotified.Clear();
            ApplyRoomsToPresenter();
        }

        #endregion

        #region IPersistent

        /// <summary>
        /// The save block's name is the type name, RoomsPersistentData.
        /// </summary>
        public string propertyName { get { return propertyType.Name; } }

        public Type propertyType { get { return typeof(RoomsPersistentData); } }

        void IPersistent.InitDefaultData()
        {
            persistentData = new RoomsPersistentData { roomsData = new Dictionary<string, RoomData>() };
        }

        bool IPersistent.Deserialize(object obj)
        {
            // No saved object keeps the current data and counts as success; an object of another
            // type fails the load.
            if (obj == null)
                return true;
            var data = obj as RoomsPersistentData;
            if (data == null)
                return false;

            persistentData = data;
            return true;
        }

        object IPersistent.Serialize()
        {
            // This returns the live data object itself, not a copy.
            return persistentData;
        }

        void IPersistent.OnPreLoad()
        {
        }

        void IPersistent.OnLoaded(bool success)
        {
            // Saved data can lack rooms registered since it was written.
            EnsureRoomsData();
        }

        void IPersistent.OnPostLoad(TimeSpan timePassedSinceSave)
        {
            // Unlock timers run on while the game is closed.
            foreach (var data in persistentData.roomsData.Values)
            {
                // Each running timer is advanced by the seconds that passed since the save; a zero
                // or negative gap is skipped.
                if (data.expandUnlockTimer != null && timePassedSinceSave > TimeSpan.Zero)
                    data.expandUnlockTimer.FastForward((float)timePassedSinceSave.TotalSeconds);
            }
            OnLoadFinished();
        }

        void IPersistent.OnLoadSkipped()
        {
            // A skipped load still creates the missing data and pushes every room to the
            // presenter.
            OnLoadFinished();
        }

        #endregion
    }
}
