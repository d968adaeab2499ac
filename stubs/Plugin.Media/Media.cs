// Stand-in for Plugin.Media (not served by NuGet here): the "camera" hands back a copy of the photo
// file the host names in env var CYNOTIX_PHOTO; with none set it returns null, as a cancelled camera does.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium }

    public enum CameraDevice { Rear, Front }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public bool RotateImage { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public bool SaveMetaData { get; set; }
        public bool AllowCropping { get; set; }
        public CameraDevice DefaultCamera { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public Stream GetStreamWithImageRotatedForExternalStorage() => GetStream();
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; } = new FileMedia();
    }

    public class FileMedia : IMedia
    {
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            string source = Environment.GetEnvironmentVariable("CYNOTIX_PHOTO");
            if (string.IsNullOrEmpty(source) || !File.Exists(source))
                return Task.FromResult<MediaFile>(null);

            // The caller moves the photo away, so it gets a copy in a temporary folder.
            string dir = Path.Combine(Path.GetTempPath(), "cynotix-camera");
            Directory.CreateDirectory(dir);
            string name = string.IsNullOrEmpty(options?.Name) ? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg" : options.Name;
            string target = Path.Combine(dir, name);
            File.Copy(source, target, true);
            return Task.FromResult(new MediaFile(target));
        }
    }
}
