using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    /// <summary>
    /// The opposite of IsNullOrEmptyToBoolConverter: true when the value is null or an empty
    /// string.
    /// </summary>
    public class IsNullOrEmptyToBoolNegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
