using UnityEngine.Events;
using UnityEngine.EventSystems;
using View.UI.Base;

namespace View.UI
{
    /// <summary>
    /// A stored resource (parts "icon", "count", "delete"). Pressing it asks for its hint,
    /// letting go ends the hint.
    /// </summary>
    public class StorageViewItem : UIBaseViewListItem, IPointerDownHandler, IPointerUpHandler
    {
        public UnityEvent<StorageViewItem> startHint = new UnityEvent<StorageViewItem>();
        public UnityEvent<StorageViewItem> endHint = new UnityEvent<StorageViewItem>();

        public void OnPointerDown(PointerEventData eventData)
        {
            startHint.Invoke(this);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            endHint.Invoke(this);
        }
    }
}
