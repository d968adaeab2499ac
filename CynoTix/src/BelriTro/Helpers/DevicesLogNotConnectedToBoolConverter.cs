/*
 * Binding converter that gives true only for a boxed int equal to 0 or -2. Null gives false, and
 * so does -1, as it also does in the positive check. Converting back returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class DevicesLogNotConnectedToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value != null && ((int)value == 0 || (int)value == -2));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
