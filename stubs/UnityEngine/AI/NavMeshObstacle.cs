// Stand-in for UnityEngine.NavMeshObstacle (Unity engine, pre-5.5 namespace), for building and running off-engine.
namespace UnityEngine
{
    // Marks an object that agents walk around; off-engine there is no navigation mesh to cut, so it is only switched on and off.
    public sealed class NavMeshObstacle : Behaviour
    {
    }
}
