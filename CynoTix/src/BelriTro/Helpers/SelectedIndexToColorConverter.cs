/*
 * Maps a numeric string to one of three hex colours by index; a null or empty value gives an empty
 * string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class SelectedIndexToColorConverter : IValueConverter
    {
        /// <summary>
        /// Valid indexes are 0 to 2, so a value of "1" parses to 1 and gives "#FF0000".
        /// </summary>
        readonly string[] colors = { "#4D4D4D", "#FF0000", "#FF0099" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty((string)value))
                return "";

            int selectedIndex = int.Parse((string)value);
            return colors[selectedIndex];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
