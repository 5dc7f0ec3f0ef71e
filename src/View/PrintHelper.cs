using System;

namespace View
{
    /// <summary>
    /// Durations as short display text. Parts of a second count as a whole second, and negative
    /// durations read as zero.
    /// </summary>
    public static class PrintHelper
    {
        /// <summary>
        /// The two largest parts: "1d 2h", "3h 05m", "4m 07s", "9s".
        /// </summary>
        public static string GetTimeString(TimeSpan time)
        {
            TimeSpan t = RoundUp(time);
            if (t.Days > 0)
                return string.Format("{0}d {1}h", t.Days, t.Hours);
            if (t.Hours > 0)
                return string.Format("{0}h {1:00}m", t.Hours, t.Minutes);
            if (t.Minutes > 0)
                return string.Format("{0}m {1:00}s", t.Minutes, t.Seconds);
            return string.Format("{0}s", t.Seconds);
        }

        /// <summary>
        /// The largest part only: "1d", "3h", "4m", "9s".
        /// </summary>
        public static string GetShortTimeString(TimeSpan time)
        {
            TimeSpan t = RoundUp(time);
            if (t.Days > 0)
                return string.Format("{0}d", t.Days);
            if (t.Hours > 0)
                return string.Format("{0}h", t.Hours);
            if (t.Minutes > 0)
                return string.Format("{0}m", t.Minutes);
            return string.Format("{0}s", t.Seconds);
        }

        private static TimeSpan RoundUp(TimeSpan time)
        {
            if (time <= TimeSpan.Zero)
                return TimeSpan.Zero;
            return TimeSpan.FromSeconds(Math.Ceiling(time.TotalSeconds));
        }
    }
}
