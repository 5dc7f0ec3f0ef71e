namespace Logic.Rooms
{
    /// <summary>
    /// Sent when the active room is left, with the name of that room.
    /// </summary>
    public class RoomDeactivatedEvent : global::Core.EventSystem.StaticEvent<RoomDeactivatedEvent.Delegate, string>
    {
        public delegate void Delegate(string roomName);
    }
}
