using System;

namespace Data.Room
{
    /// <summary>
    /// A cell position (or a size in cells) on a room's grid. Compared by value; null equals only
    /// null.
    /// </summary>
    [Serializable]
    public class RoomCoordinates
    {
        public int x;
        public int y;

        public RoomCoordinates()
        {
        }

        public RoomCoordinates(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// A new instance on each read, so changing it changes nothing shared.
        /// </summary>
        public static RoomCoordinates zero { get { return new RoomCoordinates(0, 0); } }

        public static RoomCoordinates one { get { return new RoomCoordinates(1, 1); } }

        /// <summary>
        /// True when 0 &lt;= x &lt; max.x and 0 &lt;= y &lt; max.y.
        /// </summary>
        public bool IsInConstraints(RoomCoordinates max)
        {
            return x >= 0 && x < max.x && y >= 0 && y < max.y;
        }

        public override bool Equals(object obj)
        {
            RoomCoordinates other = obj as RoomCoordinates;
            return !ReferenceEquals(other, null) && other.x == x && other.y == y;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 16);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }

        public static bool operator ==(RoomCoordinates a, RoomCoordinates b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(b, null);
            return a.Equals(b);
        }

        public static bool operator !=(RoomCoordinates a, RoomCoordinates b)
        {
            return !(a == b);
        }

        public static RoomCoordinates operator +(RoomCoordinates a, RoomCoordinates b)
        {
            return new RoomCoordinates(a.x + b.x, a.y + b.y);
        }

        public static RoomCoordinates operator -(RoomCoordinates a, RoomCoordinates b)
        {
            return new RoomCoordinates(a.x - b.x, a.y - b.y);
        }
    }
}
