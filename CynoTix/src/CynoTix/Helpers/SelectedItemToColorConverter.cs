/*
 * Turns a bound value into a hex color string: the gray selected color when the value equals the
 * converter parameter, light gray otherwise; converting back gives true only for the selected
 * color string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CynoTix.Helpers
{
    public class SelectedItemToColorConverter : IValueConverter
    {
        readonly string deselectedColor = "#F0F0F0"; // light-gray
        readonly string selectedColor = "#989898"; // gray
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Static object.Equals is used, so two nulls count as selected, and a boxed value
            // matches only a parameter of equal type and value.
            if (!Equals(value, parameter))
            {
                return deselectedColor;
            }
            return selectedColor;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((string)value) == selectedColor ? true : false;
        }
    }

}
