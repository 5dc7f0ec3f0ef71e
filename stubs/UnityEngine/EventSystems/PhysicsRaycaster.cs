// Stand-in for UnityEngine.EventSystems.PhysicsRaycaster (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // Lets a camera's pointer rays hit 3D objects on the layers of eventMask (all layers by default).
    public class PhysicsRaycaster : MonoBehaviour
    {
        LayerMask m_EventMask = -1;

        public LayerMask eventMask
        {
            get { return m_EventMask; }
            set { m_EventMask = value; }
        }
    }
}
