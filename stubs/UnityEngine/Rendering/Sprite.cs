// Stand-in for UnityEngine.Sprite (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A 2D picture asset (a blank placeholder off-engine).
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }
}
