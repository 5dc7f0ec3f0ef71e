/*
 * Connects the logic-side club facade to the room views in the scene. Awake gathers the views
 * under the root object named by roomsRootObjectName and keys each by its setup-data name. When
 * the bridge subscribes logic, rooms that have a conductor are switched off and their setup info
 * is registered with logic. Logic then drives resizes, wall and floor sprites and room activation
 * back into the views. Each room's floor pointer events are raised again as this facade's own
 * events. Activation refreshes the HUD style and fit-point readouts, which animate from the last
 * shown value to the new one.
 */
using System.Collections.Generic;
using Bridge;
using Data.Room;
using Logic.Facades.Interfaces.Club;
using Presentation.Base;
using Presentation.Facades.Interfaces.Club;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.EventSystems;
using View.PrefabResources;
using View.Rooms;
using View.UI.HUD;
using Core.Timer;
using System.Linq;

namespace Presentation.Facades
{
    /// <summary>
    /// Abstract club facade that owns the room registry and the HUD readouts; the demo subclass
    /// adds room request handling and its own HUD setup.
    /// </summary>
    [BindBridgeInterface(typeof(ILogicClub))]
    public abstract class PresentationClubBase : BasePresentationFacade<ILogicClub>, IPresentationClub, IClubInteractionProvider
    {
        /// <summary>
        /// Prefab whose WallFloorTextures component holds the sprite table that SetWall, SetFloor,
        /// IsIdxWall and IsIdxFloor index into.
        /// </summary>
        public GameObject wallFloorTexturesPrefab;

        /// <summary>
        /// Name of the room whose view is active; an empty string means no room is active, and the
        /// activeRoom getter checks for that.
        /// </summary>
        protected string _activeRoomName = string.Empty;
        /// <summary>
        /// Rooms activated by logic and not yet removed by a request; the Contains check in
        /// OnRoomActivatedEvent keeps out duplicates, and the demo subclass falls back to the last
        /// entry.
        /// </summary>
        protected List<string> activeRoomCandidates = new List<string>(8);
        /// <summary>
        /// Scene object that InitRooms looks up by name.
        /// </summary>
        public static readonly string roomsRootObjectName = "_Rooms";

        /// <summary>
        /// Room views keyed by setup-data name, or by GameObject name when a room has no conductor;
        /// a duplicate key makes Dictionary.Add throw in Awake.
        /// </summary>
        protected Dictionary<string, IRoomView> rooms;
        protected WallFloorTextures wallFloorTextures;

        /// <summary>
        /// Last total of style points shown on the HUD; -1 means none shown yet, so the next
        /// UpdateStyle sets the values directly instead of tweening.
        /// </summary>
        protected int wasStylePoints = -1;
        /// <summary>
        /// Last fit-point count shown; -1 makes UpdateFitPoints show the next count directly.
        /// </summary>
        protected int wasFitPoints = -1;

        /// <summary>
        /// These three are raised from every room's floor pointer events through the private
        /// handlers at the end of the class.
        /// </summary>
        public event FloorPointerClickEvent onFloorPointerClick;
        public event FloorPointerDownEvent onFloorPointerDown;
        public event FloorPointerUpEvent onFloorPointerUp;

        /// <summary>
        /// Raised only after SetSize has resized a known room.
        /// </summary>
        public event RoomResizedEvent onRoomResizedEvent;
        public event RoomDeactivatedEvent onRoomDeactivatedEvent;
        public event RoomActivatedEvent onRoomActivatedEvent;

        #region IClubInteractionProvider

        IDictionary<string, IRoomView> IClubInteractionProvider.rooms
        {
            get { return rooms; }
        }

        IRoomView IClubInteractionProvider.activeRoom
        {
            // An empty name gives null without a lookup; GetRoom also gives null for unknown
            // names.
            get { return _activeRoomName != string.Empty ? GetRoom(_activeRoomName) : null; }
        }

        string IClubInteractionProvider.activeRoomName
        {
            get { return _activeRoomName; }
        }

        bool IClubInteractionProvider.isInEditMode
        {
            get { return logic.isEditMode; }
        }

        #endregion

        #region IPresentationClub

        /// <summary>
        /// Runs when logic attaches and needs rooms already built by Awake. Rooms with a conductor
        /// are switched off and registered, so no room is active until logic sends an activation
        /// event. Rooms without a conductor are left as they are and are not registered.
        /// </summary>
        [BindBridgeSubscribe]
        protected void Subscribe(ILogicClub logicClub)
        {
            logic = logicClub;
            List<IRoomSetupDataInfo> roomsInfo = new List<IRoomSetupDataInfo>(rooms.Count);

            // Getting rooms configs.
            foreach (IRoomView room in rooms.Values)
            {
                if (room.roomConductor != null)
                {
                    roomsInfo.Add(room.roomConductor.roomSetupDataInfo);

                    // Set rooms to inactive.
                    room.SetActiveState(false);
                }
            }

            // Register rooms info on logic, so logic will have links between rooms names and room types.
            logic.RegisterRooms(roomsInfo);
        }

        [BindBridgeUnsubscribe]
        protected void Unsubscribe(ILogicClub logicClub)
        {
            // After this, members that read logic, such as isInEditMode, UpdateStyle and
            // UpdateFitPoints, have no logic to query.
            logic = null;
        }

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Builds the rooms dictionary that Subscribe, Start and every room lookup rely on.
        /// </summary>
        protected void Awake()
        {
            // Cache WallFloorTexture's prefab component.
            wallFloorTextures = wallFloorTexturesPrefab.GetComponent<WallFloorTextures>();

            // Getting all rooms in the scene.
            IRoomView[] roomViews = InitRooms();
            rooms = new Dictionary<string, IRoomView>(roomViews.Length);
            
            foreach (IRoomView roomView in roomViews)
            {
                // For example, a room whose conductor setup is named "Gym" is stored under "Gym"
                // whatever its GameObject is called.
                string name = roomView.roomConductor != null ? roomView.roomConductor.roomSetupDataInfo.name : roomView.roomObject.name;
                rooms.Add(name, roomView);
            }
        }

        protected void Start()
        {
            // The same three handlers are removed in OnDestroy.
            foreach (IRoomView room in rooms.Values)
            {
                room.floorPointerClickEvent += OnFloorPointerClick;
                room.floorPointerDownEvent += OnFloorPointerDown;
                room.floorPointerUpEvent += OnFloorPointerUp;
            }

            // Reset so the first HUD update after start shows the values at once rather than
            // tweening from an old number.
            wasStylePoints = -1;
            wasFitPoints = -1;
        }

        protected void OnDestroy()
        {
            foreach (IRoomView room in rooms.Values)
            {
                room.floorPointerClickEvent -= OnFloorPointerClick;
                room.floorPointerDownEvent -= OnFloorPointerDown;
                room.floorPointerUpEvent -= OnFloorPointerUp;
            }
        }

        #endregion

        #region IPresentationClub

        /// <summary>
        /// Unknown room names are ignored silently, and listeners hear of a resize only when a view
        /// was actually resized.
        /// </summary>
        void IPresentationClub.SetSize(string roomName, int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate)
        {
            if (rooms.ContainsKey(roomName))
            {
                rooms[roomName].SetNewSize(expandLevel, newSize, unlockedBlocks, animate);
                // Notifying all listeners about newly applied size.
                if (onRoomResizedEvent != null)
                {
                    onRoomResizedEvent(roomName, newSize);
                }
            }
        }

        /// <summary>
        /// roomName is not used; an index counts as a floor when it is inside the texture table and
        /// that entry has a floor sprite, so with a table of 3 entries, idx 3 gives false.
        /// </summary>
        bool IPresentationClub.IsIdxFloor(string roomName, int idx)
        {
            if (wallFloorTextures.array.Length > idx)
            {
                WallFloorTextures.WallFloor wallFloor = wallFloorTextures.array[idx];
                if (wallFloor.floor != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as IsIdxFloor, against the entry's wall sprite.
        /// </summary>
        bool IPresentationClub.IsIdxWall(string roomName, int idx)
        {
            if (wallFloorTextures.array.Length > idx)
            {
                WallFloorTextures.WallFloor wallFloor = wallFloorTextures.array[idx];
                if (wallFloor.wall != null) return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing for an unknown room or an index past the table; otherwise passes the
        /// entry's wall sprite to the view as it is, so IsIdxWall can be used to check it first.
        /// </summary>
        void IPresentationClub.SetWall(string roomName, int idx)
        {
            if (rooms.ContainsKey(roomName))
            {
                if (wallFloorTextures.array.Length > idx)
                {
                    WallFloorTextures.WallFloor wallFloor = wallFloorTextures.array[idx];
                    rooms[roomName].SetWallsSprite(wallFloor.wall);
                }
            }
        }

        /// <summary>
        /// Mirrors SetWall for the floor sprite.
        /// </summary>
        void IPresentationClub.SetFloor(string roomName, int idx)
        {
            if (rooms.ContainsKey(roomName))
            {
                if (wallFloorTextures.array.Length > idx)
                {
                    WallFloorTextures.WallFloor wallFloor = wallFloorTextures.array[idx];
                    rooms[roomName].SetFloorSprite(wallFloor.floor);
                }
            }
        }

        /// <summary>
        /// Empty hooks that subclasses can override to show a gym unlock message with a timer or a
        /// cost.
        /// </summary>
        public virtual void ShowGymUnlockMessage(string title, string message, string roomname, TimerFloat timer)
        {
        }

        public virtual void ShowGymUnlockMessage(string title, string message, string roomName, Data.Cost cost)
        {
        }

        #endregion

        public IRoomView GetRoom(string roomName)
        {
            IRoomView room;
            rooms.TryGetValue(roomName, out room);
            return room;
        }

        /// <summary>
        /// Returns the first room whose conductor's room type matches, or null; it reads the
        /// conductor of each room it checks, so those rooms need one.
        /// </summary>
        public IRoomView GetRoomOfType(RoomType roomType)
        {
            return rooms.Values.Where(room => room.roomConductor.roomSetupDataInfo.roomType == roomType).FirstOrDefault();
        }

        /// <summary>
        /// Returns false for unknown names; otherwise starts the view's transition and returns
        /// true.
        /// </summary>
        public bool TransitionToRoomRequest(string roomName)
        {
            IRoomView room;
            if (rooms.TryGetValue(roomName, out room))
            {
                room.StartTransitionToRoom();
                return true;
            }

            return false;
        }

        public void OnEquipmentChanged()
        {
            UpdateStyle();
        }

        /// <summary>
        /// The style readout is shown only while the Club-type room is active and the player's
        /// level has reached that room's first expand level. When the total changed since it was
        /// last shown, a one-second LeanTween from the old total to the new one drives the HUD. The
        /// integer part of the tweened value picks the level, and the fractional part smooths the
        /// progress bar. Otherwise the values are set directly.
        /// </summary>
        public void UpdateStyle()
        {
            string roomName = logic.GetRoomNameOfType(RoomType.Club);
            gui.hud.styleVisible = logic.activeRoomName == roomName && playerProfileInteractionProvider.level >= logic.roomCapacity.GetFirstExpandLevel(roomName);
            if (logic.activeRoomName == roomName)
            {
                int styleLevel = logic.roomCapacity.GetTotalStylePoints(roomName);
                if (wasStylePoints >= 0 && wasStylePoints != styleLevel)
                {
                    LeanTween.value(gameObject, (float value) =>
                     {
                         int stylePointsCount = logic.roomCapacity.GetNormalStylePoints(roomName, (int)value);
                         int maxStylePointsCount = logic.roomCapacity.GetNormalStylePointsMax(roomName, (int)value);
                         gui.hud.stylePoints = stylePointsCount + "/" + maxStylePointsCount;

                         // If the value is 12.4 and the normal points for 12 are 3 of 5, progress
                         // is (12.4 - 12 + 3) / 5 = 0.68.
                         float normalStyleLevel = (value - (int)value + stylePointsCount) / maxStylePointsCount;
                         gui.hud.styleProgress = normalStyleLevel;
                         gui.hud.styleCapacity = logic.roomCapacity.GetStyleLevel((int)value);
                     }, wasStylePoints, styleLevel, 1);
                }
                else
                {
                    // First display or unchanged total: level, count and progress are set without
                    // animation.
                    gui.hud.styleCapacity = logic.roomCapacity.GetStyleLevel(logic.roomCapacity.GetTotalStylePoints(roomName));
                    int stylePointsCount = logic.roomCapacity.GetNormalStylePoints(roomName);
                    int maxStylePointsCount = logic.roomCapacity.GetNormalStylePointsMax(roomName);
                    float normalStyleLevel = (float)stylePointsCount / maxStylePointsCount;
                    gui.hud.stylePoints = stylePointsCount + "/" + maxStylePointsCount;
                    gui.hud.styleProgress = normalStyleLevel;
                }

                // Updated only while the Club room is active, so a change made elsewhere animates
                // from the last seen total when the player returns.
                wasStylePoints = styleLevel;
            }
        }

        /// <summary>
        /// Fit points are shown only while the SportClub-type room is active. The first call after
        /// a reset shows the count directly. Later changes tween the HUD counter from the old count
        /// to the new one over one second, cutting each step to an int.
        /// </summary>
        public void UpdateFitPoints()
        {
            gui.hud.fitPointsVisible = logic.activeRoomName == clubInteractionProvider.GetRoomOfType(RoomType.SportClub).roomConductor.roomSetupDataInfo.name;
            int fitPoints = logic.GetPlayerFitPointsCount();

            if (wasFitPoints < 0)
            {
                wasFitPoints = fitPoints;
                gui.hud.fitPointsCount = fitPoints;
            }
            else if (fitPoints != wasFitPoints)
            {
                LeanTween.value(gameObject, (float v) =>
                {
                    gui.hud.fitPointsCount = (int)v;
                }, wasFitPoints, fitPoints, 1);

                // Stored when the tween starts, not when it ends, so a further change tweens from
                // this target.
                wasFitPoints = fitPoints;
            }
        }

        #region EventHandlers

        /// <summary>
        /// Clears the active name before switching off the view, then tells listeners; unknown
        /// names are ignored and the active name stays as it was.
        /// </summary>
        [BindBridgeEvent("onRoomDeactivatedEvent")]
        protected virtual void OnRoomDeactivatedEvent(string roomName)
        {
            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                // Disabling view.
                _activeRoomName = string.Empty;
                roomView.SetActiveState(false);

                // Notiffying all subscribers on event.
                if (onRoomDeactivatedEvent != null) onRoomDeactivatedEvent(roomName);
            }
        }

        /// <summary>
        /// If another room is still active, this only logs a warning; the new room takes over the
        /// active name, and the old view is not switched off here.
        /// </summary>
        [BindBridgeEvent("onRoomActivatedEvent")]
        protected virtual void OnRoomActivatedEvent(string roomName)
        {
            if (_activeRoomName != string.Empty && _activeRoomName != roomName)
            {
                Debug.LogWarningFormat("Trying to activate room while another room is still active (old room: {0}, new room: {1})!", _activeRoomName, roomName);
            }

            IRoomView roomView;
            if (rooms.TryGetValue(roomName, out roomView))
            {
                if (!activeRoomCandidates.Contains(roomName)) activeRoomCandidates.Add(roomName);
                // UpdateStyle and UpdateFitPoints compare against logic.activeRoomName, so they do
                // not depend on _activeRoomName, which is set after them.
                UpdateStyle();
                UpdateFitPoints();
                _activeRoomName = roomName;
                roomView.SetActiveState(true);

                // Notiffying all subscribers on event.
                if (onRoomActivatedEvent != null) onRoomActivatedEvent(roomName);
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Returns null when the root object or its GameObjectsArray is missing or empty; an entry
        /// without an IRoomView component leaves a null slot.
        /// </summary>
        protected static IRoomView[] InitRooms()
        {
            IRoomView[] rooms = null;

            GameObject roomsObject = GameObject.Find(roomsRootObjectName);
            if (roomsObject != null)
            {
                GameObjectsArray roomsArray = roomsObject.GetComponent<GameObjectsArray>();
                if (roomsArray != null && roomsArray.array.Length > 0)
                {
                    rooms = new IRoomView[roomsArray.array.Length];
                    for (int i = 0; i < roomsArray.array.Length; i++)
                    {
                        IRoomView roomView = roomsArray.array[i].GetComponent<IRoomView>();
                        rooms[i] = roomView;
                    }
                }
            }

            return rooms;
        }


        #endregion

        #region Room Events

        /// <summary>
        /// Each handler passes the pointer data and the room name on unchanged to this facade's own
        /// event.
        /// </summary>
        private void OnFloorPointerClick(PointerEventData pointerEventData, string roomName)
        {
            if (onFloorPointerClick != null) onFloorPointerClick(pointerEventData, roomName);
        }

        private void OnFloorPointerDown(PointerEventData pointerEventData, string roomName)
        {
            if (onFloorPointerDown != null) onFloorPointerDown(pointerEventData, roomName);
        }

        private void OnFloorPointerUp(PointerEventData pointerEventData, string roomName)
        {
            if (onFloorPointerUp != null) onFloorPointerUp(pointerEventData, roomName);
        }

        #endregion
    }
}
