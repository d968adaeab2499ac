/*
 * Binding converter between a double and entry text. A null source shows as 0. Text that is null,
 * empty, not a string or not parseable converts back to 0.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    class DoubleEmptyToZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 0;

            return (double)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return 0;

            var stringValue = value as string;

            if(string.IsNullOrEmpty(stringValue))
            {
                return 0;
            }

            // double.TryParse here uses the current thread culture, not the culture argument. A
            // parsed zero comes back as an int 0, while other results stay doubles.
            if(double.TryParse(stringValue, out double realValue))
            {
                if(realValue == 0)
                {
                    return 0;
                }

                return realValue;
            }

            return 0;
        }
    }
}
