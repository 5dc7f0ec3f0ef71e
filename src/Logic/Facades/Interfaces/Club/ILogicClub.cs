/*
 * Lists what the club presenter needs from the logic side: room registration and activation, room
 * sizes and expansion by stage, and unlocking rooms through a timer. Every room is addressed by
 * its name.
 */
using System.Collections.Generic;
using Data;
using Data.Room;
using Logic.Rooms;

namespace Logic.Facades.Interfaces.Club
{
    /// <summary>
    /// What the club presenter reads and calls; its presenter binds the logic component's room
    /// events by name.
    /// </summary>
    public interface ILogicClub
    {
        string activeRoomName { get; }
        bool isEditMode { get; }
        bool isAnyTutorialRunning { get; }
        RoomCapacity roomCapacity { get; }

        void RegisterRooms(List<IRoomSetupDataInfo> roomsInfo);
        bool ActivateRoomRequest(string roomName);
        void DeactivateRoomRequest(string roomName);

        string GetRoomNameOfType(RoomType roomType);
        int GetRoomExpandStage(string roomName);
        int GetRoomSizeInCells(string roomName);
        /// <summary>
        /// The same size query, for a given expand stage rather than the room's current one.
        /// </summary>
        int GetRoomSizeInCells(string roomName, int expandStage);
        int GetPlayerFitPointsCount();

        int GetNextExpandUnlockLevel(string roomName);
        int GetExpandUnlockLevel(string roomName, int expandStage);
        Cost GetExpandCost(string roomName);
        /// <summary>
        /// Expansion is checked separately along each axis, and TryExpandRequest then picks a block
        /// by index.
        /// </summary>
        bool CanExpandX(string roomName);
        bool CanExpandY(string roomName);
        bool TryExpandRequest(string roomName, int blockIndex);

        global::Core.Timer.TimerFloat GetUnlockTimer(string roomName);
        bool TryUnlockRequest(string roomName);
        bool CompleteUnlockRequest(string roomName);
    }
}
