// Stand-in for UnityEngine.Time (Unity engine): the host advances it once a frame.
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Advance scales by timeScale, and deltaTime has no cap, unlike Unity's maximumDeltaTime
    /// limit.
    /// </summary>
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
            frameCount++;
        }
    }
}
