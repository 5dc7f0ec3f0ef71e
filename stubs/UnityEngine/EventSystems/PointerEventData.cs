// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // One pointer (touch or mouse) event: where it is, what it pressed and hit.
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        public GameObject pointerPress { get; set; }

        public InputButton button { get; set; }
    }
}
