using System.Collections.Generic;
using Data.Room;
using UnityEngine.EventSystems;
using View.Rooms;

namespace Presentation.Providers
{
    public delegate void RoomActivatedEvent(string roomName);
    public delegate void RoomDeactivatedEvent(string roomName);
    public delegate void RoomResizedEvent(string roomName, RoomCoordinates newSize);

    public delegate void FloorPointerClickEvent(PointerEventData eventData, string roomName);
    public delegate void FloorPointerDownEvent(PointerEventData eventData, string roomName);
    public delegate void FloorPointerUpEvent(PointerEventData eventData, string roomName);

    /// <summary>
    /// The club presenter as other presenters see it: the room views by name, the active room, edit
    /// mode, and the room and floor events.
    /// </summary>
    public interface IClubInteractionProvider
    {
        IDictionary<string, IRoomView> rooms { get; }
        IRoomView activeRoom { get; }
        string activeRoomName { get; }
        bool isInEditMode { get; }

        event RoomActivatedEvent onRoomActivatedEvent;
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
        event FloorPointerClickEvent onFloorPointerClick;

        IRoomView GetRoom(string roomName);
        IRoomView GetRoomOfType(RoomType roomType);
    }
}
