/*
 * Looks up localized text under the key parameter_value, such as "status_2", in the Languages
 * resources. A key with no entry gives null.
 */
using CynoTix.assets.resources;
using System;
using System.Globalization;
using System.Text;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class SelectedItemToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Languages.ResourceManager.GetString($"{parameter}_{value}");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
