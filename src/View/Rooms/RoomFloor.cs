using UnityEngine;
using UnityEngine.EventSystems;

namespace View.Rooms
{
    /// <summary>
    /// Marks a floor of a room: taps on it become the room's floor events. The room view enables it
    /// only while the room is active; a disabled floor lets the tap through to the room.
    /// </summary>
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Rooms/Room Floor")]
    public class RoomFloor : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        RoomView roomView
        {
            get { return GetComponentInParent<RoomView>(); }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            RoomView room = roomView;
            if (room != null)
            {
                room.OnFloorPointerClick(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RoomView room = roomView;
            if (room != null)
            {
                room.OnFloorPointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            RoomView room = roomView;
            if (room != null)
            {
                room.OnFloorPointerUp(eventData);
            }
        }
    }
}
