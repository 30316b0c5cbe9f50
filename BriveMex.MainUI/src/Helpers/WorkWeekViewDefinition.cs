/*
 * Defines a week view for the Telerik schedule that starts on the Monday of the current week and,
 * for weekday dates, ends on the following Saturday.
 */
using System;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace BriveMex.MainUI.Helpers
{
    public class WorkWeekViewDefinition : WeekViewDefinition
    {
        protected override DateTime GetVisibleRangeStart(DateTime currentDate, System.Globalization.CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {
            // The culture and first-day arguments are not used; the start is always computed from
            // Monday.
            return CalendarHelper.GetFirstDayOfWeek(currentDate, DayOfWeek.Monday);
        }

        protected override DateTime GetVisibleRangeEnd(DateTime currentDate, System.Globalization.CultureInfo culture, DayOfWeek? firstDayOfWeek)
        {
            // Adds the days left until Saturday, e.g. Wednesday plus 3. On Saturday or Sunday, the
            // range ends on the current date.
            switch (currentDate.DayOfWeek)
            {
                case DayOfWeek.Monday: return currentDate.AddDays(5);
                case DayOfWeek.Tuesday: return currentDate.AddDays(4);
                case DayOfWeek.Wednesday: return currentDate.AddDays(3);
                case DayOfWeek.Thursday: return currentDate.AddDays(2);
                case DayOfWeek.Friday: return currentDate.AddDays(1);
                default: return currentDate;
            }
        }
    }
}
