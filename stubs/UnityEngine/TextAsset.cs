// Stand-in for UnityEngine.TextAsset (Unity engine), for building and running the game off-engine.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] content = new byte[0];

        public string text
        {
            get { return Encoding.UTF8.GetString(content); }
        }

        public byte[] bytes
        {
            get { return content; }
        }
    }
}
