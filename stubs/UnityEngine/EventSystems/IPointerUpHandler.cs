// Stand-in for UnityEngine.EventSystems.IPointerUpHandler (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }
}
