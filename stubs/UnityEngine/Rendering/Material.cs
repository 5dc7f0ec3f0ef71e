// Stand-in for UnityEngine.Material (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A surface asset (a blank placeholder off-engine).
    public class Material : Object
    {
    }
}
