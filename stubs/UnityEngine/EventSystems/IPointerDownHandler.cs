// Stand-in for UnityEngine.EventSystems.IPointerDownHandler (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
