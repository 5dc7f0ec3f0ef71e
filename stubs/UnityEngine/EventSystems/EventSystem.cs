// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // The scene's input dispatcher; current is the one in use (the first enabled, unless set).
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        protected virtual void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
