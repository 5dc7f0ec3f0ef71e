// Stand-in for UnityEngine.Texture2D (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A 2D image asset (a blank placeholder off-engine).
    public sealed class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height) : base(width, height)
        {
        }
    }
}
