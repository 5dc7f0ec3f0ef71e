using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using View.Rooms;
using View.UI.OverheadUI;

namespace View.Actors
{
    /// <summary>
    /// A thing shown in a room that the player can tap: a character or a piece of equipment.
    /// </summary>
    public interface IActor
    {
        int id { get; }

        GameObject gameObject { get; }

        Vector3 position { get; }

        RoomConductor roomConductor { get; }

        /// <summary>
        /// Raised with the actor's id when the actor is tapped.
        /// </summary>
        UnityEvent<int, PointerEventData> pointerClickEvent { get; }

        /// <summary>
        /// The icon shown above the actor, or null.
        /// </summary>
        OverheadIcon overheadUIIcon { get; }

        void SetOverheadUIIcon<T>(OverheadIconInstanceHolder<T> iconHolder, bool show = false) where T : OverheadIcon;

        void RemoveOverheadUIIcon();

        void SetSelection(bool selected);

        void SetDisplayMode(DisplayMode displayMode);

        void Destroy();
    }
}
