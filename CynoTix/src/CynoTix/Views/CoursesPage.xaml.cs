/*
 * Code-behind that connects a Syncfusion schedule control to its CoursesViewModel binding context.
 * On appearing it hides the loading dialog, stops the schedule showing dates before now and lets
 * the view model load; when the view model reports "SchedulersLoaded", the page rebuilds the
 * schedule's data source from the view model's CalendarSchedulers. The other handlers pass user
 * actions back the other way: visible-date changes, taps and long presses set CurrentDate or
 * SelectedDate, or call ViewSchedule. Every handler casts BindingContext to CoursesViewModel, so
 * that context must be set before any of these events fire.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfSchedule.XForms;
using IxreLio.Models;
using CynoTix.ViewModels;
using BelriTro.Models;

namespace CynoTix.Views
{
    public partial class CoursesPage : ContentPage
    {
        public CoursesPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Closes the shared loading dialog once the page is visible.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

            // Sets the earliest date the schedule can show; schedule_VisibleDatesChangedEvent
            // applies the same limit.
            schedule.MinDisplayDate = DateTime.Now;

            ((CoursesViewModel)BindingContext).OnAppearing();
        }

        /// <summary>
        /// Focusing the picker opens it, and the chosen date arrives in
        /// DtpCalendarDate_DateSelected.
        /// </summary>
        void CmdChooseCalendarDate_Clicked(object sender, System.EventArgs e)
        {
            DtpCalendarDate.Focus();
        }

        void DtpCalendarDate_DateSelected(object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
            DateTime currentDate = ((CoursesViewModel)BindingContext).CurrentDate;

            // Only the date parts are compared, so picking the day already recorded as CurrentDate
            // does nothing; NavigateTo then raises VisibleDatesChanged, which updates CurrentDate.
            if (e.NewDate.Date != currentDate.Date)
                schedule.NavigateTo(e.NewDate);
        }

        void LoadCalendarSchedules(ScheduleAppointmentCollection scheduleAppointmentCollection)
        {
            List<CourseslogScheduleScheduler> calendarSchedulers = ((CoursesViewModel)BindingContext).CalendarSchedulers;

            // A null or empty list leaves the collection empty, so the schedule is given an empty
            // data source.
            if (calendarSchedulers == null || calendarSchedulers.Count == 0)
                return;

            foreach (CalendarScheduler calendarScheduler in calendarSchedulers)
            {
                // Runs before DisplayStartDate and DisplayStopDate are read for the appointment
                // times.
                calendarScheduler.SetDisplayStartDateAndOperator(false);

                // The parts of Subject are joined with single spaces, and Color falls back to
                // Color.Accent when no hex string is set; BindingContext keeps the scheduler so a
                // long press can get it back.
                scheduleAppointmentCollection.Add(new ScheduleAppointment
                {
                    StartTime = calendarScheduler.DisplayStartDate,
                    EndTime = calendarScheduler.DisplayStopDate,
                    Subject = calendarScheduler.SubjectslogName1 + " " + calendarScheduler.SubjectslogName2 + " " + calendarScheduler.ProductsName1,
                    Color = string.IsNullOrEmpty(calendarScheduler.ProductsColor) ? Color.Accent : Color.FromHex(calendarScheduler.ProductsColor),
                    BindingContext = calendarScheduler
                });
            }
        }

        void LoadSchedules()
        {
            ScheduleAppointmentCollection scheduleAppointmentCollection = new ScheduleAppointmentCollection();

            LoadCalendarSchedules(scheduleAppointmentCollection);

            // The data source is replaced as a whole, so repeated load notifications do not
            // duplicate appointments.
            schedule.DataSource = scheduleAppointmentCollection;
        }

        void schedule_VisibleDatesChangedEvent(object sender, VisibleDatesChangedEventArgs e)
        {
            DateTime today = DateTime.Now.Date;

            // In a week view that starts on Monday while today is Wednesday, Monday is before
            // today, so the schedule moves to Wednesday and CurrentDate becomes Wednesday.
            DateTime currentDate = e.visibleDates[0];

            if (currentDate < today)
            {
                schedule.MoveToDate = today;

                ((CoursesViewModel)BindingContext).CurrentDate = today;
            }
            else
            {
                ((CoursesViewModel)BindingContext).CurrentDate = currentDate;
            }
        }

        void schedule_CellTapped(object sender, CellTappedEventArgs e)
        {
            Console.WriteLine("Tapped " + e.Datetime.ToString());

            ((CoursesViewModel)BindingContext).SelectedDate = e.Datetime;
        }

        void schedule_CellLongPressed(object sender, CellTappedEventArgs e)
        {
            Console.WriteLine("LongTapped " + e.Datetime.ToString());

            // A long press on an empty cell does nothing; a press on an appointment passes its
            // stored scheduler to ViewSchedule.
            if (e.Appointment != null)
                ((CoursesViewModel)BindingContext).ViewSchedule((e.Appointment as ScheduleAppointment).BindingContext as CourseslogScheduleScheduler);
        }

        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            switch (e.PropertyName)
            {
                case "SchedulersLoaded":

                    LoadSchedules();

                    break;
                case "NavigateBack":

                    await Navigation.PopAsync();
                    break;
            }
        }

        void schedule_OnAppointmentLoadedEvent(object sender, AppointmentLoadedEventArgs args)
        {
            // Only appointments whose BindingContext is a CoursesLogInfo get a custom view; for
            // the rest, args.view is left unset, so the default drawing stays.
            if (args.appointment == null || (args.appointment as ScheduleAppointment).BindingContext == null)
                return;

            CoursesLogInfo coursesLogInfo = (args.appointment as ScheduleAppointment).BindingContext as CoursesLogInfo;

            if (coursesLogInfo == null)
                return;

            // The stored colour has no '#', so one is added before parsing.
            Color sitesLogColor = Color.FromHex($"#{coursesLogInfo.CoursesLog.SitesLogColor}");

            Frame frame = new Frame
            {
                HasShadow = false,
                CornerRadius = 5,
                Padding = new Thickness(0),
                BackgroundColor = coursesLogInfo.Enabled ? sitesLogColor : sitesLogColor.MultiplyAlpha(0.5)
            };

            StackLayout stackLayout = new StackLayout
            {
                Spacing = 2
            };

            Label label1 = new Label
            {
                Text = coursesLogInfo.CoursesLog.CoursesName1,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };

            Label label2 = new Label
            {
                Text = coursesLogInfo.CoursesLog.StartTime.ToLocalTime().ToString("HH:mm") + ":" + coursesLogInfo.CoursesLog.TrainerName,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White
            };

            frame.Content = stackLayout;

            stackLayout.Children.Add(label1);
            stackLayout.Children.Add(label2);

            // Subscribed courses get a third, green icon-font label.
            if (coursesLogInfo.Subscribed)
            {
                Label label = new Label
                {
                    StyleClass = new List<string>() { "FontAwesome" },
                    Text = "\uf00c",
                    FontSize = 25,
                    TextColor = Color.FromHex("82C91E"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };

                stackLayout.Children.Add(label);
            }


            // Setting args.view replaces the schedule's default appointment drawing.
            args.view = frame;
        }
    }
}
