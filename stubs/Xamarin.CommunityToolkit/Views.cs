// Stand-in for Xamarin.CommunityToolkit CameraView and AvatarView (no camera here): plain views
// that keep the properties the app's XAML and code set.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum CameraOptions
    {
        Front,
        Back
    }

    public enum CameraCaptureMode
    {
        Default,
        Video
    }

    public enum CameraFlashMode
    {
        Off
    }

    public class CameraView : View
    {
        public CameraOptions CameraOptions { get; set; }
        public CameraCaptureMode CaptureMode { get; set; }
        public CameraFlashMode FlashMode { get; set; }
    }

    public class AvatarView : View
    {
        public string Text { get; set; }
        public double Size { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    // The app imports this namespace (FoodsVM) without using a type from it; the namespace only
    // has to exist.
    internal static class ObjectModelNamespace
    {
    }
}
