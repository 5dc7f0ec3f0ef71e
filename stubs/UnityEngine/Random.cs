// Stand-in for UnityEngine.Random (Unity engine), for building and running off-engine.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random generator = new System.Random();
        private static readonly object sync = new object();

        // A number in [0, 1).
        public static float value
        {
            get
            {
                lock (sync)
                {
                    return (float)generator.NextDouble();
                }
            }
        }

        // A number between min and max.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // An integer from min up to but not including max; min when they are equal. When max is
        // below min the result lies in (max, min].
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            lock (sync)
            {
                if (max > min)
                {
                    return min + (int)(generator.NextDouble() * ((long)max - min));
                }
                return min - (int)(generator.NextDouble() * ((long)min - max));
            }
        }
    }
}
