using System;
using System.Globalization;
using System.Windows.Data;

namespace Common.UI.Converters
{
    /// <summary>
    /// Shows true as a check mark and false or null as nothing.
    /// </summary>
    public class BooleanToDoneMarkConverter : IValueConverter
    {
        public const string DoneMark = "\u2714";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? DoneMark : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == DoneMark;
        }
    }
}
