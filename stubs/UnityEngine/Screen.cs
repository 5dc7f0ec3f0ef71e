// Stand-in for UnityEngine.Screen (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // A fixed 1280x720 landscape screen, in pixels.
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }
}
