using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace View.UI.OverheadUI
{
    /// <summary>
    /// An icon over something in the world. OverheadUIManager refreshes it every frame: the icon's
    /// object is active while it is visible, its position provider is enabled, and the manager shows
    /// icons; it then sits at the screen point of the provider's position. With autoHideDelay set,
    /// it hides itself that many seconds after it was shown. An icon whose owner is destroyed is
    /// destroyed too. A tap raises onClick.
    /// </summary>
    public abstract class OverheadIcon : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public OverheadTypes overheadType;

        [Tooltip("Seconds after which a shown icon hides itself; 0 keeps it.")]
        public float autoHideDelay;

        /// <summary>
        /// Where the icon points; null leaves the icon where it is.
        /// </summary>
        [System.NonSerialized]
        public IWorldPositionProvider worldPositionProvider;

        bool isVisible = true;
        bool isFrontIcon;
        MonoBehaviour ownerObject;
        bool hasOwner;
        float shownTime;

        public bool visible
        {
            get { return isVisible; }
            set
            {
                if (value && !isVisible)
                {
                    shownTime = 0f;
                }
                isVisible = value;
            }
        }

        /// <summary>
        /// Drawn in front of the other icons.
        /// </summary>
        public bool frontIcon
        {
            get { return isFrontIcon; }
            set
            {
                isFrontIcon = value;
                if (value)
                {
                    transform.SetAsLastSibling();
                }
            }
        }

        public MonoBehaviour owner
        {
            get { return ownerObject; }
            set
            {
                ownerObject = value;
                hasOwner = value != null;
            }
        }

        /// <summary>
        /// The world position the icon showed last.
        /// </summary>
        public Vector3 worldPosition { get; private set; }

        protected virtual void Awake()
        {
            OverheadUIManager.instance.Register(this);
        }

        protected virtual void OnDestroy()
        {
            OverheadUIManager.Unregister(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick.Invoke();
        }

        /// <summary>
        /// Called by the manager once a frame.
        /// </summary>
        internal void Refresh(bool managerShowsIcons, float deltaTime)
        {
            if (hasOwner && ownerObject == null)
            {
                Destroy(gameObject);
                return;
            }
            bool show = isVisible && managerShowsIcons && (worldPositionProvider == null || worldPositionProvider.enabled);
            if (show)
            {
                shownTime += deltaTime;
                if (autoHideDelay > 0f && shownTime >= autoHideDelay)
                {
                    isVisible = false;
                    show = false;
                }
            }
            if (gameObject.activeSelf != show)
            {
                gameObject.SetActive(show);
            }
            if (show)
            {
                if (worldPositionProvider != null)
                {
                    worldPosition = worldPositionProvider.GetWorldPosition();
                    Camera camera = Camera.main;
                    transform.position = (camera != null ? camera.WorldToScreenPoint(worldPosition) : worldPosition) + GetAnimationOffset(shownTime);
                }
                OnShownUpdate(shownTime);
            }
        }

        /// <summary>
        /// Screen offset of the icon's own animation, shownTime seconds after it was shown.
        /// </summary>
        protected virtual Vector3 GetAnimationOffset(float shownTime)
        {
            return Vector3.zero;
        }

        protected virtual void OnShownUpdate(float shownTime)
        {
        }
    }
}
