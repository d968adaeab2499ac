/*
 * Gives the light grey colour when the bound value equals the converter parameter and white
 * otherwise. Converting back gives true only for the grey colour string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class SelectedItemToColorLightConverter : IValueConverter
    {
        readonly string deselectedColor = "#FFFFFF";
        readonly string selectedColor = "#F0F0F0";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equals is called on value, so value must not be null; parameter may be.
            if (!value.Equals(parameter))
                return deselectedColor;

            return selectedColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value == selectedColor ? true : false;
        }
    }
}
