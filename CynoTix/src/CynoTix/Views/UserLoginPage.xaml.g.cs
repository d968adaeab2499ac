using System.Collections.Generic;
using System.ComponentModel;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using BelriTro.Helpers;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace CynoTix.Views {

    public partial class UserLoginPage : global::Xamarin.Forms.ContentPage {

        private SfCircularProgressBar CalibrationProgressBar;

        private void InitializeComponent() {
            UserLoginViewModel vm = new UserLoginViewModel();
            EmbeddedImageConverter embeddedImageConverter = new EmbeddedImageConverter();
            NegateBoolConverter negateBoolConverter = new NegateBoolConverter();
            ResourceDictionary resources = new ResourceDictionary();

            Image image = new Image();
            Frame frame = new Frame();
            NoPaddingLabel noPaddingLabel = new NoPaddingLabel();
            Label label = new Label();
            StackLayout stackLayout = new StackLayout();
            StackLayout stackLayout1 = new StackLayout();
            BoxView boxView = new BoxView();
            AbsoluteLayout absoluteLayout = new AbsoluteLayout();
            Entry entry = new Entry();
            Entry entry1 = new Entry();
            Button button = new Button();
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            Label label1 = new Label();
            TapGestureRecognizer tapGestureRecognizer1 = new TapGestureRecognizer();
            Label label2 = new Label();
            StackLayout stackLayout2 = new StackLayout();
            Frame frame1 = new Frame();
            Label label3 = new Label();
            Entry entry2 = new Entry();
            Button button1 = new Button();
            Button button2 = new Button();
            Button button3 = new Button();
            StackLayout stackLayout3 = new StackLayout();
            Frame frame2 = new Frame();
            StackLayout stackLayout4 = new StackLayout();
            BoxView boxView1 = new BoxView();
            Label label4 = new Label();
            Label label5 = new Label();
            StackLayout stackLayout5 = new StackLayout();
            SfCircularProgressBar sfCircularProgressBar = new SfCircularProgressBar();
            StackLayout stackLayout6 = new StackLayout();
            Frame frame3 = new Frame();
            Label label6 = new Label();
            Label label7 = new Label();
            Label label8 = new Label();
            StackLayout stackLayout7 = new StackLayout();
            Label label9 = new Label();
            Button button4 = new Button();
            StackLayout stackLayout8 = new StackLayout();
            Frame frame4 = new Frame();
            Label label10 = new Label();
            StackLayout stackLayout9 = new StackLayout();
            AbsoluteLayout absoluteLayout1 = new AbsoluteLayout();

            var nameScope = global::Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new global::Xamarin.Forms.Internals.NameScope();
            global::Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("CalibrationProgressBar", sfCircularProgressBar);
            if (sfCircularProgressBar.StyleId == null) {
                sfCircularProgressBar.StyleId = "CalibrationProgressBar";
            }
            CalibrationProgressBar = sfCircularProgressBar;

            Resources = resources;
            resources.Add("EmbeddedImageConverter", embeddedImageConverter);
            resources.Add("NegateBoolConverter", negateBoolConverter);

            SetValue(iOSPage.UseSafeAreaProperty, true);
            SetValue(NavigationPage.HasNavigationBarProperty, false);
            SetValue(CompressedLayout.IsHeadlessProperty, true);
            SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation0BackgroundColor");

            vm.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            SetValue(BindableObject.BindingContextProperty, vm);

            // Header
            absoluteLayout.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0, 0.0, 1.0, 82.0));
            absoluteLayout.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.WidthProportional);

            frame.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(10.0, 10.0, 60.0, 60.0));
            frame.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.None);
            frame.SetValue(Frame.CornerRadiusProperty, 10.0f);
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation2BackgroundColor");
            frame.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0.0));
            frame.SetValue(Frame.HasShadowProperty, false);
            frame.SetValue(Xamarin.Forms.Layout.IsClippedToBoundsProperty, true);
            image.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            image.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            image.SetBinding(Image.SourceProperty, new Binding("ImageLogo", converter: embeddedImageConverter));
            frame.Content = image;
            absoluteLayout.Children.Add(frame);

            noPaddingLabel.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(80.0, 10.0, 1.0, 60.0));
            noPaddingLabel.SetValue(Label.PaddingProperty, new Thickness(0.0));
            noPaddingLabel.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.WidthProportional);
            noPaddingLabel.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 100.0, 0.0));
            noPaddingLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            noPaddingLabel.SetValue(Label.FontSizeProperty, 20.0);
            noPaddingLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            absoluteLayout.Children.Add(noPaddingLabel);

            stackLayout1.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            stackLayout1.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 100.0, 0.0));
            stackLayout1.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
            stackLayout1.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(80.0, 38.0, 1.0, 30.0));
            stackLayout1.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.WidthProportional);
            stackLayout.SetValue(StackLayout.SpacingProperty, 0.0);
            stackLayout.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            stackLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            label.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            label.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            label.Text = (string)new TranslateExtension { UpperCase = true, Text = "userlogin_welcome" }.ProvideValue(null);
            stackLayout.Children.Add(label);
            stackLayout1.Children.Add(stackLayout);
            absoluteLayout.Children.Add(stackLayout1);

            boxView.SetDynamicResource(VisualElement.BackgroundColorProperty, "LineColor");
            boxView.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0, 1.0, 1.0, 1.0));
            boxView.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            boxView.SetValue(View.MarginProperty, new Thickness(20.0, 0.0, 20.0, 0.0));
            absoluteLayout.Children.Add(boxView);
            absoluteLayout1.Children.Add(absoluteLayout);

            // Login and password reset
            stackLayout4.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0, 0.0, 1.0, 1.0));
            stackLayout4.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);
            stackLayout4.SetValue(View.MarginProperty, new Thickness(0.0, 94.0, 0.0, 10.0));
            stackLayout4.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(20.0));
            stackLayout4.SetValue(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);

            frame1.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResetPassword", converter: negateBoolConverter));
            frame1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            frame1.SetValue(Frame.HasShadowProperty, false);
            frame1.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            frame1.SetValue(Frame.CornerRadiusProperty, 10.0f);
            frame1.SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation2BackgroundColor");
            frame1.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15.0));
            frame1.SetValue(View.MarginProperty, new Thickness(10.0, 5.0, 10.0, 5.0));
            stackLayout2.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);

            entry.SetBinding(Entry.TextProperty, new Binding("EmailValue", BindingMode.TwoWay));
            entry.SetValue(Entry.PlaceholderProperty, "Email o Username");
            entry.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            stackLayout2.Children.Add(entry);

            entry1.SetBinding(Entry.TextProperty, new Binding("PasswordValue", BindingMode.OneWayToSource));
            entry1.SetValue(Entry.PlaceholderProperty, "Password");
            entry1.SetValue(Entry.IsPasswordProperty, true);
            entry1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            stackLayout2.Children.Add(entry1);

            button.StyleClass = new List<string>(1) { "FlatButton" };
            button.SetDynamicResource(VisualElement.BackgroundColorProperty, "InfoColor");
            button.Text = (string)new TranslateExtension { Text = "login" }.ProvideValue(null);
            button.SetBinding(Button.CommandProperty, new Binding("LoginCommand"));
            button.SetValue(View.MarginProperty, new Thickness(30.0));
            button.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
            stackLayout2.Children.Add(button);

            label1.Text = (string)new TranslateExtension { Text = "userlogin_cantlogin" }.ProvideValue(null);
            label1.SetDynamicResource(Label.TextColorProperty, "InfoColor");
            label1.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
            label1.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 10.0));
            label1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("LostPasswordCommand"));
            label1.GestureRecognizers.Add(tapGestureRecognizer);
            stackLayout2.Children.Add(label1);

            label2.Text = (string)new TranslateExtension { Text = "not_registered" }.ProvideValue(null);
            label2.SetDynamicResource(Label.TextColorProperty, "InfoColor");
            label2.SetValue(Label.TextDecorationsProperty, TextDecorations.Underline);
            label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            tapGestureRecognizer1.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("RegisterCommand"));
            label2.GestureRecognizers.Add(tapGestureRecognizer1);
            stackLayout2.Children.Add(label2);
            frame1.Content = stackLayout2;
            stackLayout4.Children.Add(frame1);

            frame2.SetBinding(VisualElement.IsVisibleProperty, new Binding("ResetPassword"));
            frame2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Fill);
            frame2.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            frame2.SetValue(Frame.CornerRadiusProperty, 10.0f);
            frame2.SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation2BackgroundColor");
            frame2.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15.0));
            frame2.SetValue(View.MarginProperty, new Thickness(10.0, 5.0, 10.0, 5.0));
            stackLayout3.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            stackLayout3.SetValue(StackLayout.SpacingProperty, 10.0);

            label3.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            label3.Text = (string)new TranslateExtension { Text = "userlogin_passwordreset" }.ProvideValue(null);
            stackLayout3.Children.Add(label3);

            entry2.SetBinding(Entry.TextProperty, new Binding("EmailValue", BindingMode.TwoWay));
            entry2.SetValue(Entry.PlaceholderProperty, "Email");
            entry2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            entry2.SetValue(View.MarginProperty, new Thickness(0.0, 0.0, 0.0, 20.0));
            stackLayout3.Children.Add(entry2);

            button1.StyleClass = new List<string>(1) { "FlatButton" };
            button1.SetDynamicResource(VisualElement.BackgroundColorProperty, "InfoColor");
            button1.SetValue(Button.TextProperty, "RESET PASSWORD");
            button1.SetBinding(Button.CommandProperty, new Binding("PasswordRecoveryCommand"));
            button1.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            stackLayout3.Children.Add(button1);

            button2.StyleClass = new List<string>(1) { "FlatButton" };
            button2.SetDynamicResource(VisualElement.BackgroundColorProperty, "WarningColor");
            button2.Text = (string)new TranslateExtension { UpperCase = true, Text = "userlogin_sendactivationemail" }.ProvideValue(null);
            button2.SetBinding(Button.CommandProperty, new Binding("ResendActivationCommand"));
            button2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            stackLayout3.Children.Add(button2);

            button3.StyleClass = new List<string>(1) { "FlatButton" };
            button3.SetDynamicResource(VisualElement.BackgroundColorProperty, "UndoColor");
            button3.Text = (string)new TranslateExtension { Text = "undo" }.ProvideValue(null);
            button3.SetBinding(Button.CommandProperty, new Binding("UndoResetPasswordCommand"));
            button3.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            stackLayout3.Children.Add(button3);
            frame2.Content = stackLayout3;
            stackLayout4.Children.Add(frame2);
            absoluteLayout1.Children.Add(stackLayout4);

            // Measures download overlay
            boxView1.SetBinding(VisualElement.IsVisibleProperty, new Binding("MeasuresDownloading"));
            boxView1.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);
            boxView1.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0, 0.0, 1.0, 1.0));
            boxView1.SetValue(VisualElement.BackgroundColorProperty, Color.Black);
            boxView1.SetValue(VisualElement.OpacityProperty, 0.5);
            absoluteLayout1.Children.Add(boxView1);

            frame3.SetBinding(VisualElement.IsVisibleProperty, new Binding("MeasuresDownloading"));
            frame3.SetValue(Frame.CornerRadiusProperty, 10.0f);
            frame3.SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation3BackgroundColor");
            frame3.SetValue(Frame.HasShadowProperty, false);
            frame3.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.5, 0.5, 260.0, 300.0));
            frame3.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.PositionProportional);

            label4.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Large, typeof(Label)));
            label4.SetValue(Label.TextProperty, "Download misure");
            label4.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            label4.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            stackLayout6.Children.Add(label4);

            sfCircularProgressBar.SetBinding(ProgressBarBase.ProgressProperty, new Binding("MeasuresDownloadingProgress"));
            sfCircularProgressBar.SetValue(ProgressBarBase.MinimumProperty, 0.0);
            sfCircularProgressBar.SetValue(ProgressBarBase.MaximumProperty, 100.0);
            sfCircularProgressBar.SetValue(SfCircularProgressBar.ShowProgressValueProperty, false);
            sfCircularProgressBar.SetValue(SfCircularProgressBar.IndicatorOuterRadiusProperty, 0.701);
            sfCircularProgressBar.SetValue(SfCircularProgressBar.IndicatorInnerRadiusProperty, 0.6);
            sfCircularProgressBar.SetDynamicResource(ProgressBarBase.ProgressColorProperty, "InfoColor");
            sfCircularProgressBar.SetDynamicResource(ProgressBarBase.TrackColorProperty, "ServiceColor_devices");
            sfCircularProgressBar.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);
            sfCircularProgressBar.SetValue(View.VerticalOptionsProperty, LayoutOptions.CenterAndExpand);
            sfCircularProgressBar.SetValue(VisualElement.WidthRequestProperty, 180.0);
            sfCircularProgressBar.SetValue(VisualElement.HeightRequestProperty, 180.0);

            label5.SetBinding(Label.TextProperty, new Binding("MeasuresDownloadingProgress", stringFormat: "{0}%"));
            label5.SetValue(Label.LineBreakModeProperty, LineBreakMode.NoWrap);
            label5.SetDynamicResource(Label.TextColorProperty, "InfoColor");
            label5.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Large, typeof(Label)));
            stackLayout5.Children.Add(label5);
            sfCircularProgressBar.SetValue(SfCircularProgressBar.ContentProperty, stackLayout5);
            stackLayout6.Children.Add(sfCircularProgressBar);
            frame3.Content = stackLayout6;
            absoluteLayout1.Children.Add(frame3);

            // Disclaimer overlay
            stackLayout9.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisclaimerVisibile"));
            stackLayout9.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.All);
            stackLayout9.SetValue(AbsoluteLayout.LayoutBoundsProperty, new Rectangle(0.0, 0.0, 1.0, 1.0));
            stackLayout9.SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation0BackgroundColor");
            label6.SetValue(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);
            stackLayout9.Children.Add(label6);

            frame4.SetBinding(VisualElement.IsVisibleProperty, new Binding("DisclaimerVisibile"));
            frame4.SetValue(VisualElement.WidthRequestProperty, 280.0);
            frame4.SetValue(Frame.CornerRadiusProperty, 10.0f);
            frame4.SetDynamicResource(VisualElement.BackgroundColorProperty, "Elevation3BackgroundColor");
            frame4.SetValue(Frame.HasShadowProperty, false);
            frame4.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            frame4.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            stackLayout8.SetValue(StackLayout.SpacingProperty, 20.0);
            stackLayout7.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            stackLayout7.SetValue(StackLayout.SpacingProperty, 10.0);
            stackLayout7.SetValue(View.VerticalOptionsProperty, LayoutOptions.StartAndExpand);

            label7.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            label7.StyleClass = new List<string>(1) { "FontAwesome" };
            label7.SetDynamicResource(Label.TextColorProperty, "WarningColor");
            label7.SetValue(Label.TextProperty, "\uf071");
            label7.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
            stackLayout7.Children.Add(label7);

            label8.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            label8.Text = (string)new TranslateExtension { Text = "userlogin_disclaimertitle" }.ProvideValue(null);
            label8.SetDynamicResource(Label.TextColorProperty, "WarningColor");
            label8.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
            stackLayout7.Children.Add(label8);
            stackLayout8.Children.Add(stackLayout7);

            label9.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            label9.SetValue(Label.LineBreakModeProperty, LineBreakMode.WordWrap);
            label9.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            label9.Text = (string)new TranslateExtension { Text = "userlogin_disclaimer" }.ProvideValue(null);
            stackLayout8.Children.Add(label9);

            button4.SetValue(View.VerticalOptionsProperty, LayoutOptions.EndAndExpand);
            button4.StyleClass = new List<string>(1) { "FlatButton" };
            button4.SetValue(VisualElement.WidthRequestProperty, 80.0);
            button4.Text = (string)new TranslateExtension { UpperCase = true, Text = "ok" }.ProvideValue(null);
            button4.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
            button4.SetBinding(Button.CommandProperty, new Binding("DisclaimerOkCommand"));
            button4.SetDynamicResource(VisualElement.BackgroundColorProperty, "InfoColor");
            stackLayout8.Children.Add(button4);
            frame4.Content = stackLayout8;
            stackLayout9.Children.Add(frame4);

            label10.SetValue(View.VerticalOptionsProperty, LayoutOptions.EndAndExpand);
            stackLayout9.Children.Add(label10);
            absoluteLayout1.Children.Add(stackLayout9);

            Content = absoluteLayout1;
        }
    }
}
