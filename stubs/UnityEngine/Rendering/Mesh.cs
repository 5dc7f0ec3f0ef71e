// Stand-in for UnityEngine.Mesh (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A geometry asset (a blank placeholder off-engine).
    public sealed class Mesh : Object
    {
    }
}
