using System;
using Data.Room;
using UnityEngine;

namespace View.Rooms
{
    /// <summary>
    /// The layout of a room: its setup data (name, type, expand mode, sizes), the grid that maps
    /// room cells to positions under roomObject, the named zones characters go to, and which cells
    /// are closed (locked blocks). A cell (x, y) lies at local x * cellSize, z * cellSize (each
    /// mirrored when the mapper flips it).
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Room Conductor")]
    public class RoomConductor : MonoBehaviour
    {
        /// <summary>
        /// The room's fixed layout as the logic reads it.
        /// </summary>
        [Serializable]
        public class RoomSetupData : IRoomSetupDataInfo
        {
            public string name = string.Empty;
            public RoomType roomType;
            public RoomExpandMode roomExpandMode;
            public RoomCoordinates initialSizeInCells = new RoomCoordinates(10, 10);
            [Tooltip("Cells along each side of a block (block grid rooms).")]
            public int blockSize = 10;
            public RoomCoordinates maxSizeInBlocks = new RoomCoordinates(1, 1);

            string IRoomSetupDataInfo.name
            {
                get { return name; }
            }

            RoomType IRoomSetupDataInfo.roomType
            {
                get { return roomType; }
            }

            RoomExpandMode IRoomSetupDataInfo.roomExpandMode
            {
                get { return roomExpandMode; }
            }

            RoomCoordinates IRoomSetupDataInfo.initialSizeInCells
            {
                get { return initialSizeInCells; }
            }

            int IRoomSetupDataInfo.blockSize
            {
                get { return blockSize; }
            }

            RoomCoordinates IRoomSetupDataInfo.maxSizeInBlocks
            {
                get { return maxSizeInBlocks; }
            }
        }

        /// <summary>
        /// A named rectangle of cells (origin and size) where characters spawn, wait or leave;
        /// heading is the facing (degrees about the vertical axis, relative to the room) given with
        /// its points.
        /// </summary>
        [Serializable]
        public class Zone
        {
            public string name = string.Empty;
            public RoomCoordinates origin = new RoomCoordinates(0, 0);
            public RoomCoordinates size = new RoomCoordinates(1, 1);
            public float heading;
        }

        public RoomSetupData roomSetupDataInfo = new RoomSetupData();

        [Tooltip("The object room cells are laid out under; this object when not set.")]
        public GameObject roomObject;

        public Zone[] zones = new Zone[0];

        [SerializeField]
        CoordsMapper mapper;

        RoomCoordinates currentSize;
        bool[,] closedCells;

        /// <summary>
        /// Cell/position conversions of this room. Setting it refreshes the mapper's scale.
        /// </summary>
        public CoordsMapper coordsMapper
        {
            get
            {
                mapper.Update(false);
                return mapper;
            }
            set
            {
                mapper = value;
                mapper.Update(true);
            }
        }

        /// <summary>
        /// The room's size in cells now; its initial size until the room view sets another.
        /// </summary>
        public RoomCoordinates roomSize
        {
            get { return currentSize ?? roomSetupDataInfo.initialSizeInCells; }
            set { currentSize = value; }
        }

        void Awake()
        {
            if (roomObject == null)
            {
                roomObject = gameObject;
            }
            mapper.Update(true);
        }

        public bool TryGetZone(string zoneName, out Zone zone)
        {
            if (zones != null)
            {
                foreach (Zone z in zones)
                {
                    if (z != null && z.name == zoneName)
                    {
                        zone = z;
                        return true;
                    }
                }
            }
            zone = null;
            return false;
        }

        /// <summary>
        /// Opens every cell again.
        /// </summary>
        public void ResetUnlockedCellsMap()
        {
            closedCells = null;
        }

        /// <summary>
        /// Closes the cells of the rectangle (a locked block with its border): nothing is placed on
        /// them and no character is sent there.
        /// </summary>
        public void SetUnlockedCellsMap(RoomCoordinates origin, RoomCoordinates size)
        {
            RoomCoordinates area = GetMapArea();
            if (closedCells == null || closedCells.GetLength(0) != area.x || closedCells.GetLength(1) != area.y)
            {
                closedCells = new bool[Math.Max(area.x, 0), Math.Max(area.y, 0)];
            }
            for (int x = Math.Max(origin.x, 0); x < Math.Min(origin.x + size.x, area.x); x++)
            {
                for (int y = Math.Max(origin.y, 0); y < Math.Min(origin.y + size.y, area.y); y++)
                {
                    closedCells[x, y] = true;
                }
            }
        }

        /// <summary>
        /// True when the cell lies in the room and is not closed.
        /// </summary>
        public bool IsCellOpen(int x, int y)
        {
            RoomCoordinates size = roomSize;
            if (x < 0 || y < 0 || x >= size.x || y >= size.y)
            {
                return false;
            }
            return closedCells == null || x >= closedCells.GetLength(0) || y >= closedCells.GetLength(1) || !closedCells[x, y];
        }

        /// <summary>
        /// The open place for something of the given size (in cells) nearest to from, searched ring
        /// by ring around it; from itself (kept inside the room) when there is none.
        /// </summary>
        public EquipmentPlacement FindFreeSpace(RoomCoordinates from, RoomCoordinates size)
        {
            RoomCoordinates area = roomSize;
            int maxRing = Math.Max(area.x, area.y);
            for (int ring = 0; ring <= maxRing; ring++)
            {
                for (int dx = -ring; dx <= ring; dx++)
                {
                    for (int dy = -ring; dy <= ring; dy++)
                    {
                        if (Math.Max(Math.Abs(dx), Math.Abs(dy)) != ring)
                        {
                            continue;
                        }
                        int x = from.x + dx;
                        int y = from.y + dy;
                        if (IsAreaOpen(x, y, size))
                        {
                            return new EquipmentPlacement(x, y, 0);
                        }
                    }
                }
            }
            return new EquipmentPlacement(Mathf.Clamp(from.x, 0, Math.Max(area.x - size.x, 0)), Mathf.Clamp(from.y, 0, Math.Max(area.y - size.y, 0)), 0);
        }

        bool IsAreaOpen(int originX, int originY, RoomCoordinates size)
        {
            for (int x = originX; x < originX + size.x; x++)
            {
                for (int y = originY; y < originY + size.y; y++)
                {
                    if (!IsCellOpen(x, y))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The cells the closed map covers: the largest the room can grow to.
        /// </summary>
        RoomCoordinates GetMapArea()
        {
            RoomCoordinates size = roomSize;
            RoomCoordinates blocks = roomSetupDataInfo.maxSizeInBlocks;
            int blockSize = roomSetupDataInfo.blockSize;
            if (blocks != null && blockSize > 0)
            {
                return new RoomCoordinates(Math.Max(size.x, blocks.x * blockSize), Math.Max(size.y, blocks.y * blockSize));
            }
            return size;
        }
    }
}
