// Stand-in for Telerik UI for WPF's schedule view definitions, which no registry here serves.
using System;
using System.Globalization;

namespace Telerik.Windows.Controls
{
    /// <summary>A schedule view's definition: the range of days it shows around a date.</summary>
    public abstract class ViewDefinitionBase
    {
        public string Title { get; set; }

        public int VisibleDays { get; set; } = 1;

        public DateTime GetVisibleRangeStartFor(DateTime currentDate, CultureInfo culture, DayOfWeek? firstDayOfWeek) => GetVisibleRangeStart(currentDate, culture, firstDayOfWeek);

        public DateTime GetVisibleRangeEndFor(DateTime currentDate, CultureInfo culture, DayOfWeek? firstDayOfWeek) => GetVisibleRangeEnd(currentDate, culture, firstDayOfWeek);

        protected virtual DateTime GetVisibleRangeStart(DateTime currentDate, CultureInfo culture, DayOfWeek? firstDayOfWeek) => currentDate.Date;

        protected virtual DateTime GetVisibleRangeEnd(DateTime currentDate, CultureInfo culture, DayOfWeek? firstDayOfWeek) => GetVisibleRangeStart(currentDate, culture, firstDayOfWeek).AddDays(VisibleDays);
    }

    /// <summary>A week: from the first day of the week of the date, seven days.</summary>
    public class WeekViewDefinition : ViewDefinitionBase
    {
        public WeekViewDefinition()
        {
            VisibleDays = 7;
        }

        protected override DateTime GetVisibleRangeStart(DateTime currentDate, CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {
            var first = firstDayOfWeek ?? (culture ?? CultureInfo.CurrentCulture).DateTimeFormat.FirstDayOfWeek;
            return ScheduleView.CalendarHelper.GetFirstDayOfWeek(currentDate, first);
        }
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    /// <summary>Date arithmetic for schedule views.</summary>
    public static class CalendarHelper
    {
        /// <summary>The date (its time of day kept) of the given first day on or before the date.</summary>
        public static DateTime GetFirstDayOfWeek(DateTime date, DayOfWeek firstDayOfWeek)
        {
            int back = ((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
            return date.AddDays(-back);
        }
    }
}
