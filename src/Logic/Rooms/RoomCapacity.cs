using System.Linq;
using Data;
using Data.Room;

namespace Logic.Rooms
{
    /// <summary>
    /// Style of a room and what it gives: the style points of the equipment standing in the room
    /// plus the points each expand stage adds, and the style level (from the clubStyle table)
    /// that sets how many visitors the room takes.
    /// </summary>
    public class RoomCapacity
    {
        readonly RoomManager roomManager;

        public RoomCapacity(RoomManager roomManager)
        {
            this.roomManager = roomManager;
        }

        StyleCapacity[] levels
        {
            get { return DataTables.instance.styleCapacity.OrderBy(s => s.stylePoints).ToArray(); }
        }

        /// <summary>
        /// Style points of the equipment in the room that counts for style, plus the expand
        /// stage points.
        /// </summary>
        public int GetTotalStylePoints(string roomName)
        {
            var equipmentPoints = 0;
            var equipmentManager = roomManager.equipmentManager;
            if (equipmentManager != null && equipmentManager.equipment != null)
            {
                equipmentPoints = equipmentManager.equipment.Values
                    .Where(e => e.data.roomName == roomName && e.data.affectsStyle)
                    .Sum(e => e.data.estateType.style);
            }

            return equipmentPoints + GetTotalExpandStylePoints(roomName);
        }

        /// <summary>
        /// Style points added by the expand stages the room has reached.
        /// </summary>
        public int GetTotalExpandStylePoints(string roomName)
        {
            var result = 0;
            var stage = roomManager.GetRoomExpandStage(roomName);
            for (var s = 1; s <= stage; s++)
            {
                var info = roomManager.GetExpandInfo(roomName, s);
                if (info != null)
                    result += info.addStyle;
            }
            return result;
        }

        /// <summary>
        /// Style points the room's next expand stage would add; 0 when there is none.
        /// </summary>
        public int GetStylePointsNextExpandLevel(string roomName)
        {
            var info = roomManager.GetExpandInfo(roomName, roomManager.GetRoomExpandStage(roomName) + 1);
            return info != null ? info.addStyle : 0;
        }

        /// <summary>
        /// Player level at which the room's first expand stage unlocks; -1 when it has none.
        /// </summary>
        public int GetFirstExpandLevel(string roomName)
        {
            var info = roomManager.GetExpandInfo(roomName, 1);
            return info != null ? info.unlockLevel : -1;
        }

        /// <summary>
        /// Style level reached with that many points: the level of the highest clubStyle row whose
        /// points are reached, 0 below the first row.
        /// </summary>
        public int GetStyleLevel(int stylePoints)
        {
            var row = GetRow(stylePoints);
            return row != null ? row.level : 0;
        }

        /// <summary>
        /// How many visitors the room takes at its present style.
        /// </summary>
        public int GetStyleCapacity(string roomName)
        {
            var row = GetRow(GetTotalStylePoints(roomName));
            return row != null ? row.capacity : 0;
        }

        /// <summary>
        /// Style level at which the next visitor place opens: that of the first row above the
        /// points; at the top the present level.
        /// </summary>
        public int GetStyleLevelForNextVisitor(int stylePoints, string roomName)
        {
            var next = levels.FirstOrDefault(s => s.stylePoints > stylePoints);
            return next != null ? next.level : GetStyleLevel(stylePoints);
        }

        public int GetNormalStylePoints(string roomName)
        {
            return GetNormalStylePoints(roomName, GetTotalStylePoints(roomName));
        }

        /// <summary>
        /// Points gathered inside the present style level (above its row's points).
        /// </summary>
        public int GetNormalStylePoints(string roomName, int stylePoints)
        {
            var row = GetRow(stylePoints);
            return stylePoints - (row != null ? row.stylePoints : 0);
        }

        public int GetNormalStylePointsMax(string roomName)
        {
            return GetNormalStylePointsMax(roomName, GetTotalStylePoints(roomName));
        }

        /// <summary>
        /// Points the present style level spans up to the next one. At the top level the bar is
        /// full: the points gathered past it (at least 1).
        /// </summary>
        public int GetNormalStylePointsMax(string roomName, int stylePoints)
        {
            var row = GetRow(stylePoints);
            var from = row != null ? row.stylePoints : 0;
            var next = levels.FirstOrDefault(s => s.stylePoints > stylePoints);
            if (next != null)
                return next.stylePoints - from;
            return System.Math.Max(1, stylePoints - from);
        }

        StyleCapacity GetRow(int stylePoints)
        {
            return levels.LastOrDefault(s => s.stylePoints <= stylePoints);
        }
    }
}
