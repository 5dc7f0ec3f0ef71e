using System;
using UnityEngine;

using Data;
using Data.Room;
using InspectorHelpers;

namespace View.Rooms
{
	/// <summary>
	/// Conversions and math related services.
	/// Converts Vector3/Vector2 coords to/from Room.RoomCoordinates.
	/// </summary>
	[Serializable]
	public struct CoordsMapper
	{
		/// <summary>
		/// Fallback cell size, used by Update when cellSize is zero or negative.
		/// </summary>
		public static readonly float defaultCellSize = 0.1f;
		[Range( 0.01f, 10f )]
		public float cellSize;
		public bool flipX;
		public bool flipY;
		/// <summary>
		/// Cached scale vectors filled by Update; all conversions read these, so Update must run
		/// before the first conversion or every result is zero.
		/// </summary>
		Vector3 roomCoordsScale;
		Vector2 roomCoordsScale2;
		Vector3 invRoomCoordsScale;
		Vector2 invRoomCoordsScale2;

		/// <summary>
		/// Updates the mapper internal values.
		/// </summary>
		/// <param name="force">If set to <c>true</c> forces mapper cache update.</param>
		public void Update( bool force )
		{
			// A non-positive size would give a zero or mirrored scale, so it is replaced with the
			// default before the cache is built.
			if ( cellSize <= 0 ) cellSize = defaultCellSize;
			
			// A zero scale means the cache was never built, so the first call rebuilds it even
			// without force. After changing cellSize or the flips, call with force or the old
			// scale stays.
			if ( force || roomCoordsScale == Vector3.zero )
			{
				// World x and z map to grid x and y; a flip negates that axis. Y stays 1 so height
				// passes through unchanged. Example: cellSize 0.1 with flipY gives (0.1, 1, -0.1).
				roomCoordsScale = new Vector3( cellSize * ( ( !flipX ) ? 1 : -1 ), 1f, cellSize * ( ( !flipY ) ? 1 : -1 ) );
				roomCoordsScale2 = new Vector2( roomCoordsScale.x, roomCoordsScale.z );
				// The zero guards keep a zero component at zero instead of infinity. With cellSize
				// 0.1 the inverse is 10 per axis.
				invRoomCoordsScale = new Vector3(
					roomCoordsScale.x == 0 ? 0 : 1 / roomCoordsScale.x,
					roomCoordsScale.y == 0 ? 0 : 1 / roomCoordsScale.y,
					roomCoordsScale.z == 0 ? 0 : 1 / roomCoordsScale.z );
				// The 2D variants use the x and z components, so a Vector2 here holds (x, z) of
				// the ground plane, not (x, y).
				invRoomCoordsScale2 = new Vector2( invRoomCoordsScale.x, invRoomCoordsScale.z );
			}
		}
		
		/// <summary>
		/// Converts position from decimeters to meters.
		/// </summary>
		/// <returns>The position in meters.</returns>
		/// <param name="posInLogicScale">Position.</param>
		public Vector3 ConvertPositionFromLogic( Vector3 posInLogicScale )
		{
			return Vector3.Scale( posInLogicScale, roomCoordsScale );
		}
		
		/// <summary>
		/// Converts position from decimeters to meters.
		/// </summary>
		/// <returns>The position in meters.</returns>
		/// <param name="posInLogicScale">Position.</param>
		public Vector2 ConvertPositionFromLogic( Vector2 posInLogicScale )
		{
			return Vector2.Scale( posInLogicScale, roomCoordsScale2 );
		}
		
		/// <summary>
		/// Converts position from meters to decimeters.
		/// </summary>
		/// <returns>The position in decimeters.</returns>
		/// <param name="posInWorldScale">Position.</param>
		public Vector3 ConvertPositionToLogic( Vector3 posInWorldScale )
		{
			return Vector3.Scale( posInWorldScale, invRoomCoordsScale );
		}
		
		/// <summary>
		/// Converts position from meters to decimeters.
		/// </summary>
		/// <returns>The position in decimeters.</returns>
		/// <param name="posInWorldScale">Position.</param>
		public Vector2 ConvertPositionToLogic( Vector2 posInWorldScale )
		{
			return Vector2.Scale( posInWorldScale, invRoomCoordsScale2 );
		}
		
		/// <summary>
		/// Converts the position to room coordinates.
		/// </summary>
		/// <returns>The position to room coordinates.</returns>
		/// <param name="localPosInWorldScale">Local position in world scale.</param>
		public RoomCoordinates ConvertPositionToRoomCoordinates( Vector2 localPosInWorldScale )
		{
			Vector2 v = Vector2.Scale( invRoomCoordsScale2, localPosInWorldScale );
			// Floor picks the cell that contains the point, so negative positions go to the lower
			// cell: -0.05 m at cellSize 0.1 is -0.5 and gives cell -1, not 0.
			return new RoomCoordinates( Mathf.FloorToInt( v.x ), Mathf.FloorToInt( v.y ) );
		}
		
		/// <summary>
		/// Rounds to the nearest grid line instead of taking the containing cell; Mathf.RoundToInt
		/// rounds exact halves to even.
		/// </summary>
		public RoomCoordinates ConvertPositionToRoomCoordinatesRounded( Vector2 localPosInWorldScale )
		{
			Vector2 v = Vector2.Scale( invRoomCoordsScale2, localPosInWorldScale );
			return new RoomCoordinates( Mathf.RoundToInt( v.x ), Mathf.RoundToInt( v.y ) );
		}
		
		/// <summary>
		/// Converts the position to room coordinates.
		/// </summary>
		/// <returns>The position to room coordinates.</returns>
		/// <param name="localPosInWorldScale">Local position in world scale.</param>
		public RoomCoordinates ConvertPositionToRoomCoordinates( Vector3 localPosInWorldScale )
		{
			Vector3 v = Vector3.Scale( invRoomCoordsScale, localPosInWorldScale );
			// The world z axis becomes the grid y coordinate.
			return new RoomCoordinates( Mathf.FloorToInt( v.x ), Mathf.FloorToInt( v.z ) );
		}
		
		public RoomCoordinates ConvertPositionToRoomCoordinatesRounded( Vector3 localPosInWorldScale )
		{
			Vector3 v = Vector3.Scale( invRoomCoordsScale, localPosInWorldScale );
			return new RoomCoordinates( Mathf.RoundToInt( v.x ), Mathf.RoundToInt( v.z ) );
		}
		
		/// <summary>
		/// Converts the oriented position to room coordinates.
		/// </summary>
		/// <returns>The to room coordinates.</returns>
		/// <param name="localPosInWorldScale">Local position in world scale (meters).</param>
		/// <param name="orientedSize">Oriented size.</param>
		public RoomCoordinates AlignPositionToRoomCoordinates( Vector2 localPosInWorldScale, RoomCoordinates orientedSize )
		{
			Vector2 v = Vector2.Scale( invRoomCoordsScale2, localPosInWorldScale );
			// Half the oriented size is subtracted so the point is taken as the item's center and
			// the result is its lower corner cell. Example: 1.0 m at cellSize 0.1 with size 3
			// gives floor(10 - 1.5) = 8.
			return new RoomCoordinates( Mathf.FloorToInt( v.x - orientedSize.x * 0.5f ), Mathf.FloorToInt( v.y - orientedSize.y * 0.5f ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinates( Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift )
		{
			Vector2 v = Vector2.Scale( invRoomCoordsScale2, localPosInWorldScale );
			// Shift is in cell units and uses x and z, matching the ground-plane mapping; it is
			// subtracted here and added back in AlignPositionFromRoomCoordinates.
			return new RoomCoordinates( Mathf.FloorToInt( v.x - orientedSize.x * 0.5f - shift.x ), Mathf.FloorToInt( v.y - orientedSize.y * 0.5f - shift.z ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinatesRounded( Vector2 localPosInWorldScale, RoomCoordinates orientedSize )
		{
			Vector2 v = Vector2.Scale( invRoomCoordsScale2, localPosInWorldScale );
			return new RoomCoordinates( Mathf.RoundToInt( v.x - orientedSize.x * 0.5f ), Mathf.RoundToInt( v.y - orientedSize.y * 0.5f ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinatesRounded( Vector2 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift )
		{
			Vector2 v = Vector2.Scale( invRoomCoordsScale2, localPosInWorldScale );
			return new RoomCoordinates( Mathf.RoundToInt( v.x - orientedSize.x * 0.5f - shift.x ), Mathf.RoundToInt( v.y - orientedSize.y * 0.5f - shift.z ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinates( Vector3 localPosInWorldScale, RoomCoordinates orientedSize )
		{
			Vector3 v = Vector3.Scale( invRoomCoordsScale, localPosInWorldScale );
			return new RoomCoordinates( Mathf.FloorToInt( v.x - orientedSize.x * 0.5f ), Mathf.FloorToInt( v.z - orientedSize.y * 0.5f ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinates( Vector3 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift )
		{
			Vector3 v = Vector3.Scale( invRoomCoordsScale, localPosInWorldScale );
			return new RoomCoordinates( Mathf.FloorToInt( v.x - orientedSize.x * 0.5f - shift.x ), Mathf.FloorToInt( v.z - orientedSize.y * 0.5f - shift.z ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinatesRounded( Vector3 localPosInWorldScale, RoomCoordinates orientedSize )
		{
			Vector3 v = Vector3.Scale( invRoomCoordsScale, localPosInWorldScale );
			return new RoomCoordinates( Mathf.RoundToInt( v.x - orientedSize.x * 0.5f ), Mathf.RoundToInt( v.z - orientedSize.y * 0.5f ) );
		}
		
		public RoomCoordinates AlignPositionToRoomCoordinatesRounded( Vector3 localPosInWorldScale, RoomCoordinates orientedSize, Vector3 shift )
		{
			Vector3 v = Vector3.Scale( invRoomCoordsScale, localPosInWorldScale );
			return new RoomCoordinates( Mathf.RoundToInt( v.x - orientedSize.x * 0.5f - shift.x ), Mathf.RoundToInt( v.z - orientedSize.y * 0.5f - shift.z ) );
		}
		
		/// <summary>
		/// Converts room coordinates to world scale coordinates.
		/// </summary>
		/// <returns>The position in world scale.</returns>
		/// <param name="cellCoords">Cell coords.</param>
		public Vector3 ConvertPositionFromRoomCoordinates( RoomCoordinates cellCoords )
		{
			// Returns the world position of the cell's corner, with height 0.
			return Vector3.Scale( roomCoordsScale, new Vector3( cellCoords.x, 0f, cellCoords.y ) );
		}
		
		public Vector2 ConvertPosition2DFromRoomCoordinates( RoomCoordinates cellCoords )
		{
			return Vector2.Scale( roomCoordsScale2, new Vector2( cellCoords.x, cellCoords.y ) );
		}
		
		/// <summary>
		/// Inverse of AlignPositionToRoomCoordinates: corner cell plus half the size gives the item
		/// center. Example: cell 8, size 3, cellSize 0.1 gives 0.95 m.
		/// </summary>
		public Vector3 AlignPositionFromCellCoordinates( RoomCoordinates cellCoords, RoomCoordinates orientedSize )
		{
			return Vector3.Scale( roomCoordsScale, new Vector3( cellCoords.x + orientedSize.x * 0.5f, 0f, cellCoords.y + orientedSize.y * 0.5f ) );
		}
		
		public Vector3 AlignPositionFromRoomCoordinates( RoomCoordinates cellCoords, RoomCoordinates orientedSize, Vector3 shift )
		{
			// Shift.y is multiplied by the y scale of 1, so it becomes the world height unchanged.
			return Vector3.Scale( roomCoordsScale, new Vector3( cellCoords.x + orientedSize.x * 0.5f + shift.x, shift.y, cellCoords.y + orientedSize.y * 0.5f + shift.z ) );
		}
	}
}
