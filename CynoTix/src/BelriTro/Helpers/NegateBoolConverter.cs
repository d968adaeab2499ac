using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    /// <summary>
    /// Gives the opposite of a bool, both ways; a null value counts as false.
    /// </summary>
    public class NegateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
