using System;
using Core.EventSystem;
using Logic.Player;

namespace Logic.Facades
{
    /// <summary>
    /// After a load, tells how many calendar days (local time) have begun since the save was made.
    /// </summary>
    public class NextDayDetector
    {
        public void OnPostLoad(TimeSpan timePassedSinceSave)
        {
            DateTime now = DateTime.Now;
            int days = DaysBetween(now - timePassedSinceSave, now);
            if (days > 0)
                StaticEvent<NewDayEvent.Delegate, int>.Send(days);
        }

        /// <summary>
        /// Calendar days from one moment to a later one: 23:00 to 01:00 the next day is one day.
        /// </summary>
        public static int DaysBetween(DateTime from, DateTime to)
        {
            return (to.Date - from.Date).Days;
        }
    }
}
