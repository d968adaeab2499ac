using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    /// <summary>
    /// Shows the bound text in upper case; null stays null.
    /// </summary>
    public class UpperCaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString().ToUpper(culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
