// Stand-in for UnityEngine.Sprite (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A 2D picture asset (a blank placeholder off-engine).
    public sealed class Sprite : Object
    {
    }
}
