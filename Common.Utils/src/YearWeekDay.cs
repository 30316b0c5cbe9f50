/*
 * Holds the ISO 8601 week date of a DateTime and formats it with a small pattern language,
 * scanning the pattern left to right.
 */
using System;
using System.Globalization;
using System.Text;

namespace Common.Utils
{
    /// <summary>
    /// A date as ISO 8601 week-year, week (1-53) and day of week (Monday 1 .. Sunday 7).
    /// Format letters: YYYY or YY the week-year, WW the week with two digits (W without padding),
    /// D the day; anything else is copied. "YYYYWWD" for 2024-01-03 gives "2024013".
    /// </summary>
    public struct YearWeekDay : IFormattable
    {
        public const string DefaultFormat = "YYYYWWD";

        public YearWeekDay(DateTime date)
        {
            // The ISO year can differ from date.Year around New Year: 2024-12-30 is the Monday of
            // week 1 of 2025, so Year is 2025 and Week is 1.
            Year = ISOWeek.GetYear(date);
            Week = ISOWeek.GetWeekOfYear(date);
            // DayOfWeek counts Sunday as 0, so Sunday becomes 7 and Monday through Saturday keep 1
            // to 6.
            Day = date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
        }

        public int Year { get; }

        public int Week { get; }

        public int Day { get; }

        public override string ToString()
        {
            return ToString(DefaultFormat, null);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A null or empty format uses DefaultFormat instead of producing an empty string.
            if (string.IsNullOrEmpty(format))
            {
                format = DefaultFormat;
            }

            var result = new StringBuilder();
            var i = 0;
            while (i < format.Length)
            {
                // Longer tokens are tried first, so "YYYY" is not read as two "YY" tokens and "WW"
                // is not read as two "W" tokens. "YYY" gives the two-digit year followed by a
                // literal Y.
                if (string.CompareOrdinal(format, i, "YYYY", 0, 4) == 0)
                {
                    result.Append(Year.ToString("0000", CultureInfo.InvariantCulture));
                    i += 4;
                }
                else if (string.CompareOrdinal(format, i, "YY", 0, 2) == 0)
                {
                    // Year % 100 keeps the last two digits, and the padding makes 2001 give "01".
                    result.Append((Year % 100).ToString("00", CultureInfo.InvariantCulture));
                    i += 2;
                }
                else if (string.CompareOrdinal(format, i, "WW", 0, 2) == 0)
                {
                    result.Append(Week.ToString("00", CultureInfo.InvariantCulture));
                    i += 2;
                }
                else if (format[i] == 'W')
                {
                    // A single W writes the week without padding, so week 3 gives "3" where WW
                    // gives "03".
                    result.Append(Week.ToString(CultureInfo.InvariantCulture));
                    i++;
                }
                else if (format[i] == 'D')
                {
                    result.Append(Day.ToString(CultureInfo.InvariantCulture));
                    i++;
                }
                else
                {
                    // Any other character, lowercase letters included, is copied as it is. There
                    // is no escape character, so a literal D or W cannot be output.
                    result.Append(format[i]);
                    i++;
                }
            }
            return result.ToString();
        }
    }
}
