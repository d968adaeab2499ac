// Stand-in for Xamarin.Essentials Launcher (no other apps here): what would be opened (tel:, mailto:,
// a URL or a file) is written to the Console and kept in Launcher.LastOpened.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static string LastOpened { get; private set; }

        public static Task OpenAsync(string uri) => Open(uri);

        public static Task OpenAsync(Uri uri) => Open(uri.OriginalString);

        public static Task OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);

        static Task Open(string target)
        {
            LastOpened = target;
            Console.WriteLine("[Launcher] open " + target);
            return Task.CompletedTask;
        }
    }
}
