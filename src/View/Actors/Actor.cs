using Presentation.Providers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using View.Rooms;
using View.UI.OverheadUI;

namespace View.Actors
{
    /// <summary>
    /// Base of the things shown in a room. Init places the actor under its room object, so its
    /// local position is its position in the room. A tap raises pointerClickEvent with the id, or,
    /// while eventRedirectionTarget is set (a character on equipment), goes to that object instead.
    /// The overhead icon follows the "icon_attachment" child, or the actor itself.
    /// </summary>
    public abstract class Actor : MonoBehaviour, IActor, IPointerClickHandler
    {
        /// <summary>
        /// The shadow under the actor; may be null.
        /// </summary>
        public Renderer shadowRenderer;

        protected IActorSharedDataProvider sharedDataProvider;

        protected DisplayMode displayMode;

        /// <summary>
        /// While set, taps on the actor are handed to this object's click handlers.
        /// </summary>
        protected GameObject eventRedirectionTarget;

        protected OverheadIcon currentOverheadUIIcon;

        readonly UnityEvent<int, PointerEventData> clickEvent = new UnityEvent<int, PointerEventData>();

        public int id { get; protected set; }

        public RoomConductor roomConductor { get; protected set; }

        public bool isSelected { get; private set; }

        public Vector3 position
        {
            get { return transform.position; }
        }

        public UnityEvent<int, PointerEventData> pointerClickEvent
        {
            get { return clickEvent; }
        }

        public OverheadIcon overheadUIIcon
        {
            get { return currentOverheadUIIcon; }
        }

        protected virtual void Awake()
        {
            displayMode = DisplayMode.Visible;
        }

        /// <summary>
        /// attachToRoom puts the actor under the room object, keeping its world position.
        /// </summary>
        protected void Init(IActorSharedDataProvider sharedDataProvider, int id, RoomConductor roomConductor, DisplayMode displayMode, bool attachToRoom)
        {
            this.sharedDataProvider = sharedDataProvider;
            this.id = id;
            this.roomConductor = roomConductor;
            this.displayMode = displayMode;
            if (attachToRoom && roomConductor != null && roomConductor.roomObject != null)
            {
                transform.SetParent(roomConductor.roomObject.transform, true);
            }
        }

        public virtual void Destroy()
        {
            RemoveOverheadUIIcon();
            Object.Destroy(gameObject);
        }

        public virtual void SetSelection(bool selected)
        {
            isSelected = selected;
            if (currentOverheadUIIcon != null)
            {
                currentOverheadUIIcon.frontIcon = selected;
            }
        }

        public virtual void SetDisplayMode(DisplayMode displayMode)
        {
            this.displayMode = displayMode;
            if (currentOverheadUIIcon != null && currentOverheadUIIcon.worldPositionProvider != null)
            {
                currentOverheadUIIcon.worldPositionProvider.enabled = displayMode != DisplayMode.Hidden;
            }
        }

        /// <summary>
        /// Replaces the actor's icon with the holder's one, which then follows the actor. show makes
        /// it visible at once; otherwise it keeps the visibility it was created with.
        /// </summary>
        public void SetOverheadUIIcon<T>(OverheadIconInstanceHolder<T> iconHolder, bool show = false) where T : OverheadIcon
        {
            if (iconHolder == null || iconHolder.icon == null)
            {
                return;
            }
            OverheadIcon icon = iconHolder.icon;
            if (currentOverheadUIIcon != null && currentOverheadUIIcon != icon)
            {
                RemoveOverheadUIIcon();
            }
            Transform attachment = transform.FindChild(RoomView.iconAttachmentObjectName);
            icon.worldPositionProvider = new DynamicWorldPositionProvider(attachment != null ? attachment : transform, displayMode != DisplayMode.Hidden);
            icon.owner = this;
            icon.gameObject.name = name + " icon";
            if (show)
            {
                icon.visible = true;
            }
            currentOverheadUIIcon = icon;
        }

        public void RemoveOverheadUIIcon()
        {
            if (currentOverheadUIIcon != null)
            {
                Object.Destroy(currentOverheadUIIcon.gameObject);
            }
            currentOverheadUIIcon = null;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventRedirectionTarget != null)
            {
                foreach (IPointerClickHandler handler in eventRedirectionTarget.GetComponents<IPointerClickHandler>())
                {
                    handler.OnPointerClick(eventData);
                }
                return;
            }
            clickEvent.Invoke(id, eventData);
        }
    }
}
