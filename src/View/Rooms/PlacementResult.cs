using UnityEngine;

namespace View.Rooms
{
	/// <summary>
	/// Outcome of trying to place an item on a room's floor and wall grids.
	/// </summary>
	public struct PlacementResult
	{
		public enum State
		{
			/// <summary>
			/// Nothing to place or mouse hovering outside the room. Ignore this result.
			/// </summary>
			NoOccupation = 0,
			/// <summary>
			/// Occupied by blocked area of the room or another WSI.
			/// </summary>
			Invalid = 1,
			/// <summary>
			/// Occupies floor only.
			/// </summary>
			OccupiesFloor = 2,
			/// <summary>
			/// Occupies wall only.
			/// </summary>
			OccupiesWall = 3,
			/// <summary>
			/// Occupies floor and wall.
			/// </summary>
			OccupiesFloorAndWall = 4,
		}

		public State state;
		/// <summary>
		/// Non-oriented position. The item hasn't rotated from its default state yet.
		/// </summary>
		public Data.Room.RoomCoordinates occupationMapPosition;
		/// <summary>
		/// Non-oriented size of the placement component.
		/// </summary>
		public Data.Room.RoomCoordinates occupationMapOrientedSize;
		/// <summary>
		/// Non-oriented position. The item hasn't rotated from its default state yet.
		/// </summary>
		public Data.Room.RoomCoordinates wallOccupationMapPosition;
		/// <summary>
		/// Non-oriented size of the placement component.
		/// </summary>
		public Data.Room.RoomCoordinates wallOccupationMapOrientedSize;

		/// <summary>
		/// True for NoOccupation as well, since only Invalid fails.
		/// </summary>
		public bool isValid { get { return state != State.Invalid; } }
		public bool hasOccupation
		{
			get
			{
				return
					state == State.OccupiesFloor ||
					state == State.OccupiesWall ||
					state == State.OccupiesFloorAndWall;
			}
		}
		
		public PlacementResult( State state )
		{
			this.state = state;
			occupationMapPosition = new Data.Room.RoomCoordinates();
			occupationMapOrientedSize = new Data.Room.RoomCoordinates();
			wallOccupationMapPosition = new Data.Room.RoomCoordinates();
			wallOccupationMapOrientedSize = new Data.Room.RoomCoordinates();
		}
		
		/// <summary>
		/// Resets only the state; positions and sizes keep their old values.
		/// </summary>
		public void Reset() { state = State.NoOccupation; }
		
		#region Equality Operators
		public override bool Equals( object obj )
		{
			if ( !( obj is PlacementResult ) ) return false;
			var other = (PlacementResult)obj;
			// Equality compares only state; two results at different positions are equal if their
			// state matches.
			return this == other;
		}
		public override int GetHashCode()
		{
			// The hash uses only state, as equality does.
			return state.GetHashCode();
		}
		public static bool operator ==( PlacementResult p1, PlacementResult p2 )
		{
			return ( p1.state == p2.state );
		}
		public static bool operator !=( PlacementResult p1, PlacementResult p2 )
		{
			return ( p1.state != p2.state );
		}
		#endregion
	}
}
