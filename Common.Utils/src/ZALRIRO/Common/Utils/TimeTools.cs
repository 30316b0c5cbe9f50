using System;
using System.Globalization;

namespace ZALRIRO.Common.Utils
{
    /// <summary>
    /// ISO 8601 weeks: a week starts on Monday, and week 1 is the week holding the year's first
    /// Thursday, so the first days of January may belong to the previous year's last week.
    /// </summary>
    public static class TimeTools
    {
        /// <summary>A week number and the (ISO) year it belongs to.</summary>
        public struct WeekAndYear
        {
            public WeekAndYear(int week, int year)
            {
                Week = week;
                Year = year;
            }

            public int Week { get; }

            public int Year { get; }

            public override string ToString() => string.Format("{0}/{1}", Week, Year);
        }

        public static WeekAndYear GetWeekNumberAndYear(DateTime date)
        {
            return new WeekAndYear(ISOWeek.GetWeekOfYear(date), ISOWeek.GetYear(date));
        }

        /// <summary>
        /// The Monday of the week written as "week/year" (e.g. "3/2026"; a two-digit year is in
        /// the 2000s); null when the text is no such week.
        /// </summary>
        public static DateTime? GetDateFromWeekAndYear(string weekAndYear)
        {
            if (string.IsNullOrWhiteSpace(weekAndYear))
                return null;
            var parts = weekAndYear.Split('/');
            if (parts.Length != 2
                || !int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int week)
                || !int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int year))
                return null;
            if (year < 100)
                year += 2000;
            if (year < 1 || year > 9998 || week < 1 || week > ISOWeek.GetWeeksInYear(year))
                return null;
            return ISOWeek.ToDateTime(year, week, DayOfWeek.Monday);
        }
    }
}
