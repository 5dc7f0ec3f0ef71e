using Data.Room;

namespace Logic.Rooms
{
    /// <summary>
    /// Sent when a room's size is set: after loading and after each expand or unlock.
    /// </summary>
    public class RoomSizeUpdatedEvent : global::Core.EventSystem.StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>
    {
        public delegate void Delegate(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupData);
    }
}
