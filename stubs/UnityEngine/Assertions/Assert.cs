// Stand-in for UnityEngine.Assertions.Assert (Unity engine), for building and running off-engine.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        // Whether a failed assertion throws rather than logs; the game sets it at start.
        public static bool raiseExceptions;
    }
}
