// Stand-in for UnityEngine.QualitySettings (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    // Keeps the chosen quality level; nothing renders off-engine, so it changes nothing else.
    public static class QualitySettings
    {
        private static int level;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
