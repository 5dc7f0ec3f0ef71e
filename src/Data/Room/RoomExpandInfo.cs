/*
 * One row of the room expansion table: a cost, four resource amounts, style gain, duration, unlock
 * level and width and height growth. Each field carries the name of its table column. Rows are
 * identified by the nested Key, which combines an expand level with a room name and is built
 * through CreateKey.
 */
using Data;
using System;
using Core;

namespace Data.Room
{
	public class RoomExpandInfo
	{
		[FileSystem.CSVName("Cost")]
		public int cost;
		[FileSystem.CSVName("Resource1")]
		public int resource1;
		[FileSystem.CSVName("Resource2")]
		public int resource2;
		[FileSystem.CSVName("Resource3")]
		public int resource3;
		[FileSystem.CSVName("Resource4")]
		public int resource4;
		[FileSystem.CSVName("Add Style")]
		public int addStyle;
		[FileSystem.CSVName("Duration")]
		public TimeSpan duration;
		[FileSystem.CSVName("Unlock Level")]
		public int unlockLevel;
		[FileSystem.CSVName("Expand Width")]
		public int expandWidth;
		[FileSystem.CSVName("Expand Height")]
		public int expandHeight;

		public RoomExpandInfo()
		{
		}

        public static Key CreateKey(int expandLevel, string roomName)
        {
            return new Key(expandLevel, roomName);
        }

        /// <summary>
        /// Identifies a row by expand level plus room name. Its Equals, == and hash all use those
        /// same two fields, so it works as a dictionary key.
        /// </summary>
        public struct Key
        {
            [FileSystem.CSVName("Expand Level")]
            public int expandLevel;
            [FileSystem.CSVName("Room Name")]
            public string roomName;

            public Key(int expandLevel, string roomName)
            {
                this.expandLevel = expandLevel;
                this.roomName = roomName;
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Key))
                    return false;
                Key p = (Key)obj;
                return p == this;
            }

            public override string ToString()
            {
                // Formats the key as "level:name"; for example, level 2 and room "Club" give
                // "2:Club".
                return string.Format("{0}:{1}", expandLevel, roomName);
            }

            public override int GetHashCode()
            {
                // roomName must be non-null here, because its GetHashCode is called directly.
                return expandLevel.GetHashCode() ^ roomName.GetHashCode();
            }

            public static bool operator ==(Key p1, Key p2)
            {
                // The room name comparison is ordinal and case-sensitive.
                return p1.expandLevel == p2.expandLevel && p1.roomName == p2.roomName;
            }

            public static bool operator !=(Key p1, Key p2)
            {
                return p1.expandLevel != p2.expandLevel || p1.roomName != p2.roomName;
            }
        }
	}
}
