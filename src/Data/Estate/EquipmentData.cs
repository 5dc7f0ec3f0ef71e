/*
 * Holds the saved state of one piece of estate equipment: its catalog type, room, lifecycle state,
 * occupant, health and upgrade level. All three constructors set the same defaults: Idle,
 * editable, no occupant and no assembly end time. The static-equipment constructor also copies
 * placement and editability from a StaticEquipmentInfo, and can start the item Locked. The boolean
 * properties derive what may be done with the item only from state, editable, estateType and
 * staticEquipmentName, so a state change made elsewhere changes their answers at once.
 */
using Core;
using Data.Estate.Static;
using Data.Person;
using Data.Room;
using Newtonsoft.Json;
using System;

namespace Data.Estate
{
    /// <summary>
    /// Only members tagged JsonProperty are written to or read from save data; the computed
    /// properties below are derived again after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EquipmentData
    {
        public static readonly int InvalidId = -1;
        /// <summary>
        /// Health given to equipment built from static data, and to equipment restored from JSON
        /// before its saved health is applied.
        /// </summary>
        public static readonly int equipmentDefaultInitialHP = 100;
        public static readonly int equipmentDefaultMinHP = 80;
        public static readonly int equipmentDefaultMaxHP = 120;

        [JsonProperty]
        public int id;
        [JsonProperty]
        public EstateType estateType;
        [JsonProperty]
        public EquipmentPlacement placement;
        [JsonProperty]
        public EquipmentState state;
        [JsonProperty]
        public string roomName;
        [JsonProperty]
        public string staticEquipmentName;
        [JsonProperty]
        public bool editable;
        /// <summary>
        /// Holds PersonData.InvalidId when nobody uses the equipment; isOccupied tests exactly
        /// that.
        /// </summary>
        [JsonProperty]
        public int occupantCharacterId;
        /// <summary>
        /// Stays DateTime.MinValue until an assembly end time is set.
        /// </summary>
        [JsonProperty]
        public DateTime assemblyEndTime;
        [JsonProperty]
        public int health;
        [JsonProperty]
        public int upgradeLevel;

        /// <summary>
        /// placement is not assigned here, so it keeps its enum default until it is set elsewhere.
        /// </summary>
        public EquipmentData(int id, EstateType estateType, string roomName, int initialHP)
        {
            this.id = id;
            this.estateType = estateType;
            this.roomName = roomName;
            this.health = initialHP;

            this.state = EquipmentState.Idle;
            this.staticEquipmentName = null;
            this.editable = true;
            occupantCharacterId = PersonData.InvalidId;

            this.assemblyEndTime = DateTime.MinValue;
        }

        /// <summary>
        /// Builds predefined room equipment: the room comes from the ID and health starts at
        /// equipmentDefaultInitialHP. An initiallyLocked flag replaces the Idle state set by the
        /// chained constructor.
        /// </summary>
        public EquipmentData(int id, EstateType estateType, StaticEquipmentID staticEquipmentId, StaticEquipmentInfo staticEquipmentInfo) : this(id, estateType, staticEquipmentId.roomName, equipmentDefaultInitialHP)
        {
            staticEquipmentName = staticEquipmentId.name;
            placement = staticEquipmentInfo.placement;
            editable = staticEquipmentInfo.isEditable;
            if (staticEquipmentInfo.initiallyLocked)
            {
                state = EquipmentState.Locked;
            }
        }

        /// <summary>
        /// Json.NET calls this first and then overwrites each saved field, so these values only
        /// remain for fields missing from the JSON.
        /// </summary>
        [JsonConstructor]
        protected EquipmentData()
        {
            id = PersonData.InvalidId;
            estateType = null;
            roomName = string.Empty;
            health = equipmentDefaultInitialHP;

            this.state = EquipmentState.Idle;
            this.staticEquipmentName = null;
            this.editable = true;
            occupantCharacterId = PersonData.InvalidId;

            this.assemblyEndTime = DateTime.MinValue;
        }

        public bool isOccupied
        {
            get { return occupantCharacterId != PersonData.InvalidId; }
        }
        /// <summary>
        /// Needs estateType to be set, and is true only for Idle items of the Training or
        /// ActiveDecor subtypes.
        /// </summary>
        public bool isUsable
        {
            get { return state == EquipmentState.Idle && (estateType.itemType == EstateType.Subtype.Training || estateType.itemType == EstateType.Subtype.ActiveDecor); }
        }
        /// <summary>
        /// WorkPending, for example, yields false here.
        /// </summary>
        public bool isSelectable
        {
            get { 
                return (state == EquipmentState.Idle || state == EquipmentState.Working || state == EquipmentState.Assembling
                || state == EquipmentState.AssemblyComplete || state == EquipmentState.Broken || state == EquipmentState.Repairing) 
                || state == EquipmentState.Locked; 
            }
        }
        /// <summary>
        /// Needs both the editable flag and an Idle or Working state, so a Broken or Locked item is
        /// not editable even when editable is true.
        /// </summary>
        public bool isEditable
        {
            get { return editable && (state == EquipmentState.Idle || state == EquipmentState.Working); }
        }

        /// <summary>
        /// Returns false for Locked, Assembling and AssemblyComplete items.
        /// </summary>
        public bool affectsStyle
        {
            get
            {
                return state == EquipmentState.Idle || state == EquipmentState.WorkPending || state == EquipmentState.Working
                    || state == EquipmentState.Broken || state == EquipmentState.Repairing;
            }
        }

        public bool isInDelivery
        {
            get { return state == EquipmentState.Assembling || state == EquipmentState.AssemblyComplete; }
        }
        /// <summary>
        /// Static equipment can never be sold or stored, whatever its editable flag says.
        /// </summary>
        public bool canSellOrStore
        {
            get { return editable && state == EquipmentState.Idle && !isStatic; }
        }

        /// <summary>
        /// Null and empty names both count as non-static.
        /// </summary>
        public bool isStatic
        {
            get { return staticEquipmentName != null && staticEquipmentName != string.Empty; }
        }

        public bool isBroken
        {
            get { return state == EquipmentState.Broken; }
        }

        public bool isRepairing
        {
            get { return state == EquipmentState.Repairing; }
        }

        public bool isInavailable
        {
            get { return (state == EquipmentState.Broken) || (state == EquipmentState.Repairing); }
        }

        public bool isLocked
        {
            get { return state == EquipmentState.Locked; }
        }

        /// <summary>
        /// Maps a null name to an empty string, so the ID can be hashed and compared; a non-static
        /// item in room R gives (R, empty).
        /// </summary>
        public StaticEquipmentID staticEquipmentId
        {
            get { return new StaticEquipmentID(roomName, staticEquipmentName == null ? string.Empty : staticEquipmentName); }
        }
    }
}
