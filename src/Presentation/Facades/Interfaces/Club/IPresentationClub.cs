using Core.Timer;
using Data;
using Data.Room;

namespace Presentation.Facades.Interfaces.Club
{
    /// <summary>
    /// The club presenter as the club logic calls it: room sizes, wall and floor looks, and the gym
    /// unlock message.
    /// </summary>
    public interface IPresentationClub
    {
        void SetSize(string roomName, int expandLevel, RoomCoordinates newSize, bool[] unlockedBlocks, bool animate);
        bool IsIdxFloor(string roomName, int idx);
        bool IsIdxWall(string roomName, int idx);
        void SetWall(string roomName, int idx);
        void SetFloor(string roomName, int idx);
        void ShowGymUnlockMessage(string title, string message, string roomName, TimerFloat timer);
        void ShowGymUnlockMessage(string title, string message, string roomName, Cost cost);
    }
}
