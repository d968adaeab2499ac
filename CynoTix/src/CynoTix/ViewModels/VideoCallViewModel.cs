/*
 * Drives a video call through ringing, joining an Agora session and hang-up. OnAppearing checks
 * camera and microphone permissions and then starts a tone. An IncomingVideoCall event rings until
 * AcceptCommand accepts the call through Globals.SignalR. Any other event type, except
 * OutcomingVideoCall which is ignored, joins at once through AcceptedVideoCall. Both paths end in
 * StartAgoraRoom, which sets _callStartTime on the main thread; the one-second call timer and
 * DroppedVideoCall share that field, and DroppedVideoCall uses it as a once-only guard. The view
 * is signalled with change notifications named by NavigateBack and CallStarted, which are signal
 * names rather than properties.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using BelriTro.ViewModels;
using Xamarin.Agora.Full.Forms;
using CynoTix.Services.MediaPlayer;
using BelriTro.Services.Messaging;
using CynoTix.Services.Bluetooth;
using Xamarin.Essentials;
using Acr.UserDialogs;
using CynoTix.assets.resources;
using System.Windows.Input;

namespace CynoTix.ViewModels
{
    public class VideoCallViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised through OnPropertyChanged as a signal name. DroppedVideoCall raises it from its
        /// finally block, so it fires even when teardown returns early at its guard or throws.
        /// </summary>
        public const string NavigateBack = nameof(NavigateBack);
        /// <summary>
        /// Raised by StartAgoraRoom right after StartSession returns and before the camera toggle
        /// and start time.
        /// </summary>
        public const string CallStarted = nameof(CallStarted);

        /// <summary>
        /// Set only inside StartAgoraRoom's main-thread callback and cleared on teardown. The mute
        /// and camera commands call it directly, so they assume a started session.
        /// </summary>
        private IAgoraService _agoraService;
        /// <summary>
        /// Decides the order of SourceId and DestId when DroppedVideoCall stops the measure
        /// monitor.
        /// </summary>
        private bool _incoming;

        private string _destIcon;
        public string DestIcon
        {
            get => _destIcon;
            set => SetProperty(ref _destIcon, value);
        }

        private string _destName;
        public string DestName
        {
            get => _destName;
            set => SetProperty(ref _destName, value);
        }

        private bool _ringing;
        public bool Ringing
        {
            get => _ringing;
            set => SetProperty(ref _ringing, value);
        }

        private bool _incomingVideoCall;
        public bool IncomingVideoCall
        {
            get => _incomingVideoCall;
            set => SetProperty(ref _incomingVideoCall, value);
        }

        private string _messageLabel;
        public string MessageLabel
        {
            get => _messageLabel;
            set => SetProperty(ref _messageLabel, value);
        }

        private bool _isAudioMute;
        public bool IsAudioMute
        {
            get => _isAudioMute;
            set => SetProperty(ref _isAudioMute, value);
        }

        private bool _isVideoMute;
        public bool IsVideoMute
        {
            get => _isVideoMute;
            set => SetProperty(ref _isVideoMute, value);
        }

        private bool _isCameraSwitched;
        public bool IsCameraSwitched
        {
            get => _isCameraSwitched;
            set => SetProperty(ref _isCameraSwitched, value);
        }

        private bool _isMeasureMonitor;
        public bool IsMeasureMonitor
        {
            get => _isMeasureMonitor;
            set => SetProperty(ref _isMeasureMonitor, value);
        }

        /// <summary>
        /// Non-null from the moment StartAgoraRoom finishes starting a session until
        /// DroppedVideoCall clears it; both the call timer and the teardown stop when it is null.
        /// </summary>
        private DateTime? _callStartTime;

        private TimeSpan _callTime;

        /// <summary>
        /// Recomputed each second by StartTimerCall as now minus _callStartTime. For example, a
        /// start at 10:00:00 and a tick at 10:01:05 give 00:01:05.
        /// </summary>
        public TimeSpan CallTime
        {
            get => _callTime;
            set => SetProperty(ref _callTime, value);
        }

        public Command EndSessionCommand { get; }


        private async Task NotifyDebugEvent(string eventString)
        {
        }

        /// <summary>
        /// Signals the hang-up to the other side first, when the call's info is known, then tears
        /// down locally.
        /// </summary>
        public void DropVideoCall()
        {
            if (_videoCallInfo != null)
                Globals.SignalR.DropVideoCall(_videoCallInfo.CallId);
            DroppedVideoCall();
        }

        /// <summary>
        /// The teardown runs at most once per call. The first run clears _callStartTime, and later
        /// runs, for example a disconnect after the local hang-up, return at once. A call that was
        /// rejected or abandoned while still ringing never set a start time, so only its ringing
        /// is stopped.
        /// </summary>
        public void DroppedVideoCall()
        {
            try
            {
                if (Ringing)
                {
                    Ringing = false;
                    AudioPlayerService.StopAudio();
                }

                if (!_callStartTime.HasValue)
                    return;

                NotifyDebugEvent("Drop video call");

                // Cleared before the session is ended. Any later call, even one raised while
                // EndSession runs, returns at the guard above, and the call timer stops on its
                // next tick.
                _callStartTime = null;

                if(_agoraService != null)
                {
                    _agoraService.EndSession();
                    _agoraService = null;
                }

                // The callee passes DestId first, the same order AcceptVideoCall used to start the
                // monitor, and the caller passes SourceId first.
                if(_videoCallInfo.WithMonitor)
                {
                    if(_incoming)
                        BleBackgroundTasks.StopMeasureMonitor(_videoCallInfo.DestId, _videoCallInfo.SourceId);
                    else
                        BleBackgroundTasks.StopMeasureMonitor(_videoCallInfo.SourceId, _videoCallInfo.DestId);

                }


                NotifyDebugEvent("Call ended");
            }
            catch (Exception e)
            {
                // Exceptions are swallowed here; the finally block still clears the service and
                // raises NavigateBack.
                NotifyDebugEvent("ERROR DROP " + e.Message);
            }
            finally
            {
                // Cleared again here because an exception from EndSession skips the assignment
                // inside the try.
                _agoraService = null;
                OnPropertyChanged(nameof(NavigateBack));
            }
        }

        public Command AudioMuteCommand { get; }

        private void OnAudioMute(object param)
        {
            // Flips the bound flag and passes the new value, so true means muted.
            IsAudioMute = !IsAudioMute;
            _agoraService.SetAudioMute(IsAudioMute);
        }

        public Command VideoMuteCommand { get; }
        private void OnVideoMute(object param)
        {
            IsVideoMute = !IsVideoMute;
            _agoraService.SetVideoMute(IsVideoMute);
        }

        private bool _callWithMonitor;
        public bool CallWithMonitor
        {
            get => _callWithMonitor;
            set => SetProperty(ref _callWithMonitor, value);
        }

        public Command SpeakerCommand { get; }

        public Command SwitchCameraCommand { get; }
        private void SwitchCamera(object param)
        {
            // ToggleCamera takes no argument, so this flag only tracks how often the user toggled
            // it. StartAgoraRoom's own initial toggle does not change it.
            IsCameraSwitched = !IsCameraSwitched;
            _agoraService.ToggleCamera();
        }

        public Command VideoTapCommand { get; }

        /// <summary>
        /// DismissCommand, RejectCommand and AcceptCommand are not built here; their getters create
        /// a new Command on every read.
        /// </summary>
        public VideoCallViewModel()
        {
            EndSessionCommand = new Command(OnEndSession);
            AudioMuteCommand = new Command(OnAudioMute);
            VideoMuteCommand = new Command(OnVideoMute);
            SwitchCameraCommand = new Command(SwitchCamera);
        }


        private VideoCallInfo _videoCallInfo;
        public async Task OnAppearing(SignalREventType eventType, VideoCallInfo videoCallInfo)
        {        
            // Returns before anything is stored, leaving any earlier call info in place.
            if (eventType == SignalREventType.OutcomingVideoCall)
                return;

            // Stored before the permission checks, so a DropVideoCall after a refused permission
            // can still send this CallId to the server.
            _videoCallInfo = videoCallInfo;

            NotifyDebugEvent("Check permissions (camera)");
            var cameraStatus = await Globals.CheckAndRequestCameraPermission();
            if (cameraStatus != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Languages.you_have_not_provided_the_necessary_permissions);
                return;
            }

            NotifyDebugEvent("Check permissions (mic)");
            var micStatus = await Globals.CheckAndRequestMicrophonePermission();
            if (micStatus != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Languages.you_have_not_provided_the_necessary_permissions);
                return;
            }

            _incoming = eventType == SignalREventType.IncomingVideoCall;

            MessageLabel = _incoming ? "Videochiamata in entrata..." : "Avvio videochiamata...";
            NotifyDebugEvent(MessageLabel);

            Ringing = true;

            // On an incoming call the other party is the source of the call info; otherwise it is
            // the destination.
            if (_incoming)
            {
                IncomingVideoCall = true;
                AudioPlayerService.StartIncomingCallAudio();
                DestIcon = videoCallInfo.SourceIcon();
                DestName = videoCallInfo.SourceName;
            }
            else
            {
                IncomingVideoCall = false;
                AudioPlayerService.StartIdleCallAudio();
                DestIcon = videoCallInfo.DestIcon();
                DestName = videoCallInfo.DestName;
                // Stops the tone just started and joins the room with the same info, without
                // waiting for the server.
                AcceptedVideoCall(videoCallInfo);
            }
        }

        /// <summary>
        /// Device.StartTimer repeats while the callback returns true. The timer ends on the first
        /// tick after _callStartTime is cleared. Callers do not await this method.
        /// </summary>
        private async Task StartTimerCall()
        {
            Device.StartTimer(TimeSpan.FromSeconds(1),() =>
            {
                if (!_callStartTime.HasValue)
                    return false;

                CallTime = DateTime.Now - _callStartTime.Value;
                return true;
            });
        }


        /// <summary>
        /// Joins using the given info as it stands. Unlike AcceptVideoCall, it makes no server
        /// request and starts no monitor.
        /// </summary>
        internal void AcceptedVideoCall(VideoCallInfo videoCallInfo)
        {
            Ringing = false;
            AudioPlayerService.StopAudio();
            _videoCallInfo = videoCallInfo;
            StartAgoraRoom();
        }
      
        /// <summary>
        /// Accepts an incoming call on the server and uses the call info the server returns. A null
        /// reply leaves the call unjoined and its info as it was, and the ringing has already been stopped.
        /// </summary>
        private async Task AcceptVideoCall()
        {
            Ringing = false;
            AudioPlayerService.StopAudio();

            VideoCallInfo acceptedInfo = await Globals.SignalR.AcceptVideoCall(_videoCallInfo.CallId);
            if (acceptedInfo == null)
                return;
            _videoCallInfo = acceptedInfo;

            // The monitor is started with DestId then SourceId, the order DroppedVideoCall uses to
            // stop it on the incoming side.
            if (_videoCallInfo.WithMonitor)
            {
                BleBackgroundTasks.StartMeasureMonitor(new MeasureMessagePayload { MeasureId = 0, Background = true,  Monitor = true }, _videoCallInfo.DestId, _videoCallInfo.SourceId);
            }

            StartAgoraRoom();
        }

        /// <summary>
        /// Does nothing but log if a service already exists, so a repeated accept does not open a
        /// second session. The work is queued on the main thread, so this returns before the
        /// session starts. If StartSession throws, _callStartTime stays null, and a later
        /// DroppedVideoCall stops only the ringing and clears the service in its finally block.
        /// </summary>
        private void StartAgoraRoom()
        {
            NotifyDebugEvent("Start agora room");

            if (_agoraService == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        _agoraService = AgoraService.Current;

                        NotifyDebugEvent("Start session " + _videoCallInfo.Channel + " - " + _videoCallInfo.Token);

                        _agoraService.StartSession(_videoCallInfo.Channel, "YOUR_AGORA_APP_ID", _videoCallInfo.Token, VideoAgoraProfile.Profile11, false, true);

                        OnPropertyChanged(nameof(CallStarted));
                        // Toggles the camera once at start; IsCameraSwitched is left unchanged.
                        _agoraService.ToggleCamera();

                        // Set only after StartSession succeeded. This marks the call as live for
                        // the timer and the teardown guard.
                        _callStartTime = DateTime.Now;

                        StartTimerCall();

                        NotifyDebugEvent("Call started");
                    }
                    catch (Exception e)
                    {
                        NotifyDebugEvent(e.Message);
                    }
                });
            }
            else
                NotifyDebugEvent("ERROR Agora service null");
        }

        private void OnNewStream(uint arg1, int arg2, int arg3)
        {
            NotifyDebugEvent("New stream " + arg1 + "-" + arg2 + "-" + arg3);
            Console.WriteLine("Stream");
        }

        /// <summary>
        /// A remote disconnect takes the same path as a local hang-up, so the server is signalled
        /// too; the guard in DroppedVideoCall keeps the teardown to one run.
        /// </summary>
        private void OnDisconnected(uint obj)
        {
            NotifyDebugEvent("Disconnected");
            DropVideoCall();
        }

        private void OnEndSession()
        {
            DropVideoCall();
        }

        /// <summary>
        /// Executing it raises a change notification under its own name as a signal. RejectCommand
        /// raises this same name, so the view sees reject and dismiss alike.
        /// </summary>
        public ICommand DismissCommand
        {
            get => new Command((item) =>
            {
                OnPropertyChanged(nameof(DismissCommand));
            });
        }

        public ICommand RejectCommand
        {
            get => new Command((item) =>
            {
                OnPropertyChanged(nameof(DismissCommand));
            });
        }

        /// <summary>
        /// AcceptVideoCall is started without awaiting, so the command returns before the server
        /// replies.
        /// </summary>
        public ICommand AcceptCommand
        {
            get => new Command((item) =>
            {
                AcceptVideoCall();
            });
        }


    }

}
