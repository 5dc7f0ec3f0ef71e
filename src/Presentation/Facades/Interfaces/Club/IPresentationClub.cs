using Data.Room;

namespace Presentation.Facades.Interfaces.Club
{
    /// <summary>
    /// The club presenter as the club logic calls it: room sizes, and wall and floor looks.
    /// </summary>
    public interface IPresentationClub
    {
        void SetSize(string roomName, int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate);
        bool IsIdxFloor(string roomName, int idx);
        bool IsIdxWall(string roomName, int idx);
        void SetWall(string roomName, int idx);
        void SetFloor(string roomName, int idx);
    }
}
