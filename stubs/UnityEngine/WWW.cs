// Stand-in for UnityEngine.WWW (Unity engine), for building and running off-engine.
using System.Net;

namespace UnityEngine
{
    // Only the static URL helper: no WWW request is ever made.
    public class WWW
    {
        // Form encoding of the UTF-8 bytes: spaces become '+', reserved characters %XX.
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
