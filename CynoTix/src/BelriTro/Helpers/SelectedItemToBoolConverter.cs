using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    /// <summary>
    /// True when the bound value equals the converter parameter, compared as text ignoring case,
    /// e.g. Gender "M" with parameter M, or a context "Config" with parameter config.
    /// </summary>
    public class SelectedItemToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.Equals(value?.ToString(), parameter?.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
