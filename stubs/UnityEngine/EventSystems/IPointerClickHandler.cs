// Stand-in for UnityEngine.EventSystems.IPointerClickHandler (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
