/*
 * Value type that describes where a character should go. The target can be room coordinates
 * (optionally with a heading), a named zone, a piece of equipment (optionally with an exercise
 * tier), or another character (optionally with a distance). One private int holds the heading, the
 * equipment id or the character id, depending on the mode. The typed accessors return an invalid
 * id or -1 when the mode does not match. Equality and hashing compare mode, zone name,
 * coordinates, that shared int and the tier, but not distance.
 */
using UnityEngine;
using System;
using Data.Estate;
using Data.Person;

namespace Data.Room
{
    [Serializable]
    public struct CharacterDestination
    {
        /// <summary>
        /// Coordinates is the zero value, so default(CharacterDestination) is a Coordinates
        /// destination at default RoomCoordinates with heading 0.
        /// </summary>
        public enum Mode
        {
            Coordinates,
            Zone,
            Equipment,
            Character
        }

        #region static/const
        public static string wholeRoom { get { return "_room"; } }
        #endregion

        private Mode mode_;
        private RoomCoordinates coordinates_;
        private string zoneName_;
        /// <summary>
        /// Holds the heading in degrees (truncated) in Coordinates mode, the equipment id in
        /// Equipment mode and the person id in Character mode. It stays 0 in Zone mode.
        /// </summary>
        private int intMultiValue_;
        private int exerciseTier_;

        public Mode mode { get { return mode_; } }
        public RoomCoordinates coordinates { get { return coordinates_; } }
        public string zoneName { get { return zoneName_; } }
        public int equipmentId { get { return mode != Mode.Equipment ? EquipmentData.InvalidId : intMultiValue_; } }
        public int characterId { get { return mode != Mode.Character ? PersonData.InvalidId : intMultiValue_; } }
        public int exerciseTier { get { return mode != Mode.Equipment ? -1 : exerciseTier_; } }
        /// <summary>
        /// Returns the shared int whatever the mode, so it carries a heading only for destinations
        /// built with the coordinates-and-heading constructor.
        /// </summary>
        public float heading { get { return intMultiValue_; } }
        /// <summary>
        /// Set only by the person-and-distance constructor. It plays no part in ==, Equals or
        /// GetHashCode.
        /// </summary>
        public float distance { get; private set; }

        public CharacterDestination(string waypointName)
        {
            mode_ = Mode.Zone;
            zoneName_ = waypointName;
            coordinates_ = new RoomCoordinates();
            intMultiValue_ = 0;
            exerciseTier_ = -1;
            distance = 0;
        }

        public CharacterDestination(RoomCoordinates coordinates)
        {
            mode_ = Mode.Coordinates;
            zoneName_ = null;
            coordinates_ = coordinates;
            intMultiValue_ = 0;
            exerciseTier_ = -1;
            distance = 0;
        }

        /// <summary>
        /// The heading is cast to int, which truncates toward zero; for example, 89.9 degrees is
        /// stored as 89.
        /// </summary>
        public CharacterDestination(RoomCoordinates coordinates, float headingDegrees)
        {
            mode_ = Mode.Coordinates;
            zoneName_ = null;
            coordinates_ = coordinates;
            intMultiValue_ = (int)headingDegrees;
            exerciseTier_ = -1;
            distance = 0;
        }

        /// <summary>
        /// Only the id is kept from equipmentInfo, and the tier defaults to -1 when none is given.
        /// </summary>
        public CharacterDestination(Data.Estate.Info.IEquipmentInfo equipmentInfo, int exerciseTier = -1)
        {
            mode_ = Mode.Equipment;
            zoneName_ = null;
            coordinates_ = new RoomCoordinates();
            intMultiValue_ = equipmentInfo.id;
            exerciseTier_ = exerciseTier;
            distance = 0;
        }

        public CharacterDestination(Data.Person.Info.IPersonInfo personInfo)
        {
            mode_ = Mode.Character;
            zoneName_ = null;
            coordinates_ = new RoomCoordinates();
            intMultiValue_ = personInfo.id;
            exerciseTier_ = -1;
            distance = 0;
        }

        public CharacterDestination(Data.Person.Info.IPersonInfo personInfo, float distance)
        {
            mode_ = Mode.Character;
            zoneName_ = null;
            coordinates_ = new RoomCoordinates();
            intMultiValue_ = personInfo.id;
            exerciseTier_ = -1;
            this.distance = distance;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CharacterDestination))
                return false;
            CharacterDestination p = (CharacterDestination)obj;
            // Delegates to ==, so a boxed destination equals another only when every compared
            // field matches.
            return p == this;
        }

        public override int GetHashCode()
        {
            // Hashes exactly the fields that == compares, so equal destinations always give equal
            // hashes.
            return mode_.GetHashCode() ^ (zoneName_ != null ? zoneName_.GetHashCode() : 0) ^ coordinates_.GetHashCode() ^ intMultiValue_.GetHashCode() ^ exerciseTier_.GetHashCode();
        }

        public static bool operator ==(CharacterDestination p1, CharacterDestination p2)
        {
            return p1.mode == p2.mode && p1.zoneName_ == p2.zoneName_ && p1.coordinates_ == p2.coordinates_ && p1.intMultiValue_ == p2.intMultiValue_ && p1.exerciseTier_ == p2.exerciseTier_;
        }

        public static bool operator !=(CharacterDestination p1, CharacterDestination p2)
        {
            // Field-by-field negation of ==, so it always gives the opposite result.
            return p1.mode != p2.mode || p1.zoneName_ != p2.zoneName_ || p1.coordinates_ != p2.coordinates_  || p1.intMultiValue_ != p2.intMultiValue_ || p1.exerciseTier_ != p2.exerciseTier_;
        }

    }



}
