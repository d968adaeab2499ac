/*
 * Builds the calendar page in code: theme resources, a header, a day-view schedule, a date button
 * bound to the view model's CurrentDate, and a dimmed detail panel whose visibility follows
 * CurrentCalendarScheduler through IsNullOrEmptyToBoolConverter.
 */
using CynoTix.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfSchedule.XForms;
using static CynoTix.ViewModels.CalendarViewModel;
using Acr.UserDialogs;
using Newtonsoft.Json;
using System.Xml.Serialization;
using CynoTix.ViewComponents;
using BelriTro.Helpers;
using Syncfusion.XForms.Themes;

namespace CynoTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        private SfSchedule schedule;
        /// <summary>
        /// Created hidden; its Date is two-way bound to CurrentDate, so a date picked here updates
        /// the view model.
        /// </summary>
        private DatePicker DtpCalendarDate;

        private void InitializeComponent()
        {
            var resources = new SyncfusionThemeDictionary();
            resources.MergedDictionaries.Add(new DarkTheme());
            resources.Add("SelectedItemToTextConverter", new SelectedItemToTextConverter());
            resources.Add("IsNullOrEmptyToBoolConverter", new IsNullOrEmptyToBoolConverter());
            resources.Add("IsNullOrEmptyToBoolNegateConverter", new IsNullOrEmptyToBoolNegateConverter());
            resources.Add("NegateBoolConverter", new NegateBoolConverter());
            Resources = resources;

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasNavigationBar(this, false);
            CompressedLayout.SetIsHeadless(this, true);
            SetDynamicResource(BackgroundColorProperty, "Elevation0BackgroundColor");

            var viewModel = new CalendarViewModel();
            viewModel.PropertyChanged += OnPropertyChanged;
            BindingContext = viewModel;

            var isNullOrEmptyToBool = (IValueConverter)resources["IsNullOrEmptyToBoolConverter"];
            var negateBool = (IValueConverter)resources["NegateBoolConverter"];

            var rootLayout = new AbsoluteLayout();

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
            backButton.SetBinding(Button.CommandProperty, new Binding("NavigateCommand"));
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
                Text = "\uF073",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                BackgroundColor = Color.Transparent,
                FontSize = 40,
                Padding = new Thickness(0)
            };
            iconLabel.SetDynamicResource(Label.TextColorProperty, "ServiceColor_calendar");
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
            titleLabel.Text = (string)((IMarkupExtension)new TranslateExtension { UpperCase = true, Text = "services_title_calendar" }).ProvideValue(null);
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

            var headerLine = new BoxView { Margin = new Thickness(20, 0, 20, 0) };
            headerLine.SetDynamicResource(BackgroundColorProperty, "LineColor");
            AbsoluteLayout.SetLayoutBounds(headerLine, new Rectangle(0, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(headerLine, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional | AbsoluteLayoutFlags.WidthProportional);
            header.Children.Add(headerLine);

            rootLayout.Children.Add(header);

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

            var calendarStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20
            };

            DtpCalendarDate = new DatePicker { IsVisible = false };
            DtpCalendarDate.SetBinding(DatePicker.DateProperty, new Binding("CurrentDate", BindingMode.TwoWay));
            DtpCalendarDate.DateSelected += DtpCalendarDate_DateSelected;
            calendarStack.Children.Add(DtpCalendarDate);

            var chooseDateButton = new Button
            {
                Padding = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 30,
                WidthRequest = 120,
                CornerRadius = 4
            };
            chooseDateButton.SetBinding(Button.TextProperty, new Binding("CurrentDate", BindingMode.TwoWay, stringFormat: "{0:dd/MM/yyyy}"));
            chooseDateButton.SetDynamicResource(BackgroundColorProperty, "InfoColor");
            chooseDateButton.SetDynamicResource(Button.TextColorProperty, "PrimaryTextColor");
            chooseDateButton.Clicked += CmdChooseCalendarDate_Clicked;
            calendarStack.Children.Add(chooseDateButton);

            schedule = new SfSchedule
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeaderHeight = 0,
                ViewHeaderHeight = 0,
                Locale = "it"
            };
            schedule.VisibleDatesChangedEvent += schedule_VisibleDatesChangedEvent;
            schedule.CellTapped += schedule_CellTapped;
            schedule.CellLongPressed += schedule_CellLongPressed;
            schedule.ScheduleView = ScheduleView.DayView;
            schedule.ShowCurrentTimeIndicator = true;

            var templateLoader = new AppointmentTemplateLoader();
            var appointmentTemplate = new DataTemplate(templateLoader.LoadDataTemplate);
            templateLoader.parentValues = new object[] { appointmentTemplate, schedule, calendarStack, calendarFrame, rootLayout, this };
            templateLoader.root = this;
            schedule.AppointmentTemplate = appointmentTemplate;

            schedule.DayViewSettings = new DayViewSettings
            {
                WorkStartHour = 7,
                WorkEndHour = 22,
                StartHour = 7,
                EndHour = 22,
                DayLabelSettings = new DayLabelSettings { TimeFormat = "HH:mm" }
            };
            calendarStack.Children.Add(schedule);

            calendarFrame.Content = calendarStack;
            rootLayout.Children.Add(calendarFrame);

            // Detail overlay
            var overlay = new BoxView
            {
                BackgroundColor = Color.Black,
                Opacity = 0.4
            };
            overlay.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler", converter: isNullOrEmptyToBool));
            AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(overlay);

            var detailLayout = new StackLayout { BackgroundColor = Color.Transparent };
            detailLayout.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler", converter: isNullOrEmptyToBool));
            AbsoluteLayout.SetLayoutBounds(detailLayout, new Rectangle(0.5, 0.5, 0.8, 0.8));
            AbsoluteLayout.SetLayoutFlags(detailLayout, AbsoluteLayoutFlags.All);

            var detailFrame = new Frame
            {
                HasShadow = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 400,
                CornerRadius = 20
            };
            detailFrame.SetDynamicResource(BackgroundColorProperty, "Elevation2BackgroundColor");

            var detailStack = new StackLayout { Spacing = 0 };

            var detailHeader = new StackLayout { Orientation = StackOrientation.Horizontal };

            var lessonLabel = new Label
            {
                Text = "Lezione",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            lessonLabel.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsLesson"));
            lessonLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            detailHeader.Children.Add(lessonLabel);

            var courseLabel = new Label
            {
                Text = "Corso",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            courseLabel.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsCourse"));
            courseLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            detailHeader.Children.Add(courseLabel);

            var closeButton = new Button
            {
                StyleClass = new List<string> { "TopBarCommand" },
                Text = "\uF00D",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0)
            };
            closeButton.SetBinding(Button.CommandProperty, new Binding("UndoScheduleCommand"));
            closeButton.SetDynamicResource(BackgroundColorProperty, "MutedColor");
            closeButton.SetDynamicResource(Button.TextColorProperty, "Elevation3BackgroundColor");
            detailHeader.Children.Add(closeButton);

            detailStack.Children.Add(detailHeader);

            var detailLine = new BoxView
            {
                Margin = new Thickness(0, 10, 0, 10),
                HeightRequest = 1
            };
            detailLine.SetDynamicResource(BackgroundColorProperty, "LineColor");
            detailStack.Children.Add(detailLine);

            var productCaption = new Label
            {
                Text = "Prodotto",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, 10, 0, 0)
            };
            productCaption.SetDynamicResource(Label.TextColorProperty, "ServiceColor_calendar");
            detailStack.Children.Add(productCaption);

            var productLabel = new Label();
            productLabel.SetBinding(Label.TextProperty, new Binding("CurrentCalendarScheduler.ProductsName1"));
            productLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailStack.Children.Add(productLabel);

            var startCaption = new Label
            {
                Text = "Inizio",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, 10, 0, 0)
            };
            startCaption.SetDynamicResource(Label.TextColorProperty, "ServiceColor_calendar");
            detailStack.Children.Add(startCaption);

            var startLabel = new Label();
            startLabel.SetBinding(Label.TextProperty, new Binding("CurrentCalendarScheduler.DisplayStartDate", stringFormat: "{0:dd/MM/yyyy HH\\:mm}"));
            startLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailStack.Children.Add(startLabel);

            var stopCaption = new Label
            {
                Text = "Fine",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(0, 10, 0, 0)
            };
            stopCaption.SetDynamicResource(Label.TextColorProperty, "ServiceColor_calendar");
            detailStack.Children.Add(stopCaption);

            var stopLabel = new Label();
            stopLabel.SetBinding(Label.TextProperty, new Binding("CurrentCalendarScheduler.DisplayStopDate", stringFormat: "{0:dd/MM/yyyy HH\\:mm}"));
            stopLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
            detailStack.Children.Add(stopLabel);

            var setExecutedButton = new Button
            {
                StyleClass = new List<string> { "FlatButton" },
                Text = "Imposta eseguita",
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 180,
                Margin = new Thickness(0, 20, 0, 0)
            };
            setExecutedButton.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsExecuted", converter: negateBool));
            setExecutedButton.SetBinding(Button.CommandProperty, new Binding("SetExecutedCommand"));
            setExecutedButton.SetDynamicResource(BackgroundColorProperty, "SuccessColor");
            setExecutedButton.SetDynamicResource(Button.TextColorProperty, "Elevation3BackgroundColor");
            detailStack.Children.Add(setExecutedButton);

            var deleteButton = new Button
            {
                StyleClass = new List<string> { "FlatButton" },
                Text = "Elimina",
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 120,
                Margin = new Thickness(0, 10, 0, 0)
            };
            deleteButton.SetBinding(IsVisibleProperty, new Binding("CurrentCalendarScheduler.IsUnsubscribable"));
            deleteButton.SetBinding(Button.CommandProperty, new Binding("DeleteScheduleCommand"));
            deleteButton.SetDynamicResource(BackgroundColorProperty, "DangerColor");
            deleteButton.SetDynamicResource(Button.TextColorProperty, "Elevation3BackgroundColor");
            detailStack.Children.Add(deleteButton);

            detailFrame.Content = detailStack;
            detailLayout.Children.Add(detailFrame);
            rootLayout.Children.Add(detailLayout);

            Content = rootLayout;
        }
    }
}
