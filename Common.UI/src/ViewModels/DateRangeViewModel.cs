/*
 * Holds a begin and end delivery date for WPF binding, shown as calendar dates or as week and year
 * depending on the selected range type. The two date setters push the other side when begin would
 * pass end. The begin setter also refuses blackout days with a warning dialog and raises values
 * below EarliestDeliveryDate to that limit. The string properties parse user text into these
 * setters and format it back, and Display and DisplayShort build long and compact labels from the
 * same state. Blackout lists are filled on the application dispatcher thread, and instances sort
 * by begin date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ZALRIRO.Common.Utils;
using Common.UI.MVVM;
using Common.UI.ServiceLocator;
using Common.UI.Windows;
using Tomers.WPF.Localization;
namespace Common.UI.ViewModels
{
    public class DateRangeViewModel : ViewModelBase, IComparable
    {
        /// <summary>
        /// Creates an empty range offering Date and Week modes, with Week selected. BlackoutDates
        /// is still null here, so the null begin skips the blackout check, and with the end-ignored
        /// flag false the begin setter leaves end alone.
        /// </summary>
        public DateRangeViewModel()
        {
            Title = string.Empty;
            IsEnabled = true;
            DeliveryDateBegin = null;
            DeliveryDateEnd = null;
            Comment = string.Empty;
            RangeTypes = new List<RangeTypeEntry>();
            RangeTypeEntry rangeTypeEntry = new RangeTypeEntry() { Type = RangeTypeEnum.Date };
            RangeTypes.Add(rangeTypeEntry);
            rangeTypeEntry = new RangeTypeEntry() { Type = RangeTypeEnum.Week };
            RangeTypes.Add(rangeTypeEntry);
            // RangeType is given an instance from RangeTypes because RangeTypeEntry has no
            // equality override, so a selector bound to the list can match the selection only by
            // reference.
            RangeType = rangeTypeEntry;
        }

        /// <summary>
        /// Builds a single-date picker that offers only Date mode. Order matters: startDate is
        /// assigned before the end-ignored flag and before any blackout list exists, so it is not
        /// checked against blackout days, and because end is still null a non-null start is copied
        /// to end anyway.
        /// </summary>
        public DateRangeViewModel(List<DateTime> blackoutDays, DateTime? startDate)
        {
            Title = string.Empty;
            IsEnabled = true;
            DeliveryDateBegin = startDate;
            // From here on every begin assignment, including null, overwrites end with the begin.
            IsDeliveryDateEndTimeIgnored = true;
            Comment = string.Empty;
            IsCommentIgnored = true;
            RangeTypes = new List<RangeTypeEntry>();
            RangeTypeEntry rangeTypeEntry = new RangeTypeEntry() { Type = RangeTypeEnum.Date };
            RangeTypes.Add(rangeTypeEntry);
            RangeType = rangeTypeEntry;
            // The blackout list only affects later begin assignments; startDate is not checked
            // against it again.
            SetBlackoutDates(blackoutDays);
        }
        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public bool ShowWeeks { get { return RangeType.Type == RangeTypeEnum.Week; } }

        private DateTime? _deliveryDateBegin;
        public DateTime? DeliveryDateBegin
        {
            get { return _deliveryDateBegin; }
            set
            {
                ObservableCollection<DateTime> blackoutDates = BlackoutDates;
                // Only the calendar day is compared, so blackout entries that carry a time of day
                // still match. A null value is compared as the day of DateTime.MinValue.
                if (blackoutDates != null && blackoutDates.Any(d => d.Date == (value == null ? DateTime.MinValue : value.Value.Date)))
                {
                    // A refused value leaves the stored date unchanged and raises no change
                    // notification.
                    Services.Get<IMessage>().ShowDialog(string.Format(LanguageDictionary.Current.Translate<string>("Loc.Common.InvalidDateSelected", "Text", "Invalid date selected"), Array.Empty<object>()), MessageType.Warning);
                    return;
                }
                // A value earlier than EarliestDeliveryDate is raised to it, and a null value
                // compares false and stays null. For example, with the limit on day 10, an
                // assignment of day 7 stores day 10.
                _deliveryDateBegin = (EarliestDeliveryDate != null && value < _earliestDeliveryDate) ? _earliestDeliveryDate : value;
                OnPropertyChanged("DeliveryDateBegin");
                OnPropertyChanged("WeekAndYearBegin");
                OnPropertyChanged("BeginDateStr");
                OnPropertyChanged("Display");
                // The test uses the incoming value, but end receives the stored, possibly raised
                // begin. With end on day 9, setting begin to day 12 moves end to day 12. The end
                // setter then finds begin not after end and does not call back, so the two setters
                // stop after one round.
                if ((value != null && (DeliveryDateEnd == null || value > DeliveryDateEnd)) || IsDeliveryDateEndTimeIgnored)
                {
                    DeliveryDateEnd = DeliveryDateBegin;
                }
            }
        }

        private ObservableCollection<DateTime> _blackoutDates;
        public ObservableCollection<DateTime> BlackoutDates
        {
            get { return _blackoutDates; }
            set
            {
                _blackoutDates = value;
                OnPropertyChanged("BlackoutDates");
            }
        }

        private DateTime? _deliveryDateEnd;
        public DateTime? DeliveryDateEnd
        {
            get { return _deliveryDateEnd; }
            set
            {
                _deliveryDateEnd = value;
                OnPropertyChanged("DeliveryDateEnd");
                OnPropertyChanged("WeekAndYearEnd");
                OnPropertyChanged("EndDateStr");
                OnPropertyChanged("Display");
                // When end is set before begin, or begin is unset, begin is dragged to end through
                // the begin setter. That step can still be refused for a blackout day or raised to
                // EarliestDeliveryDate. The end setter does neither check itself.
                if (value != null && (DeliveryDateBegin == null || DeliveryDateBegin > value))
                {
                    DeliveryDateBegin = DeliveryDateEnd;
                }
            }
        }

        private DateTime? _earliestDeliveryDate;
        public DateTime? EarliestDeliveryDate
        {
            get { return _earliestDeliveryDate; }
            // Changing the limit does not move dates already stored; it only affects later begin
            // assignments.
            set
            {
                _earliestDeliveryDate = value;
                OnPropertyChanged("EarliestDeliveryDate");
                OnPropertyChanged("DeliveryDateEnd");
                OnPropertyChanged("WeekAndYearEnd");
                OnPropertyChanged("EndDateStr");
                OnPropertyChanged("Display");
            }
        }

        private bool _isDeliveryDateEndTimeIgnored;
        public bool IsDeliveryDateEndTimeIgnored
        {
            get { return _isDeliveryDateEndTimeIgnored; }
            set
            {
                _isDeliveryDateEndTimeIgnored = value;
                OnPropertyChanged("IsDeliveryDateEndTimeIgnored");
            }
        }

        /// <summary>
        /// This value is only stored and announced; nothing in this class reads it.
        /// </summary>
        private bool _isCommentIgnored;
        public bool IsCommentIgnored
        {
            get { return _isCommentIgnored; }
            set
            {
                _isCommentIgnored = value;
                OnPropertyChanged("IsCommentIgnored");
            }
        }

        private List<RangeTypeEntry> _rangeTypes;
        public List<RangeTypeEntry> RangeTypes
        {
            get { return _rangeTypes; }
            set
            {
                _rangeTypes = value;
                OnPropertyChanged("RangeTypes");
            }
        }

        private RangeTypeEntry _rangeType;
        public RangeTypeEntry RangeType
        {
            get { return _rangeType; }
            // The mode changes how the date strings and Display are formatted, so those are
            // announced again. The stored dates stay the same.
            set
            {
                _rangeType = value;
                OnPropertyChanged("RangeType");
                OnPropertyChanged("ShowWeeks");
                OnPropertyChanged("BeginDateStr");
                OnPropertyChanged("EndDateStr");
                OnPropertyChanged("Display");
            }
        }

        /// <summary>
        /// Week and year come from TimeTools.GetWeekNumberAndYear, are recomputed on every read,
        /// and are null while the date is unset.
        /// </summary>
        public int? WeekBegin
        {
            get { return DeliveryDateBegin == null ? (int?)null : TimeTools.GetWeekNumberAndYear(DeliveryDateBegin.Value).Week; }
        }

        public int? WeekEnd
        {
            get { return DeliveryDateEnd == null ? (int?)null : TimeTools.GetWeekNumberAndYear(DeliveryDateEnd.Value).Week; }
        }

        public int? YearBegin
        {
            get { return DeliveryDateBegin == null ? (int?)null : TimeTools.GetWeekNumberAndYear(DeliveryDateBegin.Value).Year; }
        }

        public int? YearEnd
        {
            get { return DeliveryDateEnd == null ? (int?)null : TimeTools.GetWeekNumberAndYear(DeliveryDateEnd.Value).Year; }
        }

        public TimeTools.WeekAndYear? WeekAndYearBegin
        {
            get { return DeliveryDateBegin == null ? (TimeTools.WeekAndYear?)null : TimeTools.GetWeekNumberAndYear(DeliveryDateBegin.Value); }
        }

        public TimeTools.WeekAndYear? WeekAndYearEnd
        {
            get { return DeliveryDateEnd == null ? (TimeTools.WeekAndYear?)null : TimeTools.GetWeekNumberAndYear(DeliveryDateEnd.Value); }
        }

        public string BeginDateStr
        {
            get
            {
                if (DeliveryDateBegin == null)
                {
                    return null;
                }

                // Week mode prints week and year without padding, so week 3 reads as 3, a slash
                // and the year. Display pads them to two and four digits.
                if (RangeType.Type == RangeTypeEnum.Week)
                {
                    return string.Format("{0}/{1}", WeekBegin, YearBegin);
                }

                return DeliveryDateBegin.Value.ToShortDateString();
            }
            set
            {
                // Only the exact empty string clears the date. Null and other text go on to the
                // mode-specific parsing.
                if (value == string.Empty)
                {
                    DeliveryDateBegin = null;
                    return;
                }

                if (RangeType.Type == RangeTypeEnum.Week)
                {
                    // Week text becomes a date through TimeTools.GetDateFromWeekAndYear and then
                    // passes through the begin setter's checks.
                    DeliveryDateBegin = TimeTools.GetDateFromWeekAndYear(value);
                    return;
                }

                DateTime r;
                // Parsing uses the current culture. Text that fails to parse, including
                // whitespace, is ignored without any change or notification.
                if (DateTime.TryParse(value, out r))
                {
                    DeliveryDateBegin = r;
                }
            }
        }

        public string EndDateStr
        {
            get
            {
                if (DeliveryDateEnd == null)
                {
                    return null;
                }

                if (RangeType.Type == RangeTypeEnum.Week)
                {
                    return string.Format("{0}/{1}", WeekEnd, YearEnd);
                }

                return DeliveryDateEnd.Value.ToShortDateString();
            }
            // Parses like BeginDateStr but feeds the end setter, so a parsed end before begin
            // drags begin along.
            set
            {
                if (value == string.Empty)
                {
                    DeliveryDateEnd = null;
                    return;
                }

                if (RangeType.Type == RangeTypeEnum.Week)
                {
                    DeliveryDateEnd = TimeTools.GetDateFromWeekAndYear(value);
                    return;
                }

                DateTime r;
                if (DateTime.TryParse(value, out r))
                {
                    DeliveryDateEnd = r;
                }
            }
        }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Long label. When both dates are set, week mode shows one week if both fall in the same
        /// week, compared through StartOfWeek, and a range otherwise. Date mode shows a single date
        /// only when the two values are equal including the time of day. When one side is unset
        /// only the other is shown, and when neither is set the label is empty.
        /// </summary>
        public override string Display
        {
            get
            {
                if (DeliveryDateBegin == null && DeliveryDateEnd == null)
                {
                    return "";
                }

                if (DeliveryDateBegin != null && DeliveryDateEnd != null)
                {
                    if (ShowWeeks)
                    {
                        if (DeliveryDateBegin.Value.StartOfWeek() == DeliveryDateEnd.Value.StartOfWeek())
                        {
                            return string.Format("{0:00}/{1:0000}", WeekBegin, YearBegin);
                        }

                        return string.Format("{0:00}/{1:0000} - {2:00}/{3:0000}", WeekBegin, YearBegin, WeekEnd, YearEnd);
                    }

                    if (DeliveryDateBegin == DeliveryDateEnd)
                    {
                        return string.Format("{0}", DeliveryDateBegin.Value.ToShortDateString());
                    }

                    return string.Format("{0} - {1}", DeliveryDateBegin.Value.ToShortDateString(), DeliveryDateEnd.Value.ToShortDateString());
                }

                if (DeliveryDateBegin != null && DeliveryDateEnd == null)
                {
                    if (ShowWeeks)
                    {
                        return string.Format("{0:00}/{1:0000}", WeekBegin, YearBegin);
                    }

                    return DeliveryDateBegin.Value.ToShortDateString();
                }

                if (ShowWeeks)
                {
                    return string.Format("{0:00}/{1:0000}", WeekEnd, YearEnd);
                }

                return DeliveryDateEnd.Value.ToShortDateString();
            }
        }

        /// <summary>
        /// Compact label with the same case order as Display. Years are reduced to two digits with
        /// % 100, and dates use a fixed day.month pattern rather than the culture's short date.
        /// </summary>
        public string DisplayShort
        {
            get
            {
                if (DeliveryDateBegin == null && DeliveryDateEnd == null)
                {
                    return "";
                }

                if (DeliveryDateBegin != null && DeliveryDateEnd != null)
                {
                    if (ShowWeeks)
                    {
                        if (DeliveryDateBegin.Value.StartOfWeek() == DeliveryDateEnd.Value.StartOfWeek())
                        {
                            return string.Format("{0:00}/{1:00}", WeekBegin, YearBegin % 100);
                        }

                        // A week range prints both week numbers but only the end's year. For
                        // example, weeks 50 to 52 of a year ending in 24 give 50-52/24.
                        return string.Format("{0:00}-{1:00}/{2:00}", WeekBegin, WeekEnd, YearEnd % 100);
                    }

                    if (DeliveryDateBegin == DeliveryDateEnd)
                    {
                        return string.Format("{0}", DeliveryDateBegin.Value.ToString("dd.MM"));
                    }

                    return string.Format("{0}-{1}", DeliveryDateBegin.Value.ToString("dd.MM"), DeliveryDateEnd.Value.ToString("dd.MM"));
                }

                if (DeliveryDateBegin != null && DeliveryDateEnd == null)
                {
                    if (ShowWeeks)
                    {
                        return string.Format("{0:00}/{1:00}", WeekBegin, YearBegin % 100);
                    }

                    return DeliveryDateBegin.Value.ToString("dd.MM");
                }

                if (ShowWeeks)
                {
                    return string.Format("{0:00}/{1:00}", WeekEnd, YearEnd % 100);
                }

                return DeliveryDateEnd.Value.ToString("dd.MM");
            }
        }

        /// <summary>
        /// Both sides move by days from where they stood: the end is read before begin moves, so
        /// the begin setter dragging it along does not add to the shift. A begin that lands on a
        /// blackout day is refused with the warning, while the end still moves.
        /// </summary>
        public void AddDays(int days)
        {
            DateTime? end = DeliveryDateEnd;
            if (DeliveryDateBegin != null)
            {
                DeliveryDateBegin = DeliveryDateBegin.Value.AddDays(days);
            }

            if (end != null)
            {
                DeliveryDateEnd = end.Value.AddDays(days);
            }
        }

        public override string ToString()
        {
            return Display;
        }

        /// <summary>
        /// Orders by begin date only, so ranges with the same begin compare equal whatever their
        /// ends. An unset begin counts as DateTime.MinValue and sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            DateRangeViewModel other = obj as DateRangeViewModel;
            // A null argument or an object of any other type throws ArgumentException.
            if (other == null) { throw new ArgumentException(); }
            return DateTime.Compare(DeliveryDateBegin.GetValueOrDefault(), other.DeliveryDateBegin.GetValueOrDefault());
        }

        public void SetBlackoutDatesWeekEnds()
        {
            // The collection is built inside the application dispatcher's synchronous Invoke, so
            // bound calendar controls see the changes on the UI thread whichever thread calls
            // this.
            Application.Current.Dispatcher.Invoke(delegate
            {
                DateTime now = DateTime.Now;
                DateTime dateTime = DateTime.Now.AddDays(365.0);
                // An existing collection is cleared and refilled rather than replaced, so bindings
                // that hold it keep the same instance.
                if (BlackoutDates == null)
                {
                    BlackoutDates = new ObservableCollection<DateTime>();
                }
                else
                {
                    BlackoutDates.Clear();
                }
                // Steps through every day from now to 365 days ahead, inclusive, keeping each
                // Saturday and Sunday with the current time of day. The begin setter compares only
                // .Date, so that time of day does no harm. The MaxValue test stops the loop at the
                // largest DateTime.
                for (DateTime dateTime2 = now; dateTime2 <= dateTime && DateTime.MaxValue > dateTime2; dateTime2 = dateTime2.AddDays(1.0))
                {
                    if (dateTime2.DayOfWeek == DayOfWeek.Sunday || dateTime2.DayOfWeek == DayOfWeek.Saturday)
                    {
                        BlackoutDates.Add(dateTime2);
                    }
                }
            });
        }

        public void SetBlackoutDates(List<DateTime> dates)
        {
            Application.Current.Dispatcher.Invoke(delegate
            {
                if (BlackoutDates == null)
                {
                    BlackoutDates = new ObservableCollection<DateTime>();
                }
                else
                {
                    BlackoutDates.Clear();
                }
                // The given list replaces all previous blackout days; an empty list leaves none.
                BlackoutDates.AddRange(dates.ToArray());
            });
        }

        public enum RangeTypeEnum
        {
            Date,
            Week
        }

        /// <summary>
        /// Item for the mode selector. Name is translated for the current language on every read.
        /// </summary>
        public class RangeTypeEntry
        {
            public string Name
            {
                get
                {
                    if (Type == RangeTypeEnum.Date)
                    {
                        return LanguageDictionary.Current.Translate<string>("Loc.Common.Date", "Content", "Date");
                    }

                    return LanguageDictionary.Current.Translate<string>("Loc.Common.Week", "Content", "Week");
                }
            }
            public RangeTypeEnum Type { get; set; }
        }
    }
}
