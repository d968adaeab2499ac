/*
 * Reports whether the bound string array holds the converter parameter, using exact,
 * case-sensitive string equality; for example {"a","b"} with parameter "b" gives true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class InArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string[] values = (string[])value;
            return Array.Exists(values, element => element == (string) parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
