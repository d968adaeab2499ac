using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    /// <summary>
    /// True when the value holds something: not null and, for a string, not empty. Used to show
    /// an element only when its bound text or object is set.
    /// </summary>
    public class IsNullOrEmptyToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
