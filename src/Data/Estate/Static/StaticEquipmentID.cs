/*
 * Identifies a predefined piece of equipment by its room name and equipment name, and compares two
 * IDs by value.
 */
namespace Data.Estate.Static
{
    public struct StaticEquipmentID
    {
        public string roomName;
        public string name;

        public StaticEquipmentID(string roomName, string name)
        {
            this.roomName = roomName;
            this.name = name;
        }

        /// <summary>
        /// Equals defers to ==, which needs both the room and the name strings to match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is StaticEquipmentID)) return false;

            StaticEquipmentID s = (StaticEquipmentID) obj;
            return s == this;
        }

        /// <summary>
        /// Both strings must be non-null here; EquipmentData.staticEquipmentId swaps a null name
        /// for an empty string.
        /// </summary>
        public override int GetHashCode()
        {
            return roomName.GetHashCode() ^ name.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}: '{1}'", roomName, name);
        }

        public static bool operator ==(StaticEquipmentID p1, StaticEquipmentID p2)
        {
            return (p1.roomName == p2.roomName) && (p1.name == p2.name);
        }

        public static bool operator !=(StaticEquipmentID p1, StaticEquipmentID p2)
        {
            return (p1.roomName != p2.roomName) || (p1.name != p2.name);
        }
    }
}
