/*
 * Convert adds the parameter and ConvertBack subtracts it, so a two-way binding gives back the
 * value it started from. Both parse with the invariant culture, so a XAML parameter such as "12.5"
 * reads the same on any locale.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BriveMex.MainUI.Converters
{
    /// <summary>
    /// Adds the converter parameter to a number, e.g. a column's ActualWidth plus the indent of a
    /// detail grid.
    /// </summary>
    public class AddNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value stays null and is not turned into 0.
            if (value == null)
                return null;
            double number = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // With no parameter the value passes through unchanged, only as a double. Example:
            // value 200 and parameter "20" give 220.0, and ConvertBack turns 220 back into 200.
            double addition = parameter == null ? 0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return number + addition;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;
            double number = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            double addition = parameter == null ? 0 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            return number - addition;
        }
    }
}
