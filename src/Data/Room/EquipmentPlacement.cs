/*
 * Value type for where a piece of equipment sits: a grid position plus a heading counted in
 * quarter turns. GetShiftRotated turns a local offset around the Y axis by the heading times 90
 * degrees. Equality and hashing use both the position and the heading.
 */
using UnityEngine;
using System;

namespace Data.Room
{
    [Serializable]
    public struct EquipmentPlacement
    {
        #region fields
        public RoomCoordinates position;
        public int heading;
        #endregion

        #region constructors
        public EquipmentPlacement(RoomCoordinates position, int heading)
        {
            this.position = position;
            this.heading = heading;
        }

        public EquipmentPlacement(int x, int y, int heading)
        {
            position = new RoomCoordinates(x, y);
            this.heading = heading;
        }

        /// <summary>
        /// Without a heading argument, the piece faces heading 0.
        /// </summary>
        public EquipmentPlacement(int x, int y)
        {
            position = new RoomCoordinates(x, y);
            heading = 0;
        }
        #endregion

        /// <summary>
        /// Rotates a local offset into the placed orientation. For example, heading 1 turns (0,0,1)
        /// by 90 degrees about Y to about (1,0,0), and heading 2 flips it to about (0,0,-1).
        /// </summary>
        public Vector3 GetShiftRotated(Vector3 shift)
        {
            // A zero offset returns early with no rotation work.
            if (shift == Vector3.zero)
                return Vector3.zero;
            var rot = Quaternion.Euler(0f, heading * 90f, 0f);
            return rot * shift;
        }

        #region overrides
        public override bool Equals(object obj)
        {
            if (!(obj is EquipmentPlacement))
                return false;
            EquipmentPlacement p = (EquipmentPlacement)obj;
            return p == this;
        }

        public override int GetHashCode()
        {
            // Equal placements always hash the same because the hash uses the same two fields that
            // == compares.
            return position.GetHashCode() ^ heading.GetHashCode();
        }

        public override string ToString()
        {
            return String.Format("{0} ({1})", position, heading);
        }
        #endregion

        #region operators
        public static bool operator ==(EquipmentPlacement p1, EquipmentPlacement p2)
        {
            return p1.position == p2.position && p1.heading == p2.heading;
        }

        public static bool operator !=(EquipmentPlacement p1, EquipmentPlacement p2)
        {
            return p1.position != p2.position || p1.heading != p2.heading;
        }
        #endregion
    }

}
