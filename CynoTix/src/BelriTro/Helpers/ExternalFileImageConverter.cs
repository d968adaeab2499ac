/*
 * Two binding converters turn a string from a view into an image. ExternalFileImageConverter
 * passes the file name, and a default resource name taken from the converter parameter, to
 * DirectoryHelper. FileImageConverter treats the value as a full path. Neither converts back.
 */
using BelriTro.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class ExternalFileImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fileName = (string)value;
            string defaultResource = (string)parameter;

            return DirectoryHelper.GetImageFromExternalDirectory(fileName, defaultResource);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class FileImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string filePath = (string)value;

            if (string.IsNullOrWhiteSpace(filePath))
                return null;

            // A blank path or a file that does not exist gives null, so the bound image shows
            // nothing.
            bool exists = System.IO.File.Exists(filePath);
            if (!exists)
                return null;

            return ImageSource.FromFile(filePath);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
