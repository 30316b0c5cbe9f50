using System;

namespace ZALRIRO.Common.Utils
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The Monday (midnight) that starts the date's week.
        /// </summary>
        public static DateTime StartOfWeek(this DateTime date)
        {
            int daysSinceMonday = ((int)date.DayOfWeek + 6) % 7;
            return date.Date.AddDays(-daysSinceMonday);
        }
    }
}
