// Stand-in for UnityEngine.AnimationClip (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // An animation asset (a blank placeholder off-engine).
    public sealed class AnimationClip : Object
    {
    }
}
