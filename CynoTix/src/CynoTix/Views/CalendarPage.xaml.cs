/*
 * Code-behind that shows CalendarViewModel data in a Syncfusion schedule control and passes user
 * actions back to that view model. When its OnPropertyChanged handler sees "SchedulersLoaded", it
 * rebuilds the schedule's appointments from CalendarSchedulers; "NavigateBack" pops the page.
 * Visible-date changes, cell taps and long presses write CurrentDate or SelectedDate on the view
 * model, or call ViewSchedule. Most handlers cast BindingContext to CalendarViewModel, so that
 * view model must be bound before schedule events fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CynoTix.ViewModels;
using Acr.UserDialogs;
using Syncfusion.SfSchedule.XForms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Syncfusion.XForms.Themes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxreLio.Models;
using BelriTro.Helpers;

namespace CynoTix.Views
{
    public partial class CalendarPage : ContentPage
    {
        public CalendarPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Dismisses any Acr loading dialog still visible when the page appears.
            UserDialogs.Instance.HideLoading();

            // The guard lets the page appear before a view model has been assigned.
            if (this.BindingContext != null)
            {
                ((CalendarViewModel)this.BindingContext).OnAppearing();
            }
        }

        protected override void OnDisappearing()
        {
            ((CalendarViewModel)this.BindingContext).OnDisappearing();
        }

        private void Theme_Clicked(object sender, EventArgs e)
        {
            var mergedDictionaries = Xamarin.Forms.Application.Current
                .Resources.MergedDictionaries;
            var currentTheme = mergedDictionaries.OfType<DarkTheme>().FirstOrDefault();
            var currentTheme1 = mergedDictionaries.OfType<LightTheme>().FirstOrDefault();
            // When the dark theme is merged, it is swapped for a new light one; otherwise the
            // light entry is removed and a dark theme added, so each click toggles between the
            // two.
            if (currentTheme != null)
            {
                mergedDictionaries.Remove(currentTheme);
                mergedDictionaries.Add(new LightTheme());
            }
            else
            {
                mergedDictionaries.Remove(currentTheme1);
                mergedDictionaries.Add(new DarkTheme());
            }
        }

        private void CmdChooseCalendarDate_Clicked(object sender, EventArgs e)
        {
            // Focusing the date picker opens its selection dialog, so this button acts as a
            // trigger for choosing a date.
            this.DtpCalendarDate.Focus();
        }

        private void DtpCalendarDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            var vm = (CalendarViewModel)this.BindingContext;
            var currentDate = vm.CurrentDate;

            // Only the day parts are compared, so picking 10:30 on the day already current does
            // not navigate.
            if (e.NewDate.Date != currentDate.Date)
                this.schedule.NavigateTo(e.NewDate);
        }

        private void LoadCalendarSchedules(ScheduleAppointmentCollection scheduleAppointmentCollection)
        {
            var vm = (CalendarViewModel)this.BindingContext;
            var allCalendarSchedulers = vm.CalendarSchedulers;

            if (allCalendarSchedulers == null || allCalendarSchedulers.Count == 0)
                return;

            foreach (var calendarScheduler in allCalendarSchedulers)
            {
                // Called before DisplayStartDate and DisplayStopDate are read, so those values are
                // prepared for display first.
                calendarScheduler.SetDisplayStartDateAndOperator(true);

                // A subject reads like "Maths (3/10)" for progressive 3 of count 10; an empty
                // ProductsColor falls back to Color.Accent. The scheduler is kept as
                // BindingContext so a long press can recover it.
                scheduleAppointmentCollection.Add(new ScheduleAppointment()
                {
                    StartTime = calendarScheduler.DisplayStartDate,
                    EndTime = calendarScheduler.DisplayStopDate,
                    Subject = $"{calendarScheduler.SubjectslogFullName} ({calendarScheduler.LessonslogProgressive}/{calendarScheduler.LessonslogCount})",
                    Color = string.IsNullOrEmpty(calendarScheduler.ProductsColor) ? Color.Accent : Color.FromHex(calendarScheduler.ProductsColor),
                    BindingContext = calendarScheduler
                });
            }
        }

        private void LoadSchedules()
        {
            // A new collection is built on each load, so earlier appointments are replaced rather
            // than appended to.
            var scheduleAppointmentCollection = new ScheduleAppointmentCollection();

            LoadCalendarSchedules(scheduleAppointmentCollection);

            this.schedule.DataSource = scheduleAppointmentCollection;
        }

        private void schedule_VisibleDatesChangedEvent(object sender, VisibleDatesChangedEventArgs e)
        {
            var now = DateTime.Now.Date;
            // The first visible date decides the check; in a week view this is its first day.
            var newDate = e.visibleDates[0];

            // The warning toast is not awaited and does not block navigation: CurrentDate is still
            // set below even for past dates.
            if (newDate < now)
            {
                  Application.Current.MainPage.DisplayToastAsync(new ToastOptions
                 {
                     BackgroundColor = DataFunctions.TryGetColor("DangerColor",Color.IndianRed),
                     Duration = TimeSpan.FromSeconds(3),
                     MessageOptions = new MessageOptions
                     {
                         Message = "Impossibile visualizzare date precedenti",
                         Foreground = Color.White
                     }
                 });
            }

            var vm = (CalendarViewModel)this.BindingContext;
            vm.CurrentDate = newDate;

        }

        private void schedule_CellTapped(object sender, CellTappedEventArgs e)
        {
            System.Console.WriteLine("Tapped " + e.Datetime.ToString());
            var vm = (CalendarViewModel)this.BindingContext;
            // Records the tapped cell's date and time for the view model.
            vm.SelectedDate = e.Datetime;
        }

        private void schedule_CellLongPressed(object sender, CellTappedEventArgs e)
        {
            System.Console.WriteLine("LongTapped " + e.Datetime.ToString());

            // A long press on an empty cell has no appointment and is ignored.
            if (e.Appointment != null)
            {
                var appointment = e.Appointment as ScheduleAppointment;
                var vm = (CalendarViewModel)this.BindingContext;

                vm.ViewSchedule(appointment.BindingContext as CalendarScheduler);
            }
            
        }

        async void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // These case strings must match the property names that the view model raises.
            switch (e.PropertyName)
            {
                //Gestione Action da interfaccia utente
                case "SchedulersLoaded":
                    LoadSchedules();
                    break;
                case "NavigateBack":
                    await this.Navigation.PopAsync();
                    break;
            }
        }
    }
}
