// Stand-in for UnityEngine.Texture (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // Base of the image assets; off-engine a texture has a size and no pixels.
    public class Texture : Object
    {
        int m_Width;
        int m_Height;

        public Texture()
        {
        }

        internal Texture(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }
    }
}
