// Stand-in for UnityEngine.NetworkReachability (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }
}
