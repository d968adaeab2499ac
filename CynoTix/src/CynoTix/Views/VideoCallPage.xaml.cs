/*
 * Runs the video call screen. The constructor keeps the display awake and stores the event type
 * and call info. Each appearance adjusts the layout by WithMonitor and hands the stored event to
 * the view model. Property-change notifications from the view model drive dropping the call,
 * leaving the page, or attaching local video.
 */
using CynoTix.Services;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using BelriTro.Models;
using BelriTro.Services.Messaging;
using System;
using System.Threading.Tasks;
using Xamarin.Agora.Full.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoCallPage : ContentPage
    {
        SignalREventType  _eventType;
        VideoCallInfo _videoCallInfo;
        public VideoCallPage(SignalREventType eventType, VideoCallInfo videoCallInfo)
        {
            InitializeComponent();
            DeviceDisplay.KeepScreenOn = true;
            _videoCallInfo = videoCallInfo;
            _eventType = eventType;
        }

        async Task OnAppearingAsync()
        {
            await ((VideoCallViewModel)BindingContext).OnAppearing(_eventType, _videoCallInfo);
            // Cleared once the view model has handled it, so any later appearance passes None
            // instead of replaying the original event.
            _eventType = SignalREventType.None;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (_videoCallInfo.WithMonitor)
            {
                // Applied only when WithMonitor is true and never reset, so the margin stays in
                // place on later appearances.
                frmRemoteVideo.Margin = new Thickness(10, 130, 10, 320);
            }
            frmVideoCallMeasure.IsVisible = _videoCallInfo.WithMonitor;
            // Not awaited, so OnAppearing returns before the view model's OnAppearing finishes.
            OnAppearingAsync();
        }

        internal void UpdateMeasure(MeasuresLog measuresLog)
        {
            if(_videoCallInfo.WithMonitor)
            {
                frmVideoCallMeasure.UpdateMeasure(measuresLog);
            }
        }

        internal void AcceptedVideoCall(VideoCallInfo videoCallInfo)
        {
            ((VideoCallViewModel)BindingContext).AcceptedVideoCall(videoCallInfo);
        }

        internal void DroppedVideoCall(VideoCallInfo videoCallInfo)
        {
            ((VideoCallViewModel)BindingContext).DroppedVideoCall();
        }

        /// <summary>
        /// Reacts only to the property name; the property values themselves are not read here.
        /// </summary>
        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(VideoCallViewModel.DismissCommand):
                    ((VideoCallViewModel)BindingContext).DropVideoCall();
                    break;
                case nameof(VideoCallViewModel.NavigateBack):
                    // Undoes the constructor's keep-awake setting before the page is popped.
                    DeviceDisplay.KeepScreenOn = false;
                    await Navigation.PopAsync();
                    break;
                case nameof(VideoCallViewModel.CallStarted):
                    // A new view is built on every CallStarted notification and replaces whatever
                    // frmLocalVideo held before.
                    var videoView = new AgoraVideoView
                    {
                        StreamUID = 0,
                        IsStatic = true
                    };
                    frmLocalVideo.Content = videoView;
                    break;
            }
        }
    }
}
