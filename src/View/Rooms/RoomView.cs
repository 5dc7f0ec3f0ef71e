using System;
using APIExtensions;
using Data.Room;
using Presentation.Providers;
using UnityEngine;
using UnityEngine.EventSystems;
using View.Actors;
using View.CameraHelpers;
using View.UI;
using View.UI.OverheadUI;
using Holder = View.UI.OverheadUI.Components.SingleActionIcon.Holder;
using Random = UnityEngine.Random;

namespace View.Rooms
{
    /// <summary>
    /// A room of the club. The room asks to become the active room when the point the main camera
    /// looks at comes inside its current area, and asks to stop being it when that point leaves;
    /// a tap on an inactive room (on anything under it without its own handler, floors included)
    /// asks whether it may be entered and takes the camera in. An inactive room hides its actors;
    /// an active room passes taps on its floors (RoomFloor) on as floor events. The zones come from
    /// the RoomConductor; "_room" is the whole room. The expand icons, when their prefabs are set,
    /// show over the "icon_attachment" child by the expand availability, and a tap on them starts
    /// the expand.
    /// </summary>
    [RequireComponent(typeof(RoomConductor))]
    [AddComponentMenu("Kingdom/View/Rooms/Room View")]
    [DisallowMultipleComponent]
    public class RoomView : MonoBehaviour, IRoomView, IPointerClickHandler
    {
        public static readonly string roomRoofTag = "RoomRoof";
        public static readonly string roomWallTag = "RoomWall";
        public static readonly string roomFloorTag = "RoomFloor";
        public static readonly string iconAttachmentObjectName = "icon_attachment";

        [Header("Expand overhead icons")]
        public Holder expandOverheadIcon;
        public Holder expandPendingOverheadIcon;

        RoomConductor conductor;
        GUIRoot cachedGui;
        float expandAvailableTime;
        bool cameraInside;

        public event FloorPointerClickEvent floorPointerClickEvent;
        public event FloorPointerDownEvent floorPointerDownEvent;
        public event FloorPointerUpEvent floorPointerUpEvent;
        public event Action<string> activateRoomRequest;
        public event Action<string> deactivateRoomRequest;
        public event Func<string, bool> transitionToRoomCheckRequest;
        public event Action<string, int> roomUnlockRequest;
        public event Action<string, int> startExpandRequest;
        public event Func<string, bool> prepareToExpandRequest;
        public event Action onCannotExpand;

        public RoomConductor roomConductor
        {
            get
            {
                if (conductor == null)
                {
                    conductor = GetComponent<RoomConductor>();
                }
                return conductor;
            }
        }

        public GameObject roomObject
        {
            get { return roomConductor != null && roomConductor.roomObject != null ? roomConductor.roomObject : gameObject; }
        }

        public string roomName
        {
            get { return roomConductor != null ? roomConductor.roomSetupDataInfo.name : name; }
        }

        public bool isActivated { get; private set; }

        public int expandLevel { get; private set; }

        public ExpandAvailabilityState expandAvailabilityState { get; private set; }

        public DisplayMode actorsDisplayMode
        {
            get { return isActivated ? DisplayMode.Visible : DisplayMode.Hidden; }
        }

        /// <summary>
        /// Where the camera looks when it comes into the room: the centre of the room.
        /// </summary>
        public virtual Vector3 homeFocusPosition
        {
            get
            {
                Vector3 center;
                GetZoneCenter(CharacterDestination.wholeRoom, out center);
                return center;
            }
        }

        protected GUIRoot gui
        {
            get
            {
                if (cachedGui == null)
                {
                    cachedGui = "_GUIRoot".FindComponent<GUIRoot>();
                }
                return cachedGui;
            }
        }

        protected void Awake()
        {
            conductor = GetComponent<RoomConductor>();
        }

        protected void Start()
        {
            CreateExpandIcon(expandOverheadIcon);
            CreateExpandIcon(expandPendingOverheadIcon);
            UpdateActiveRoomToggles(isActivated);
            UpdateExpandIcons();
        }

        void Update()
        {
            UpdateCameraPresence();
            if (expandAvailabilityState == ExpandAvailabilityState.ExpandPending)
            {
                UpdateExpandIcons();
            }
        }

        #region IRoomView

        public virtual void SetNewSize(int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate)
        {
            this.expandLevel = expandLevel;
            if (newSize != null && roomConductor != null)
            {
                roomConductor.roomSize = newSize;
            }
            UpdateExpandIcons();
        }

        public virtual void SetActiveState(bool state)
        {
            isActivated = state;
            UpdateActiveRoomToggles(state);
            UpdateExpandIcons();
        }

        public virtual void SetWallsSprite(Sprite sprite)
        {
            SetTaggedSprites(roomWallTag, sprite);
        }

        public virtual void SetFloorSprite(Sprite sprite)
        {
            SetTaggedSprites(roomFloorTag, sprite);
        }

        public void SetExpandAvailableState(ExpandAvailabilityState state, float availableInSeconds)
        {
            expandAvailabilityState = state;
            expandAvailableTime = Time.realtimeSinceStartup + availableInSeconds;
            UpdateExpandIcons();
        }

        /// <summary>
        /// Asks whether the room may be entered; if so, takes the camera into it (the room asks to
        /// be activated when the camera arrives, or at once when the camera is already there or
        /// there is no camera controller).
        /// </summary>
        public void StartTransitionToRoom()
        {
            if (transitionToRoomCheckRequest != null && !transitionToRoomCheckRequest(roomName))
            {
                // A room not unlocked yet asks for its unlock instead.
                if (expandLevel == 0)
                {
                    RequestUnlock();
                }
                return;
            }
            if (!isActivated && (cameraController == null || IsCameraLookingInside()) && activateRoomRequest != null)
            {
                activateRoomRequest(roomName);
            }
            TransitionCameraTo(homeFocusPosition);
        }

        public virtual void TransitionToUnlockedRoom(int initialExpandStage)
        {
            TransitionCameraTo(homeFocusPosition);
        }

        /// <summary>
        /// With an expand available, asks to prepare for it and then to start it; otherwise tells
        /// that the room cannot grow.
        /// </summary>
        public virtual void StartExpand()
        {
            if (expandAvailabilityState == ExpandAvailabilityState.ExpandAvailable)
            {
                if (SendPrepareToExpandRequest())
                {
                    RequestStartExpand(-1);
                }
            }
            else
            {
                OnCannotExpand();
            }
        }

        public virtual bool CheckForExpandStart(bool canExpandX, bool canExpandY, int blockIndex)
        {
            return canExpandX || canExpandY;
        }

        public virtual void ExpandEnded()
        {
            UpdateExpandIcons();
        }

        /// <summary>
        /// The expand was bought: the expand mode ends.
        /// </summary>
        public void UpdateExpand()
        {
            ExpandEnded();
        }

        #endregion

        #region Zones

        public virtual bool GetZoneCenter(string zoneName, out Vector3 position)
        {
            Vector3 localPosition;
            if (GetZoneCenterLocal(zoneName, out localPosition))
            {
                position = roomObject.transform.TransformPoint(localPosition);
                return true;
            }
            position = Vector3.zero;
            return false;
        }

        public virtual bool GetZoneCenterLocal(string zoneName, out Vector3 position)
        {
            if (roomConductor != null)
            {
                if (zoneName == CharacterDestination.wholeRoom)
                {
                    position = roomConductor.coordsMapper.AlignPositionFromCellCoordinates(RoomCoordinates.zero, roomConductor.roomSize);
                    return true;
                }
                RoomConductor.Zone zone;
                if (roomConductor.TryGetZone(zoneName, out zone))
                {
                    position = roomConductor.coordsMapper.AlignPositionFromCellCoordinates(zone.origin, zone.size);
                    return true;
                }
            }
            position = Vector3.zero;
            return false;
        }

        public virtual bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position)
        {
            Quaternion rotation;
            return GenerateRandomPointInsideZone(zoneName, out position, out rotation);
        }

        public virtual bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition)
        {
            Quaternion rotation;
            return GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out rotation);
        }

        public virtual bool GenerateRandomPointInsideZone(string zoneName, out Vector3 position, out Quaternion rotation)
        {
            Vector3 localPosition;
            Quaternion localRotation;
            if (GenerateRandomLocalPointInsideZone(zoneName, out localPosition, out localRotation))
            {
                Transform room = roomObject.transform;
                position = room.TransformPoint(localPosition);
                rotation = room.rotation * localRotation;
                return true;
            }
            position = Vector3.zero;
            rotation = Quaternion.identity;
            return false;
        }

        /// <summary>
        /// A random cell of the zone (of the open cells for "_room"), with the zone's heading (a
        /// random one for "_room").
        /// </summary>
        public virtual bool GenerateRandomLocalPointInsideZone(string zoneName, out Vector3 localPosition, out Quaternion rotation)
        {
            if (roomConductor != null)
            {
                RoomCoordinates cell;
                if (zoneName == CharacterDestination.wholeRoom)
                {
                    if (GenerateRandomOpenCell(out cell))
                    {
                        localPosition = roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(cell);
                        rotation = Quaternion.AngleAxis(Random.Range(0f, 360f - Mathf.Epsilon), Vector3.up);
                        return true;
                    }
                }
                else
                {
                    RoomConductor.Zone zone;
                    if (roomConductor.TryGetZone(zoneName, out zone))
                    {
                        cell = new RoomCoordinates(zone.origin.x + Random.Range(0, Math.Max(zone.size.x, 1)), zone.origin.y + Random.Range(0, Math.Max(zone.size.y, 1)));
                        localPosition = roomConductor.coordsMapper.ConvertPositionFromRoomCoordinates(cell);
                        rotation = Quaternion.AngleAxis(zone.heading, Vector3.up);
                        return true;
                    }
                }
            }
            localPosition = Vector3.zero;
            rotation = Quaternion.identity;
            return false;
        }

        /// <summary>
        /// The open place nearest to the middle of the room.
        /// </summary>
        public virtual EquipmentPlacement FindFreeSpaceForEquipment(RoomCoordinates size)
        {
            RoomCoordinates roomSize = roomConductor.roomSize;
            return roomConductor.FindFreeSpace(new RoomCoordinates((roomSize.x - size.x) / 2, (roomSize.y - size.y) / 2), size);
        }

        bool GenerateRandomOpenCell(out RoomCoordinates cell)
        {
            RoomCoordinates size = roomConductor.roomSize;
            if (size.x > 0 && size.y > 0)
            {
                for (int attempt = 0; attempt < 32; attempt++)
                {
                    int x = Random.Range(0, size.x);
                    int y = Random.Range(0, size.y);
                    if (roomConductor.IsCellOpen(x, y))
                    {
                        cell = new RoomCoordinates(x, y);
                        return true;
                    }
                }
                for (int x = 0; x < size.x; x++)
                {
                    for (int y = 0; y < size.y; y++)
                    {
                        if (roomConductor.IsCellOpen(x, y))
                        {
                            cell = new RoomCoordinates(x, y);
                            return true;
                        }
                    }
                }
            }
            cell = RoomCoordinates.zero;
            return false;
        }

        #endregion

        #region Requests

        protected bool SendPrepareToExpandRequest()
        {
            return prepareToExpandRequest != null && prepareToExpandRequest(roomName);
        }

        protected void OnCannotExpand()
        {
            if (onCannotExpand != null)
            {
                onCannotExpand();
            }
        }

        protected void RequestStartExpand(int blockIndex)
        {
            if (startExpandRequest != null)
            {
                startExpandRequest(roomName, blockIndex);
            }
        }

        /// <summary>
        /// Asks to unlock the next expand stage.
        /// </summary>
        protected void RequestUnlock()
        {
            if (roomUnlockRequest != null)
            {
                roomUnlockRequest(roomName, -1);
            }
        }

        protected void TransitionCameraTo(Vector3 position)
        {
            CameraController controller = cameraController;
            if (controller != null)
            {
                controller.AutoMoveTo(position.x, position.z, null);
            }
        }

        #endregion

        #region Pointer events

        /// <summary>
        /// A tap on the room outside its floors, or on any part of it while it is inactive.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isActivated)
            {
                StartTransitionToRoom();
            }
        }

        internal void OnFloorPointerClick(PointerEventData eventData)
        {
            if (floorPointerClickEvent != null)
            {
                floorPointerClickEvent(eventData, roomName);
            }
        }

        internal void OnFloorPointerDown(PointerEventData eventData)
        {
            if (floorPointerDownEvent != null)
            {
                floorPointerDownEvent(eventData, roomName);
            }
        }

        internal void OnFloorPointerUp(PointerEventData eventData)
        {
            if (floorPointerUpEvent != null)
            {
                floorPointerUpEvent(eventData, roomName);
            }
        }

        #endregion

        /// <summary>
        /// Switches what depends on the room being active: its floors take taps only while it is.
        /// </summary>
        protected virtual void UpdateActiveRoomToggles(bool state)
        {
            foreach (RoomFloor floor in GetComponentsInChildren<RoomFloor>(true))
            {
                floor.enabled = state;
            }
        }

        static CameraController cameraController
        {
            get
            {
                Camera camera = Camera.main;
                return camera != null ? camera.GetComponent<CameraController>() : null;
            }
        }

        /// <summary>
        /// True when the point the camera looks at lies on a cell of the room's current area.
        /// </summary>
        bool IsCameraLookingInside()
        {
            CameraController controller = cameraController;
            if (controller == null || roomConductor == null)
            {
                return false;
            }
            Vector3 localLookAt = roomObject.transform.InverseTransformPoint(controller.GetLookAtPoint());
            RoomCoordinates cell = roomConductor.coordsMapper.ConvertPositionToRoomCoordinates(localLookAt);
            // A block grid room spans all its blocks, locked ones too: the expand takes the camera to them.
            IRoomSetupDataInfo setup = roomConductor.roomSetupDataInfo;
            RoomCoordinates size = setup.roomExpandMode == RoomExpandMode.BlockGrid
                ? new RoomCoordinates(setup.maxSizeInBlocks.x * setup.blockSize, setup.maxSizeInBlocks.y * setup.blockSize) : roomConductor.roomSize;
            return cell.x >= 0 && cell.y >= 0 && cell.x < size.x && cell.y < size.y;
        }

        /// <summary>
        /// Asks to activate the room when the camera's look-at point comes in, to deactivate it when
        /// the point goes out; changes are taken only once someone listens.
        /// </summary>
        void UpdateCameraPresence()
        {
            if (activateRoomRequest == null && deactivateRoomRequest == null)
            {
                return;
            }
            bool inside = IsCameraLookingInside();
            if (inside == cameraInside)
            {
                return;
            }
            cameraInside = inside;
            if (inside)
            {
                if (activateRoomRequest != null)
                {
                    activateRoomRequest(roomName);
                }
            }
            else if (deactivateRoomRequest != null)
            {
                deactivateRoomRequest(roomName);
            }
        }

        void SetTaggedSprites(string tag, Sprite sprite)
        {
            if (sprite == null)
            {
                return;
            }
            foreach (TiledSpriteRenderer tiledSprite in transform.GetComponentsInChildsForObjectsWithTag<TiledSpriteRenderer>(tag, 8))
            {
                tiledSprite.sprite = sprite;
                tiledSprite.UpdateAll();
            }
        }

        void CreateExpandIcon(Holder holder)
        {
            if (holder == null || holder.prefab == null)
            {
                return;
            }
            holder.Instantiate(this);
            holder.instance.onClick.AddListener(StartExpand);
            Transform attachment = transform.FindChild(iconAttachmentObjectName);
            holder.icon.worldPositionProvider = new DynamicWorldPositionProvider(attachment != null ? attachment : transform, isActivated || expandLevel == 0);
            holder.icon.visible = false;
        }

        /// <summary>
        /// Shows the expand icon while an expand is available or complete, the pending icon (with
        /// the time left) while it waits.
        /// </summary>
        void UpdateExpandIcons()
        {
            ExpandAvailabilityState state = expandAvailabilityState;
            if (expandOverheadIcon != null && expandOverheadIcon.icon != null)
            {
                bool show = state == ExpandAvailabilityState.ExpandAvailable || state == ExpandAvailabilityState.ExpandComplete;
                if (show && (!expandOverheadIcon.icon.visible || expandOverheadIcon.instance.state != state.ToString()))
                {
                    expandOverheadIcon.instance.SetData(state.ToString(), Resources.Load<Sprite>("UI/Overhead/" + state), state.ToString());
                }
                expandOverheadIcon.icon.visible = show;
            }
            if (expandPendingOverheadIcon != null && expandPendingOverheadIcon.icon != null)
            {
                bool show = state == ExpandAvailabilityState.ExpandPending;
                if (show)
                {
                    int secondsLeft = Mathf.Max(0, Mathf.CeilToInt(expandAvailableTime - Time.realtimeSinceStartup));
                    string label = string.Format("{0} {1}:{2:00}", state, secondsLeft / 60, secondsLeft % 60);
                    if (expandPendingOverheadIcon.instance.label != label)
                    {
                        expandPendingOverheadIcon.instance.SetData(state.ToString(), Resources.Load<Sprite>("UI/Overhead/" + state), label);
                    }
                }
                expandPendingOverheadIcon.icon.visible = show;
            }
        }
    }
}
