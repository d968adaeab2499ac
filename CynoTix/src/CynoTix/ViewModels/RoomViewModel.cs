/*
 * Backs a video-call screen. The constructor creates six commands that route taps to handlers.
 * Four of them flip a bool property, which raises a change notification, and then call the service
 * held in _agoraService. Ending the call is guarded by _isEnded, so the service's EndSession runs
 * at most once per instance. The view learns of it through a property-change notification rather
 * than a return value.
 */
using Xamarin.Forms;
using BelriTro.ViewModels;
using Xamarin.Agora.Full.Forms;
using BelriTro.Models;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using CynoTix.Helpers;
using IxreLio.Models;
using Acr.UserDialogs;
using BelriTro.Helpers;
using CynoTix.assets.resources;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// Video-call controls. Each toggle flips its own flag first and then passes the new value to
    /// the call service, so flag and service stay in step.
    /// </summary>
    public class RoomViewModel : BaseViewModel
    {
        /// <summary>
        /// nameof yields the constant's own name, so these hold "PermissionDenied" and
        /// "EndSession"; the second matches the notification OnEndSession raises.
        /// </summary>
        public const string PermissionDenied = nameof(PermissionDenied);
        public const string EndSession = nameof(EndSession);

        public Command EndSessionCommand { get; }
        public Command AudioMuteCommand { get; }
        public Command VideoMuteCommand { get; }
        public Command SpeakerCommand { get; }
        public Command SwitchCameraCommand { get; }
        public Command VideoTapCommand { get; }

        /// <summary>
        /// Set only by OnEndSession and never reset, so later end requests on the same instance are
        /// ignored.
        /// </summary>
        private bool _isEnded;

        private IAgoraService _agoraService;
        public bool IsAudioMute
        {
            get => _isAudioMute;
            set => SetProperty(ref _isAudioMute, value);
        }

        public bool IsVideoMute
        {
            get => _isVideoMute;
            set => SetProperty(ref _isVideoMute, value);
        }

        public bool IsSpeakerEnabled
        {
            get => _isSpeakerEnabled;
            set => SetProperty(ref _isSpeakerEnabled, value);
        }

        public bool IsCameraSwitched
        {
            get => _isCameraSwitched;
            set => SetProperty(ref _isCameraSwitched, value);
        }
        private bool _isAudioMute;
        private bool _isVideoMute;
        private bool _isSpeakerEnabled;
        private bool _isCameraSwitched;
        public RoomViewModel()
        {
            // Each command forwards its CommandParameter to the handler as param; only TapVideo
            // and OnEndSession look at it.
            EndSessionCommand = new Command(OnEndSession);
            AudioMuteCommand = new Command(OnAudioMute);
            VideoMuteCommand = new Command(OnVideoMute);
            SpeakerCommand = new Command(OnSpeaker);
            SwitchCameraCommand = new Command(SwitchCamera);
            VideoTapCommand = new Command(TapVideo);
        }

        private void TapVideo(object param)
        {
            // A parameter that is not an AgoraVideoView, including null, leaves everything
            // unchanged.
            if (param is AgoraVideoView videoView)
            {
                // Cycles the display mode through 1, 2 and 3: 1 becomes 2, 2 becomes 3, and 3
                // wraps back to 1.
                int idx = (int)videoView.Mode + 1;
                videoView.Mode = (VideoDisplayMode)(idx < 4 ? idx : 1);
            }
        }

        private void SwitchCamera(object param)
        {
            // IsCameraSwitched ends up true after an odd number of switches. Unlike the other
            // toggles, no value is passed to the service here.
            IsCameraSwitched = !IsCameraSwitched;
            _agoraService.ToggleCamera();
        }

        private void OnSpeaker(object param)
        {
            IsSpeakerEnabled = !IsSpeakerEnabled;
            _agoraService.SetSpeakerEnabled(IsSpeakerEnabled);
        }

        private void OnAudioMute(object param)
        {
            IsAudioMute = !IsAudioMute;
            _agoraService.SetAudioMute(IsAudioMute);
        }

        private void OnVideoMute(object param)
        {
            IsVideoMute = !IsVideoMute;
            _agoraService.SetVideoMute(IsVideoMute);
        }

        private void OnEndSession(object param)
        {
            // Ensures the session is ended only once, even if the command fires several times.
            if (_isEnded)
                return;

            // The flag is set before the service call, so a repeated command is already blocked
            // while EndSession runs.
            _isEnded = true;

            _agoraService.EndSession();

            // Only a call without a parameter raises the EndSession notification for the view.
            if (param == null)
                OnPropertyChanged("EndSession");
        }

        public void Init()
        {
        }

        private void OnNewStream(uint arg1, int arg2, int arg3)
        {

        }

        private void OnDisconnected(uint obj)
        {
        }
    }
}
