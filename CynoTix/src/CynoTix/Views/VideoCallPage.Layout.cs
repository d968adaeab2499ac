/*
 * Builds the video call page in code: header, call timer, video frames, call buttons and a ringing
 * overlay, bound to a new VideoCallViewModel.
 */
using System.Collections.Generic;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using BelriTro.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Agora.Full.Forms;

namespace CynoTix.Views
{
    public partial class VideoCallPage : ContentPage
    {
        private Frame frmRemoteVideo;
        private Frame frmLocalVideo;
        private AgoraVideoView RemoteVideo;
        private VideoCallMeasureFrame frmVideoCallMeasure;

        /// <summary>
        /// Children are drawn in the order they are added, so the ringing overlay, added last,
        /// covers the call view while Ringing is true.
        /// </summary>
        private void InitializeComponent()
        {
            var negateBoolConverter = new NegateBoolConverter();

            var imageStyle = new Style(typeof(Image));
            imageStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            imageStyle.Setters.Add(new Setter { Property = HeightRequestProperty, Value = 70d });
            imageStyle.Setters.Add(new Setter { Property = WidthRequestProperty, Value = 70d });
            imageStyle.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = Color.Transparent });

            Resources = new ResourceDictionary();
            Resources.Add("NegateBoolConverter", negateBoolConverter);
            Resources.Add(imageStyle);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            CompressedLayout.SetIsHeadless(this, true);
            SetDynamicResource(BackgroundColorProperty, "Elevation0BackgroundColor");

            var viewModel = new VideoCallViewModel();
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            var layout = new AbsoluteLayout();

            // Header
            var header = new LineHeader();
            AbsoluteLayout.SetLayoutBounds(header, new Rectangle(0, 0, 1, 82));
            AbsoluteLayout.SetLayoutFlags(header, AbsoluteLayoutFlags.WidthProportional);
            header.SetDynamicResource(LineHeader.IconColorProperty, "ServiceColor_videocall");
            header.SetValue(LineHeader.IconTextProperty, "\uF095");
            header.SetValue(LineHeader.BackButtonVisibleProperty, false);
            header.Title = (string)((IMarkupExtension)new TranslateExtension { Text = "videocall_title" }).ProvideValue(null);
            header.PropertyChanged += OnPropertyChanged;
            layout.Children.Add(header);

            // Call time
            var callTimeLabel = new Label
            {
                Margin = new Thickness(10),
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 18
            };
            AbsoluteLayout.SetLayoutBounds(callTimeLabel, new Rectangle(1, 0, 80, 50));
            AbsoluteLayout.SetLayoutFlags(callTimeLabel, AbsoluteLayoutFlags.PositionProportional);
            callTimeLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_videocall");
            callTimeLabel.SetBinding(Label.TextProperty, new Binding("CallTime", stringFormat: "{0:mm\\:ss}"));
            layout.Children.Add(callTimeLabel);

            // Destination
            var destinationLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(destinationLayout, new Rectangle(0, 85, 1, 25));
            AbsoluteLayout.SetLayoutFlags(destinationLayout, AbsoluteLayoutFlags.WidthProportional);

            var destIconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                StyleClass = new List<string> { "FontAwesome" },
                FontSize = 16,
                Padding = new Thickness(0, 2, 0, 0)
            };
            destIconLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_videocall");
            destIconLabel.SetBinding(Label.TextProperty, new Binding("DestIcon"));
            destinationLayout.Children.Add(destIconLabel);

            var destNameLabel = new Label
            {
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            destNameLabel.SetBinding(Label.TextProperty, new Binding("DestName"));
            destNameLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            destinationLayout.Children.Add(destNameLabel);
            layout.Children.Add(destinationLayout);

            var line = new BoxView { Margin = new Thickness(10, 0, 10, 0) };
            line.SetDynamicResource(BackgroundColorProperty, "LineColor");
            AbsoluteLayout.SetLayoutBounds(line, new Rectangle(0, 114, 1, 1));
            AbsoluteLayout.SetLayoutFlags(line, AbsoluteLayoutFlags.WidthProportional);
            layout.Children.Add(line);

            // Remote video
            frmRemoteVideo = new Frame
            {
                CornerRadius = 20f,
                Padding = new Thickness(0),
                HasShadow = false,
                Margin = new Thickness(10, 130, 10, 200)
            };
            frmRemoteVideo.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            AbsoluteLayout.SetLayoutBounds(frmRemoteVideo, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(frmRemoteVideo, AbsoluteLayoutFlags.All);

            RemoteVideo = new AgoraVideoView();
            RemoteVideo.SetValue(AgoraVideoView.ModeProperty, VideoDisplayMode.Fit);
            RemoteVideo.SetValue(AgoraVideoView.IsStaticProperty, true);
            RemoteVideo.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            RemoteVideo.SetBinding(IsVisibleProperty, new Binding("IsVideoMuted", converter: negateBoolConverter, source: RemoteVideo));
            frmRemoteVideo.Content = RemoteVideo;
            layout.Children.Add(frmRemoteVideo);

            var videoMutedLabel = new Label
            {
                Text = "\uF007",
                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Label)),
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                StyleClass = new List<string> { "FontAwesome" },
                BackgroundColor = Color.FromHex("#3576D0")
            };
            AbsoluteLayout.SetLayoutBounds(videoMutedLabel, new Rectangle(0, 0, 1, 20));
            AbsoluteLayout.SetLayoutFlags(videoMutedLabel, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            videoMutedLabel.SetBinding(IsVisibleProperty, new Binding("IsVideoMuted", source: RemoteVideo));
            layout.Children.Add(videoMutedLabel);

            // Measures
            frmVideoCallMeasure = new VideoCallMeasureFrame
            {
                Margin = new Thickness(10, 0, 10, 200),
                IsVisible = false
            };
            AbsoluteLayout.SetLayoutBounds(frmVideoCallMeasure, new Rectangle(0, 1, 1, 300));
            AbsoluteLayout.SetLayoutFlags(frmVideoCallMeasure, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            layout.Children.Add(frmVideoCallMeasure);

            // Local video
            frmLocalVideo = new Frame
            {
                Margin = new Thickness(0, 0, 10, 10),
                CornerRadius = 20f,
                HasShadow = false,
                Padding = new Thickness(0)
            };
            frmLocalVideo.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            AbsoluteLayout.SetLayoutBounds(frmLocalVideo, new Rectangle(1, 1, 0.5, 180));
            AbsoluteLayout.SetLayoutFlags(frmLocalVideo, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            layout.Children.Add(frmLocalVideo);

            // Call controls
            var controlsGrid = new Grid
            {
                Padding = new Thickness(10),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(controlsGrid, new Rectangle(0, 1, 0.5, 180));
            AbsoluteLayout.SetLayoutFlags(controlsGrid, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);

            var audioButton = new Button
            {
                Text = "\uF130",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                StyleClass = new List<string> { "FontAwesome" },
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0),
                CornerRadius = 20,
                Padding = new Thickness(0)
            };
            Grid.SetRow(audioButton, 0);
            Grid.SetColumn(audioButton, 0);
            audioButton.SetDynamicResource(BackgroundColorProperty, "InfoColor");
            audioButton.SetBinding(Button.CommandProperty, new Binding("AudioMuteCommand"));
            var audioMutedTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsAudioMute"), Value = "true" };
            audioMutedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uF131" });
            audioMutedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("DangerColor") });
            audioMutedTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = new DynamicResource("SecondaryTextColor") });
            audioButton.Triggers.Add(audioMutedTrigger);
            controlsGrid.Children.Add(audioButton);

            var videoButton = new Button
            {
                Text = "\uF03D",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StyleClass = new List<string> { "FontAwesome" },
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0),
                CornerRadius = 20,
                Padding = new Thickness(0)
            };
            Grid.SetRow(videoButton, 0);
            Grid.SetColumn(videoButton, 1);
            videoButton.SetDynamicResource(BackgroundColorProperty, "InfoColor");
            videoButton.SetBinding(Button.CommandProperty, new Binding("VideoMuteCommand"));
            var videoMutedTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsVideoMute"), Value = "true" };
            videoMutedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uF4E2" });
            videoMutedTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("DangerColor") });
            videoMutedTrigger.Setters.Add(new Setter { Property = BackgroundColorProperty, Value = new DynamicResource("SecondaryTextColor") });
            videoButton.Triggers.Add(videoMutedTrigger);
            controlsGrid.Children.Add(videoButton);

            var switchCameraButton = new Button
            {
                Text = "\uF021",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StyleClass = new List<string> { "FontAwesome" },
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0),
                CornerRadius = 20,
                Padding = new Thickness(0)
            };
            Grid.SetRow(switchCameraButton, 1);
            Grid.SetColumn(switchCameraButton, 0);
            switchCameraButton.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            switchCameraButton.SetDynamicResource(BackgroundColorProperty, "InfoColor");
            switchCameraButton.SetBinding(Button.CommandProperty, new Binding("SwitchCameraCommand"));
            controlsGrid.Children.Add(switchCameraButton);

            var endSessionButton = new Button
            {
                Text = "\uF3DD",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Button)),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                StyleClass = new List<string> { "FontAwesome" },
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(0),
                CornerRadius = 20,
                Padding = new Thickness(0)
            };
            Grid.SetRow(endSessionButton, 1);
            Grid.SetColumn(endSessionButton, 1);
            endSessionButton.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            endSessionButton.SetDynamicResource(BackgroundColorProperty, "DangerColor");
            endSessionButton.SetBinding(Button.CommandProperty, new Binding("EndSessionCommand"));
            controlsGrid.Children.Add(endSessionButton);
            layout.Children.Add(controlsGrid);

            // Ringing overlay
            var ringingBackground = new Frame
            {
                BackgroundColor = Color.Black,
                Opacity = 0.9
            };
            ringingBackground.SetBinding(IsVisibleProperty, new Binding("Ringing"));
            AbsoluteLayout.SetLayoutBounds(ringingBackground, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ringingBackground, AbsoluteLayoutFlags.All);
            layout.Children.Add(ringingBackground);

            var ringingLayout = new StackLayout();
            ringingLayout.SetBinding(IsVisibleProperty, new Binding("Ringing"));
            AbsoluteLayout.SetLayoutBounds(ringingLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(ringingLayout, AbsoluteLayoutFlags.All);

            var ringingIconLabel = new Label
            {
                StyleClass = new List<string> { "FontAwesome" },
                TextColor = Color.White,
                FontSize = 50,
                Text = "\uF2A0",
                RotationY = 180,
                Rotation = -45,
                VerticalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            ringingLayout.Children.Add(ringingIconLabel);

            var callerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 40, 0, 0)
            };
            var callerIconLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                StyleClass = new List<string> { "FontAwesome" },
                FontSize = 20,
                Margin = new Thickness(0, 0, 10, 0)
            };
            callerIconLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_videocall");
            callerIconLabel.SetBinding(Label.TextProperty, new Binding("DestIcon"));
            callerLayout.Children.Add(callerIconLabel);

            var callerNameLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 25,
                TextColor = Color.White
            };
            callerNameLabel.SetBinding(Label.TextProperty, new Binding("DestName"));
            callerLayout.Children.Add(callerNameLabel);
            ringingLayout.Children.Add(callerLayout);

            var messageLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 10, 0, 50),
                FontSize = 25,
                TextColor = Color.White
            };
            messageLabel.SetBinding(Label.TextProperty, new Binding("MessageLabel"));
            ringingLayout.Children.Add(messageLabel);

            var dismissButton = new Button
            {
                HeightRequest = 70,
                WidthRequest = 70,
                CornerRadius = 35,
                FontSize = 25,
                Padding = new Thickness(0),
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                Text = "\uF3DD",
                StyleClass = new List<string> { "FontAwesome" },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            dismissButton.SetBinding(IsVisibleProperty, new Binding("IncomingVideoCall", converter: negateBoolConverter));
            dismissButton.SetBinding(Button.CommandProperty, new Binding("DismissCommand"));
            ringingLayout.Children.Add(dismissButton);

            var incomingCallLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Horizontal
            };
            incomingCallLayout.SetBinding(IsVisibleProperty, new Binding("IncomingVideoCall"));

            var acceptButton = new Button
            {
                HeightRequest = 70,
                WidthRequest = 70,
                CornerRadius = 35,
                FontSize = 25,
                Padding = new Thickness(0),
                BackgroundColor = Color.LimeGreen,
                TextColor = Color.White,
                Text = "\uF095",
                StyleClass = new List<string> { "FontAwesome" },
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            acceptButton.SetBinding(Button.CommandProperty, new Binding("AcceptCommand"));
            incomingCallLayout.Children.Add(acceptButton);

            var rejectButton = new Button
            {
                HeightRequest = 70,
                WidthRequest = 70,
                CornerRadius = 35,
                FontSize = 25,
                Padding = new Thickness(0),
                BackgroundColor = Color.Red,
                TextColor = Color.White,
                Text = "\uF3DD",
                StyleClass = new List<string> { "FontAwesome" },
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            rejectButton.SetBinding(Button.CommandProperty, new Binding("RejectCommand"));
            incomingCallLayout.Children.Add(rejectButton);
            ringingLayout.Children.Add(incomingCallLayout);
            layout.Children.Add(ringingLayout);

            Content = layout;
        }
    }
}
