/*
 * Builds the courses page in code: a header, a calendar frame with a date button and day-view
 * schedule, and a course-detail popup. A new CoursesViewModel is the binding context, and a
 * converter on CurrentCalendarScheduler shows the dimming overlay and popup together.
 */
using CynoTix.ViewModels;
using CynoTix.ViewComponents;
using BelriTro.Helpers;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.XForms.Themes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoursesPage : ContentPage
    {
        private SfSchedule schedule;
        /// <summary>
        /// Hidden and bound one-way to CurrentDate, so a picked date reaches the view model only
        /// through the DateSelected handler.
        /// </summary>
        private DatePicker DtpCalendarDate;

        /// <summary>
        /// Root children are added header, calendar, overlay, then detail, so the later ones draw
        /// on top.
        /// </summary>
        private void InitializeComponent()
        {
            var selectedItemToTextConverter = new SelectedItemToTextConverter();
            var isNullOrEmptyToBoolConverter = new IsNullOrEmptyToBoolConverter();
            var isNullOrEmptyToBoolNegateConverter = new IsNullOrEmptyToBoolNegateConverter();
            var negateBoolConverter = new NegateBoolConverter();

            var resources = new SyncfusionThemeDictionary();
            resources.MergedDictionaries.Add(new DarkTheme());
            resources.Add("SelectedItemToTextConverter", selectedItemToTextConverter);
            resources.Add("IsNullOrEmptyToBoolConverter", isNullOrEmptyToBoolConverter);
            resources.Add("IsNullOrEmptyToBoolNegateConverter", isNullOrEmptyToBoolNegateConverter);
            resources.Add("NegateBoolConverter", negateBoolConverter);
            Resources = resources;

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            CompressedLayout.SetIsHeadless(this, true);
            this.SetDynamicResource(BackgroundColorProperty, "Elevation0BackgroundColor");

            var viewModel = new CoursesViewModel();
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            var root = new AbsoluteLayout();

            // Header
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

            var iconFrame = new Frame
            {
                CornerRadius = 10,
                Padding = new Thickness(0),
                HasShadow = false,
                IsClippedToBounds = true
            };
            AbsoluteLayout.SetLayoutBounds(iconFrame, new Rectangle(40, 10, 60, 60));
            AbsoluteLayout.SetLayoutFlags(iconFrame, AbsoluteLayoutFlags.None);
            iconFrame.SetDynamicResource(BackgroundColorProperty, "Elevation2BackgroundColor");

            var iconLabel = new Label
            {
                StyleClass = new List<string> { "FontAwesome" },
                Text = "\uF51C",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = 40,
                Padding = new Thickness(0)
            };
            iconLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_courses");
            iconFrame.Content = iconLabel;
            header.Children.Add(iconFrame);

            var titleLabel = new NoPaddingLabel
            {
                Padding = new Thickness(0),
                Margin = new Thickness(0, 0, 100, 0),
                FontSize = 20
            };
            AbsoluteLayout.SetLayoutBounds(titleLabel, new Rectangle(110, 10, 1, 25));
            AbsoluteLayout.SetLayoutFlags(titleLabel, AbsoluteLayoutFlags.WidthProportional);
            titleLabel.Text = (string)((IMarkupExtension)new TranslateExtension
            {
                UpperCase = true,
                Text = "services_title_courses"
            }).ProvideValue(null);
            titleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            header.Children.Add(titleLabel);

            var subtitleLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 0, 120, 0),
                VerticalOptions = LayoutOptions.Start
            };
            AbsoluteLayout.SetLayoutBounds(subtitleLayout, new Rectangle(110, 38, 1, 30));
            AbsoluteLayout.SetLayoutFlags(subtitleLayout, AbsoluteLayoutFlags.WidthProportional);
            header.Children.Add(subtitleLayout);

            var headerLine = new BoxView
            {
                Margin = new Thickness(20, 0, 20, 0)
            };
            headerLine.SetDynamicResource(BackgroundColorProperty, "LineColor");
            AbsoluteLayout.SetLayoutBounds(headerLine, new Rectangle(0, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(headerLine, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            header.Children.Add(headerLine);

            root.Children.Add(header);

            // Calendar
            var calendarFrame = new Frame
            {
                Margin = new Thickness(10, 0, 10, 106),
                Padding = new Thickness(10, 20, 10, 10),
                CornerRadius = 10
            };
            AbsoluteLayout.SetLayoutBounds(calendarFrame, new Rectangle(0, 94, 1, 1));
            AbsoluteLayout.SetLayoutFlags(calendarFrame, AbsoluteLayoutFlags.SizeProportional);
            calendarFrame.SetDynamicResource(BackgroundColorProperty, "Elevation1BackgroundColor");

            var calendarLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20
            };

            DtpCalendarDate = new DatePicker
            {
                StyleId = "DtpCalendarDate",
                IsVisible = false
            };
            DtpCalendarDate.SetBinding(DatePicker.DateProperty, new Binding("CurrentDate", BindingMode.OneWay));
            DtpCalendarDate.DateSelected += DtpCalendarDate_DateSelected;
            calendarLayout.Children.Add(DtpCalendarDate);

            var chooseDateButton = new Button
            {
                Padding = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 30,
                WidthRequest = 120,
                CornerRadius = 4
            };
            chooseDateButton.SetBinding(Button.TextProperty, new Binding("CurrentDate", BindingMode.OneWay, stringFormat: "{0:dd/MM/yyyy}"));
            chooseDateButton.SetDynamicResource(BackgroundColorProperty, "InfoColor");
            chooseDateButton.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            chooseDateButton.Clicked += CmdChooseCalendarDate_Clicked;
            calendarLayout.Children.Add(chooseDateButton);

            schedule = new SfSchedule
            {
                StyleId = "schedule",
                Locale = "it",
                HeaderHeight = 0,
                ViewHeaderHeight = 0,
                ScheduleView = ScheduleView.DayView,
                ShowCurrentTimeIndicator = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            schedule.VisibleDatesChangedEvent += schedule_VisibleDatesChangedEvent;
            schedule.CellTapped += schedule_CellTapped;
            schedule.CellLongPressed += schedule_CellLongPressed;
            schedule.AppointmentTemplate = new DataTemplate(LoadAppointmentTemplate);
            schedule.DayViewSettings = new DayViewSettings
            {
                StartHour = 8,
                EndHour = 22,
                DayLabelSettings = new DayLabelSettings
                {
                    TimeFormat = "HH:mm"
                }
            };
            calendarLayout.Children.Add(schedule);

            calendarFrame.Content = calendarLayout;
            root.Children.Add(calendarFrame);

            // Overlay
            var overlay = new BoxView
            {
                BackgroundColor = Color.Black,
                Opacity = 0.4
            };
            overlay.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler", converter: isNullOrEmptyToBoolConverter));
            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            root.Children.Add(overlay);

            // Course detail
            var detailContainer = new StackLayout
            {
                BackgroundColor = Color.Transparent
            };
            detailContainer.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler", converter: isNullOrEmptyToBoolConverter));
            AbsoluteLayout.SetLayoutBounds(detailContainer, new Rectangle(0.5, 0.5, 0.8, 0.8));
            AbsoluteLayout.SetLayoutFlags(detailContainer, AbsoluteLayoutFlags.All);

            var detailFrame = new Frame
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 20
            };
            detailFrame.SetDynamicResource(BackgroundColorProperty, "Elevation2BackgroundColor");

            var detailLayout = new StackLayout
            {
                Spacing = 0
            };

            var courseTitleLabel = new Label
            {
                Text = "Corso",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            courseTitleLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            detailLayout.Children.Add(courseTitleLabel);

            var detailLine = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 10),
                HeightRequest = 1
            };
            detailLine.SetDynamicResource(BackgroundColorProperty, "LineColor");
            detailLayout.Children.Add(detailLine);

            detailLayout.Children.Add(CreateCaptionLabel("Prodotto"));

            var productLabel = new Label();
            productLabel.SetBinding(Label.TextProperty, "CurrentCalendarScheduler.ProductsName1");
            productLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailLayout.Children.Add(productLabel);

            detailLayout.Children.Add(CreateCaptionLabel("Inizio"));

            var startLabel = new Label();
            startLabel.SetBinding(Label.TextProperty, new Binding("CurrentCalendarScheduler.DisplayStartDate", stringFormat: "{0:dd/MM/yyyy HH\\:mm}"));
            startLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailLayout.Children.Add(startLabel);

            detailLayout.Children.Add(CreateCaptionLabel("Fine"));

            var stopLabel = new Label();
            stopLabel.SetBinding(Label.TextProperty, new Binding("CurrentCalendarScheduler.DisplayStopDate", stringFormat: "{0:dd/MM/yyyy HH\\:mm}"));
            stopLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailLayout.Children.Add(stopLabel);

            detailLayout.Children.Add(CreateCaptionLabel("Stato iscrizione"));

            var notSubscribedLabel = new Label
            {
                Text = "Non sei iscritto al corso"
            };
            notSubscribedLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            notSubscribedLabel.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsSubscribed", converter: negateBoolConverter));
            detailLayout.Children.Add(notSubscribedLabel);

            var subscribedLabel = new Label
            {
                Text = "Sei iscritto al corso"
            };
            subscribedLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            subscribedLabel.SetBinding(IsVisibleProperty, "CurrentCalendarScheduler.IsSubscribed");
            detailLayout.Children.Add(subscribedLabel);

            var availableCaptionLabel = CreateCaptionLabel("Posti disponibili");
            availableCaptionLabel.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsSubscribed", converter: negateBoolConverter));
            detailLayout.Children.Add(availableCaptionLabel);

            var availableLabel = new Label();
            availableLabel.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsSubscribed", converter: negateBoolConverter));
            availableLabel.SetBinding(Label.TextProperty, "CurrentCalendarScheduler.AvailableParticipantCount");
            availableLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailLayout.Children.Add(availableLabel);

            var buttonsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var subscribeButton = CreateActionButton("Iscriviti", "SubscribeScheduleCommand", "SuccessColor");
            subscribeButton.SetBinding(IsVisibleProperty, "CurrentCalendarScheduler.IsNotSubscribedAndAvailable");
            buttonsLayout.Children.Add(subscribeButton);

            var unsubscribeButton = CreateActionButton("Disiscriviti", "UnsubscribeScheduleCommand", "DangerColor");
            unsubscribeButton.SetBinding(IsVisibleProperty, "CurrentCalendarScheduler.IsSubscribed");
            unsubscribeButton.SetDynamicResource(Button.TextColorProperty, "Elevation3BackgroundColor");
            buttonsLayout.Children.Add(unsubscribeButton);

            var closeButton = CreateActionButton("Chiudi", "UndoScheduleCommand", "MutedColor");
            closeButton.SetDynamicResource(Button.TextColorProperty, "Elevation3BackgroundColor");
            buttonsLayout.Children.Add(closeButton);

            detailLayout.Children.Add(buttonsLayout);

            detailFrame.Content = detailLayout;
            detailContainer.Children.Add(detailFrame);
            root.Children.Add(detailContainer);

            Content = root;
        }

        private static Label CreateCaptionLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, 10, 0, 0)
            };
            label.SetDynamicResource(Label.TextColorProperty, "ServiceColor_courses");
            return label;
        }

        private static Button CreateActionButton(string text, string commandPath, string backgroundColorKey)
        {
            var button = new Button
            {
                StyleClass = new List<string> { "FlatButton" },
                Text = text,
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 120,
                Margin = new Thickness(0, 20, 0, 0)
            };
            // The path resolves against the inherited view model, so commandPath must name one of
            // its command properties.
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetDynamicResource(BackgroundColorProperty, backgroundColorKey);
            return button;
        }
    }
}
