// Stand-in for UnityEngine.UI.Image (Unity engine), for building and running off-engine.
namespace UnityEngine.UI
{
    // A picture: holds the sprite it would draw.
    public class Image : Graphic
    {
        Sprite m_Sprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }
    }
}
