/*
 * Binding converter that shows a DateTime in local time with the format string passed as the
 * converter parameter. Null shows as an empty string, and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class DateTime2LocalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            DateTime time = (DateTime)value;

            return time.ToLocalTime().ToString(parameter.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
