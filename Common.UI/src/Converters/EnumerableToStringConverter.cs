using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Common.UI.Converters
{
    /// <summary>
    /// Shows a collection as its items' texts joined with ", " (the parameter, if given, is the
    /// separator). A string or a non-collection passes through.
    /// </summary>
    public class EnumerableToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string || !(value is IEnumerable enumerable))
                return value;
            string separator = parameter as string ?? ", ";
            return string.Join(separator, enumerable.Cast<object>().Where(o => o != null).Select(o => System.Convert.ToString(o, culture)));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
