// Stand-in for UnityEngine.EventSystems.RaycastResult (Unity engine), for building and running off-engine.
namespace UnityEngine.EventSystems
{
    // What a pointer ray hit, and where.
    public struct RaycastResult
    {
        public Vector3 worldPosition;

        public GameObject gameObject { get; set; }
    }
}
