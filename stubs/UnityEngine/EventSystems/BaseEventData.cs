// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // Data common to every input event: the event system that sent it.
    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
