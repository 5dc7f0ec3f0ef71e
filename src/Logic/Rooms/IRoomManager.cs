using Data.Room;
using Logic.Shop;

namespace Logic.Rooms
{
    /// <summary>
    /// The rooms of the club as the logic side uses them.
    /// </summary>
    public interface IRoomManager
    {
        string activeRoomName { get; }
        RoomCapacity roomCapacity { get; }
        IShopPurchaseProtocol purchaseProtocol { get; }

        /// <summary>
        /// Name of the first registered room of that type; null when there is none.
        /// </summary>
        string GetRoomNameOfType(RoomType roomType);
        int GetRoomExpandStage(string roomName);
        /// <summary>
        /// The room's present size in cells; null for an unknown room.
        /// </summary>
        RoomCoordinates GetRoomSize(string roomName);
        bool IsRoomAtInitialSize(string roomName);
        /// <summary>
        /// The running unlock timer of the room, or null when no unlock is under way.
        /// </summary>
        global::Core.Timer.TimerFloat GetUnlockTimer(string roomName);
        /// <summary>
        /// Player level that unlocks the room's next expand stage; -1 when there is none.
        /// </summary>
        int GetNextExpandUnlockLevel(string roomName);
    }
}
