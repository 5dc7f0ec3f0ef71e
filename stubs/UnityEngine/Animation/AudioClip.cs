// Stand-in for UnityEngine.AudioClip (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A sound asset (a blank placeholder off-engine).
    public sealed class AudioClip : Object
    {
    }
}
