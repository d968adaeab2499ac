/*
 * Builds directory paths under three roots: a fixed Android external-storage path,
 * Globals.ExternalAppFolder and the Xamarin.Essentials app data directory. Each method creates its
 * directory if missing and returns the path. Images are looked up in Globals.ExternalAppFolder.
 */
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    public class DirectoryHelper
    {
        /// <summary>
        /// Directory.CreateDirectory also creates any missing parent folders, so a nested
        /// directoryName such as "a/b" works in all three methods.
        /// </summary>
        public static string CreateExternalDirectory(string directoryName)
        {
            string externalDirectoryPath = Path.Combine("/storage/emulated/0/Android/data/it.belritro.cynotix/files", directoryName);

            // Create directory if not exists
            if (!Directory.Exists(externalDirectoryPath))
            {
                Directory.CreateDirectory(externalDirectoryPath);
            }

            return externalDirectoryPath;
        }

        public static string CreatePublicDirectory(string directoryName)
        {
            string publicDirectoryPath = Path.Combine(Globals.ExternalAppFolder, directoryName);

            // Create directory if not exists
            if (!Directory.Exists(publicDirectoryPath))
            {
                Directory.CreateDirectory(publicDirectoryPath);
            }

            return publicDirectoryPath;
        }

        public static string CreatePrivateDirectory(string directoryName)
        {
            string privateDirectoryPath = Path.Combine(FileSystem.AppDataDirectory, directoryName);

            // Create directory if not exists
            if (!Directory.Exists(privateDirectoryPath))
            {
                Directory.CreateDirectory(privateDirectoryPath);
            }

            return privateDirectoryPath;
        }

        /// <summary>
        /// Returns null for a blank name. When the file is missing, it falls back to the embedded
        /// resource named by defaultInternalImage, or to null without one. The file path is built
        /// by joining folder and name with "/".
        /// </summary>
        public static ImageSource GetImageFromExternalDirectory(string imageName, string defaultInternalImage = null)
        {
            if (string.IsNullOrWhiteSpace(imageName))
            {
                return null;
            }

            if (!File.Exists(Globals.ExternalAppFolder + "/" + imageName))
            {
                if (defaultInternalImage != null)
                {
                    return ImageSource.FromResource(defaultInternalImage);
                }
                else
                {
                    return null;
                }
            }

            return ImageSource.FromFile(Globals.ExternalAppFolder + "/" + imageName);
        }
    }
}
