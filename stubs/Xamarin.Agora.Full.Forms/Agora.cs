// Stand-in for Xamarin.Agora.Full.Forms (not served by NuGet here): the session keeps its state
// (channel, mute flags, camera, speaker); there is no audio or video.
using Xamarin.Forms;

namespace Xamarin.Agora.Full.Forms
{
    public enum VideoAgoraProfile { Profile11 = 11 }

    public enum VideoDisplayMode { Hidden = 1, Fit = 2, Adaptive = 3 }

    public interface IAgoraService
    {
        void StartSession(string channel, string appId, string token, VideoAgoraProfile profile, bool swapWidthAndHeight, bool webSdkInteroperability);
        void EndSession();
        void SetAudioMute(bool muted);
        void SetVideoMute(bool muted);
        void SetSpeakerEnabled(bool enabled);
        void ToggleCamera();
    }

    public static class AgoraService
    {
        public static IAgoraService Current { get; set; } = new AgoraSession();
    }

    public class AgoraSession : IAgoraService
    {
        public string Channel { get; private set; }
        public bool InSession { get; private set; }
        public bool AudioMuted { get; private set; }
        public bool VideoMuted { get; private set; }
        public bool SpeakerEnabled { get; private set; }
        public bool FrontCamera { get; private set; } = true;

        /// <summary>
        /// Only the channel is kept here. The appId, token, profile and both flags are ignored,
        /// though a real Agora join needs the app ID and token.
        /// </summary>
        public void StartSession(string channel, string appId, string token, VideoAgoraProfile profile, bool swapWidthAndHeight, bool webSdkInteroperability)
        {
            Channel = channel;
            InSession = true;
        }

        public void EndSession()
        {
            InSession = false;
            Channel = null;
        }

        public void SetAudioMute(bool muted) => AudioMuted = muted;
        public void SetVideoMute(bool muted) => VideoMuted = muted;
        public void SetSpeakerEnabled(bool enabled) => SpeakerEnabled = enabled;
        public void ToggleCamera() => FrontCamera = !FrontCamera;
    }

    // A video surface with nothing to show.
    public class AgoraVideoView : View
    {
        public static readonly BindableProperty ModeProperty =
            BindableProperty.Create(nameof(Mode), typeof(VideoDisplayMode), typeof(AgoraVideoView), VideoDisplayMode.Hidden);

        public static readonly BindableProperty IsStaticProperty =
            BindableProperty.Create(nameof(IsStatic), typeof(bool), typeof(AgoraVideoView), false);

        public static readonly BindableProperty IsVideoMutedProperty =
            BindableProperty.Create(nameof(IsVideoMuted), typeof(bool), typeof(AgoraVideoView), false);

        public VideoDisplayMode Mode
        {
            get => (VideoDisplayMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        public bool IsStatic
        {
            get => (bool)GetValue(IsStaticProperty);
            set => SetValue(IsStaticProperty, value);
        }

        public bool IsVideoMuted
        {
            get => (bool)GetValue(IsVideoMutedProperty);
            set => SetValue(IsVideoMutedProperty, value);
        }

        public uint StreamUID { get; set; }
    }
}
