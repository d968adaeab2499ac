/*
 * Binding converter that formats a DateTime without changing its time zone. It uses the converter
 * parameter as the format string when given and the default format otherwise. Null becomes an
 * empty string, and converting back throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            DateTime time = (DateTime)value;

            if (parameter != null)
            {
                return time.ToString(parameter.ToString());
            }
            else
            {
                return time.ToString();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
