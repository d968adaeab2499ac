/*
 * Binding converter that maps a boxed int to true when it is positive. Converting back returns
 * null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class DevicesLogConnectedToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
