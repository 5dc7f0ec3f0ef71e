using System;

namespace MathHelpers
{
    public static class RandomSelector
    {
        /// <summary>
        /// Rolls once among options with the given chances (each 0..1, e.g. a chance per second
        /// times the frame time) and returns the index of the option that happened, or -1 for
        /// none. When the chances add up to more than 1, one option always happens, in proportion
        /// to its chance.
        /// </summary>
        public static int SelectFrom(params float[] chances)
        {
            float total = 0.0f;
            foreach (var chance in chances)
            {
                total += Math.Max(0.0f, chance);
            }

            float roll = UnityEngine.Random.value * Math.Max(1.0f, total);
            for (int i = 0; i < chances.Length; i++)
            {
                float chance = Math.Max(0.0f, chances[i]);
                if (roll < chance)
                {
                    return i;
                }
                roll -= chance;
            }
            return -1;
        }
    }
}
