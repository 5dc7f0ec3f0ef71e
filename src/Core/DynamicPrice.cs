using System;

namespace Core
{
    public static class DynamicPrice
    {
        /// <summary>
        /// Price in bucks to skip the given remaining time. It grows with the square root of the
        /// time, so waiting longer costs less per minute: a minute costs 3, an hour 19, a day 93.
        /// Nothing left to wait costs nothing.
        /// </summary>
        public static int GetSkipCost(int seconds)
        {
            if (seconds <= 0)
            {
                return 0;
            }

            return (int)Math.Ceiling(Math.Sqrt(seconds / 10.0));
        }
    }
}
