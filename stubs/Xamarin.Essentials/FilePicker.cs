// Stand-in for Xamarin.Essentials FilePicker (no person to pick here): the picked file is the path
// in the env var CYNOTIX_PICK_FILE; unset means the user cancelled (null).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync()
        {
            string path = Environment.GetEnvironmentVariable("CYNOTIX_PICK_FILE");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }
    }
}
