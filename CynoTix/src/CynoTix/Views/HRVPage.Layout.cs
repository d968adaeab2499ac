/*
 * Builds the HRV page in code: header commands, subject name, ECG and HRV charts and readouts, all
 * bound to a new HRVViewModel.
 */
using CynoTix.Helpers;
using CynoTix.ViewComponents;
using CynoTix.ViewModels;
using Plugin.LocalNotification;
using Syncfusion.SfChart.XForms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    public partial class HRVPage : ContentPage
    {
        private SfChart ChartEcg;
        private SfChart ChartHrv;

        /// <summary>
        /// Start and transform buttons show only while HrvMeasuring is false, and stop shows only
        /// while it is true.
        /// </summary>
        private void InitializeComponent()
        {
            var negateBoolConverter = new BelriTro.Helpers.NegateBoolConverter();
            Resources = new ResourceDictionary
            {
                { "NegateBoolConverter", negateBoolConverter }
            };

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            CompressedLayout.SetIsHeadless(this, true);
            SetDynamicResource(BackgroundColorProperty, "Elevation0BackgroundColor");

            var viewModel = new HRVViewModel();
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            var root = new AbsoluteLayout();

            // Top bar
            var header = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(header, new Rectangle(0, 0, 1, 82));
            AbsoluteLayout.SetLayoutFlags(header, AbsoluteLayoutFlags.WidthProportional);

            var backButton = new Button
            {
                Text = "\uF053",
                StyleClass = new List<string> { "FontAwesome" },
                Padding = new Thickness(0),
                FontSize = 25,
                BackgroundColor = Color.Transparent,
                CommandParameter = "Back"
            };
            AbsoluteLayout.SetLayoutBounds(backButton, new Rectangle(5, 10, 30, 30));
            AbsoluteLayout.SetLayoutFlags(backButton, AbsoluteLayoutFlags.None);
            backButton.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            backButton.SetBinding(Button.CommandProperty, "NavigateCommand");
            header.Children.Add(backButton);

            var iconLabel = new Label
            {
                StyleClass = new List<string> { "FontAwesome" },
                Text = "\uF477",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = 40,
                Padding = new Thickness(0)
            };
            iconLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_measures");

            var iconFrame = new Frame
            {
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsClippedToBounds = true,
                Content = iconLabel
            };
            AbsoluteLayout.SetLayoutBounds(iconFrame, new Rectangle(40, 10, 60, 60));
            AbsoluteLayout.SetLayoutFlags(iconFrame, AbsoluteLayoutFlags.None);
            iconFrame.SetDynamicResource(BackgroundColorProperty, "Elevation2BackgroundColor");
            header.Children.Add(iconFrame);

            IMarkupExtension titleText = new BelriTro.Helpers.TranslateExtension
            {
                UpperCase = true,
                Text = "measures_hrv"
            };
            var titleLabel = new NoPaddingLabel
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 100, 0),
                FontSize = 20
            };
            titleLabel.Text = (string)titleText.ProvideValue(null);
            AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(110, 10, 1, 25));
            AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.WidthProportional);
            titleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            header.Children.Add(titleLabel);

            var commandBar = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 120, 0),
                VerticalOptions = LayoutOptions.Start
            };
            AbsoluteLayout.SetLayoutBounds(commandBar, new Rectangle(110, 38, 1, 30));
            AbsoluteLayout.SetLayoutFlags(commandBar, AbsoluteLayoutFlags.WidthProportional);

            var startButton = new Button
            {
                StyleClass = new List<string> { "TopBarCommand" },
                Text = "\uF04B"
            };
            startButton.SetDynamicResource(BackgroundColorProperty, "SuccessColor");
            startButton.SetBinding(Button.CommandProperty, "StartCommand");
            startButton.SetBinding(IsVisibleProperty, new Binding("HrvMeasuring", converter: negateBoolConverter));
            commandBar.Children.Add(startButton);

            var stopButton = new Button
            {
                StyleClass = new List<string> { "TopBarCommand" },
                Text = "\uF04D"
            };
            stopButton.SetDynamicResource(BackgroundColorProperty, "InfoColor");
            stopButton.SetBinding(Button.CommandProperty, "StopCommand");
            stopButton.SetBinding(IsVisibleProperty, "HrvMeasuring");
            commandBar.Children.Add(stopButton);

            var transformButton = new Button
            {
                StyleClass = new List<string> { "TopBarCommand" },
                Text = "\uF04D"
            };
            transformButton.SetDynamicResource(BackgroundColorProperty, "WarningColor");
            transformButton.SetBinding(Button.CommandProperty, "TransformCommand");
            transformButton.SetBinding(IsVisibleProperty, new Binding("HrvMeasuring", converter: negateBoolConverter));
            commandBar.Children.Add(transformButton);

            header.Children.Add(commandBar);

            var headerLine = new BoxView
            {
                Margin = new Thickness(20, 0, 20, 0)
            };
            headerLine.SetDynamicResource(BackgroundColorProperty, "LineColor");
            AbsoluteLayout.SetLayoutBounds(headerLine, new Rectangle(0, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(headerLine, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            header.Children.Add(headerLine);

            root.Children.Add(header);

            // Subject row
            var subjectRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 0, 10, 0)
            };
            AbsoluteLayout.SetLayoutBounds(subjectRow, new Rectangle(0, 84, 1, 25));
            AbsoluteLayout.SetLayoutFlags(subjectRow, AbsoluteLayoutFlags.WidthProportional);

            var subjectIcon = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                StyleClass = new List<string> { "FontAwesome" },
                FontSize = 16,
                Padding = new Thickness(0, 2, 0, 0),
                Text = "\uF007"
            };
            subjectIcon.SetDynamicResource(Label.TextColorProperty, "ServiceColor_measures");
            subjectRow.Children.Add(subjectIcon);

            var subjectName = new Label
            {
                FontSize = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            subjectName.SetBinding(Label.TextProperty, "Subjectslog.FullName");
            subjectName.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            subjectRow.Children.Add(subjectName);

            root.Children.Add(subjectRow);

            var subjectLine = new BoxView
            {
                Margin = new Thickness(10, 0, 10, 0)
            };
            subjectLine.SetDynamicResource(BackgroundColorProperty, "LineColor");
            AbsoluteLayout.SetLayoutBounds(subjectLine, new Rectangle(0, 116, 1, 1));
            AbsoluteLayout.SetLayoutFlags(subjectLine, AbsoluteLayoutFlags.WidthProportional);
            root.Children.Add(subjectLine);

            // Content
            var content = new StackLayout
            {
                Padding = new Thickness(10),
                Spacing = 10,
                Margin = new Thickness(10, 0, 10, 106)
            };
            AbsoluteLayout.SetLayoutBounds(content, new Rectangle(0, 110, 1, 1));
            AbsoluteLayout.SetLayoutFlags(content, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);

            // ECG chart
            var ecgPrimaryAxis = new NumericalAxis();
            ecgPrimaryAxis.SetBinding(NumericalAxis.MinimumProperty, "EcgMinimum");
            ecgPrimaryAxis.SetBinding(NumericalAxis.MaximumProperty, "EcgMaximum");

            var ecgLabelStyle = new ChartAxisLabelStyle();
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)ecgLabelStyle).SetDynamicResource(ChartLabelStyle.TextColorProperty, "SecondaryTextColor");
            var ecgSecondaryAxis = new NumericalAxis
            {
                Minimum = -30,
                Maximum = 30,
                LabelStyle = ecgLabelStyle
            };

            var ecgSeries1 = new SplineSeries
            {
                XBindingPath = "Index",
                YBindingPath = "HR",
                Color = Color.LightPink
            };
            ecgSeries1.SetBinding(ChartSeries.ItemsSourceProperty, "EcgData1");

            var ecgSeries2 = new SplineSeries
            {
                XBindingPath = "Index",
                YBindingPath = "HR",
                Color = Color.LightPink
            };
            ecgSeries2.SetBinding(ChartSeries.ItemsSourceProperty, "EcgData2");

            ChartEcg = new SfChart
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                PrimaryAxis = ecgPrimaryAxis,
                SecondaryAxis = ecgSecondaryAxis
            };
            ChartEcg.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            ChartEcg.Series.Add(ecgSeries1);
            ChartEcg.Series.Add(ecgSeries2);

            var ecgFrame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                CornerRadius = 10,
                Content = ChartEcg
            };
            ecgFrame.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            content.Children.Add(ecgFrame);

            // HRV chart
            var hrvPrimaryAxis = new NumericalAxis
            {
                Minimum = 0,
                Maximum = 300
            };

            var hrvLabelStyle = new ChartAxisLabelStyle();
            ((Xamarin.Forms.Internals.IDynamicResourceHandler)hrvLabelStyle).SetDynamicResource(ChartLabelStyle.TextColorProperty, "SecondaryTextColor");
            var hrvSecondaryAxis = new NumericalAxis
            {
                LabelStyle = hrvLabelStyle
            };

            var hrvSeries = new LineSeries
            {
                XBindingPath = "Count",
                YBindingPath = "HRV"
            };
            hrvSeries.SetBinding(ChartSeries.ItemsSourceProperty, "HrvData");

            ChartHrv = new SfChart
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                PrimaryAxis = hrvPrimaryAxis,
                SecondaryAxis = hrvSecondaryAxis
            };
            ChartHrv.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            ChartHrv.Series.Add(hrvSeries);

            var hrvFrame = new Frame
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                CornerRadius = 10,
                Content = ChartHrv
            };
            hrvFrame.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            content.Children.Add(hrvFrame);

            // Values
            var valuesStack = new StackLayout();

            var hrRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var hrCaption = new Label
            {
                Text = "Heart Rate",
                VerticalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            hrCaption.SetDynamicResource(Label.TextColorProperty, "ServiceColor_measures");
            hrRow.Children.Add(hrCaption);

            var hrValue = new Label
            {
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.End
            };
            hrValue.SetBinding(Label.TextProperty, "HR");
            hrValue.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            hrRow.Children.Add(hrValue);

            var hrUnit = new Label
            {
                WidthRequest = 40,
                Text = "bpm",
                VerticalTextAlignment = TextAlignment.End
            };
            hrUnit.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
            hrRow.Children.Add(hrUnit);

            valuesStack.Children.Add(hrRow);

            var hrvRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            };

            var hrvCaption = new Label
            {
                Text = "Heart Rate Variability",
                VerticalTextAlignment = TextAlignment.End,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            hrvCaption.SetDynamicResource(Label.TextColorProperty, "ServiceColor_measures");
            hrvRow.Children.Add(hrvCaption);

            var hrvValue = new Label
            {
                FontSize = 18,
                VerticalTextAlignment = TextAlignment.End
            };
            hrvValue.SetBinding(Label.TextProperty, "HRV");
            hrvValue.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            hrvRow.Children.Add(hrvValue);

            var hrvUnit = new Label
            {
                WidthRequest = 40,
                Text = "ms",
                VerticalTextAlignment = TextAlignment.End
            };
            hrvUnit.SetDynamicResource(Label.TextColorProperty, "TertiaryTextColor");
            hrvRow.Children.Add(hrvUnit);

            valuesStack.Children.Add(hrvRow);

            var valuesFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10),
                CornerRadius = 10,
                Content = valuesStack
            };
            valuesFrame.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");
            content.Children.Add(valuesFrame);

            root.Children.Add(content);

            Content = root;
        }
    }
}
