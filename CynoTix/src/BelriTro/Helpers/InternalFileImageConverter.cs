/*
 * Resolves a bare file name against the app's personal documents folder and returns that file as
 * an image.
 */
using BelriTro.Helpers;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class InternalFileImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string fileName = (string)value;

            if (string.IsNullOrWhiteSpace(fileName))
                return null;

            string documentFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // For example "photo.jpg" becomes the documents folder path, a forward slash, then
            // "photo.jpg".
            string filePath = documentFolder + "/" + fileName;

            bool exists = System.IO.File.Exists(filePath);
            if (!exists)
            {
                // A missing file falls back to the embedded resource named by the parameter. With
                // no parameter the result is null.
                if (parameter != null)
                    return ImageSource.FromResource((string)parameter);

                return null;
            }

            return ImageSource.FromFile(filePath);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
