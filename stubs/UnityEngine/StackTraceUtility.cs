// Stand-in for UnityEngine.StackTraceUtility (Unity engine), for building and running off-engine.
using System.Diagnostics;

namespace UnityEngine
{
    public static class StackTraceUtility
    {
        // The caller's stack, one frame a line, this method left out.
        public static string ExtractStackTrace()
        {
            return new StackTrace(1, true).ToString();
        }
    }
}
