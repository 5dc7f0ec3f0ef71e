// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // One pointer (touch or mouse) event: where it is, what it pressed and hit.
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 pressPosition { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        public GameObject pointerPress { get; set; }

        public InputButton button { get; set; }

        public int clickCount { get; set; }

        public bool eligibleForClick { get; set; }
    }
}
