using Data.Room;

namespace View.Actors
{
    /// <summary>
    /// A character actor came to rest: its cell in the room and its heading (degrees about the
    /// vertical axis, relative to the room).
    /// </summary>
    public delegate void CharacterActorPositionUpdated(int id, RoomCoordinates position, float headingY);
}
