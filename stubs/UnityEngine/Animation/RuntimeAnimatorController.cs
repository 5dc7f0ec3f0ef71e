// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // The state machine asset an Animator runs (a blank placeholder off-engine).
    public class RuntimeAnimatorController : Object
    {
    }
}
