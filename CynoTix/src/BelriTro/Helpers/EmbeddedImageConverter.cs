/*
 * Binding converter that turns an embedded resource id into an ImageSource and returns null for
 * blank ids. The bound value must be a string or null, since the cast throws otherwise. Converting
 * back returns null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class EmbeddedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string embeddedImageName = (string)value;

            if (string.IsNullOrWhiteSpace(embeddedImageName))
            {
                return null;
            }

            return ImageSource.FromResource(embeddedImageName);
        }

        // Cannot convert back
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
