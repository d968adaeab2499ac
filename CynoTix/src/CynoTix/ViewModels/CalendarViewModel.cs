/*
 * Loads the logged-in member's appointments for the day held in CurrentDate, and acts on the one
 * appointment held in CurrentCalendarScheduler, which a modal view shows. Moving CurrentDate to
 * another day clears SelectedDate and reloads the list, and ReloadTodaySchedules forces a reload
 * of today. ViewSchedule puts an appointment into CurrentCalendarScheduler, and the delete and
 * set-executed commands then call the server through that object. On success each action reloads
 * the day and sets CurrentCalendarScheduler to null, which closes the view, so
 * CurrentCalendarScheduler must be set before any command that reads it runs.
 */
using CynoTix.assets.resources;
using BelriTro.Helpers;
using Acr.UserDialogs;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// View model for a member's calendar: shows one day's appointments and lets the member drop a
    /// course or lesson or mark it done.
    /// </summary>
    class CalendarViewModel : BelriTro.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Member found by the last load of today or a later day; its Id selects whose appointments
        /// are fetched.
        /// </summary>
        Subjectslog _subjectslog;
        
        /// <summary>
        /// Cleared whenever the shown day changes; nothing else in this class sets it.
        /// </summary>
        public DateTime? SelectedDate;
        /// <summary>
        /// Stays null before the first load and is set to null for past days. Views learn of a new
        /// list through the SchedulersLoaded notification, not through a change event on this
        /// field.
        /// </summary>
        public List<CalendarScheduler> CalendarSchedulers;
        DateTime _currentDate = DateTime.Now;
        public DateTime CurrentDate
        {
            get { return _currentDate; }
            set { 
                // Only the day part is compared, so moving from 10:00 to 15:30 on the same day
                // neither notifies nor reloads.
                if(_currentDate.Date != value.Date) 
                {
                    SelectedDate = null;
                    SetProperty(ref _currentDate, value);
                    // The load is started but not awaited, so the setter returns first: listeners
                    // see CurrentDate change, and SchedulersLoaded is raised later.
                    LoadCalendarSchedulers();
                }
            }
        }


        CalendarScheduler _currentCalendarScheduler;
        public CalendarScheduler CurrentCalendarScheduler
        {
            get { return _currentCalendarScheduler; }
            set { SetProperty(ref _currentCalendarScheduler, value); }
        }

        public override void OnAppearing()
        {
            LoadCalendarSchedulers();
        }

        async Task LoadCalendarSchedulers()
        {
            try
            {
                // The finally block closes this dialog even when the user lookup or the fetch
                // throws.
                UserDialogs.Instance.ShowLoading();

                // Only today and later days are fetched; past days show no appointments.
                if(_currentDate.Date >= DateTime.Now.Date)
                {
                    _subjectslog = await Subjectslog.FindLoggedUser();

                    CalendarSchedulers = await CalendarScheduler.GetRemote(
                        _currentDate,
                        _subjectslog.Id
                    );
                }
                else
                {
                    CalendarSchedulers = null;
                }

                // Raised by name for a property this class does not declare, telling views to
                // reread CalendarSchedulers; it is raised for past days too, so the list clears.
                OnPropertyChanged("SchedulersLoaded");
            }
            catch (Exception exc)
            {
                // On an error CalendarSchedulers is not assigned, so it keeps the list from the
                // previous load.
                Globals.ManageException(exc);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        internal void ReloadTodaySchedules()
        {
            // Forces the day check in the setter to differ, so setting today always reloads even
            // if today is already shown.
            _currentDate = DateTime.MinValue;
            CurrentDate = DateTime.Now.Date;
        }

        internal void ViewSchedule(CalendarScheduler calendarScheduler)
        {
            // Every appointment opened here is flagged as subscribed before it is shown.
            calendarScheduler.IsSubscribed = true;
            CurrentCalendarScheduler = calendarScheduler;
        }

        async Task UnsubscribeCourse()
        {
            // Declining the confirmation leaves the appointment unchanged and the view open.
            if (!await UserDialogs.Instance.ConfirmAsync(Languages.do_you_confirm_the_course_disenrollment))
            {
                return;
            }

            UserDialogs.Instance.ShowLoading();

            var res = await CurrentCalendarScheduler.UnsubscribeFreeCourseFromChild();

            UserDialogs.Instance.HideLoading();

            // A null result is reported as no internet connection and a failed one with the
            // server's own message. The lesson and execution actions use the same three-way check.
            if (res == null)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_connect_to_internet);
            }
            else if (!res.Success)
            {
                UserDialogs.Instance.Alert(res.Message);
            }
            else
            {
                // ok

                UserDialogs.Instance.Alert(Languages.all_right_you_have_been_disenrolled_from_the_course);

                // The day's list is refreshed before the current appointment is cleared, so the
                // modal closes onto the updated list.
                await LoadCalendarSchedulers();

                // close modal view
                CurrentCalendarScheduler = null;
            }
        }

        

        async Task UnsubscribeLesson()
        {                        
            // Dropping a lesson clears its schedule, operators and signature through an update, as
            // the staff delete does.
            CurrentCalendarScheduler.ScheduledStartDate = null;
            CurrentCalendarScheduler.RequestedStartDate = null;
            CurrentCalendarScheduler.ExecutionStartDate = null;
            CurrentCalendarScheduler.RequestedOperatorsCode = null;
            CurrentCalendarScheduler.ScheduledOperatorsCode = null;
            CurrentCalendarScheduler.ExecutionOperatorsCode = null;
            CurrentCalendarScheduler.ExecutionSigned = false;
            // The edited fields are sent through UpdateRemote. On a null or failed result they
            // stay cleared on the local object while the view remains open.
            var res = await CurrentCalendarScheduler.UpdateRemote();

            // Closes a loading dialog this method never opened, since DeleteScheduleCommand opens
            // none.
            UserDialogs.Instance.HideLoading();

            if (res == null)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_connect_to_internet);
            }
            else if (!res.Success)
            {
                UserDialogs.Instance.Alert(res.Message);
            }
            else
            {
                // ok

                UserDialogs.Instance.Alert(Languages.all_right_you_have_been_disenrolled_from_the_course);

                await LoadCalendarSchedulers();

                // close modal view
                CurrentCalendarScheduler = null;
            }
        }
        async Task SetExecutedSchedule()
        {            
            // Unlike dropping a course, marking an appointment executed asks for no confirmation.
            var res = await CurrentCalendarScheduler.SetExecuted();
            
            UserDialogs.Instance.HideLoading();

            if (res == null)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_connect_to_internet);
            }
            else if (!res.Success)
            {
                UserDialogs.Instance.Alert(res.Message);
            }
            else
            {
                // ok

                Application.Current.MainPage.DisplayToastAsync(new ToastOptions
                {
                    BackgroundColor = DataFunctions.TryGetColor("SuccessColor", Color.Accent),
                    Duration = TimeSpan.FromSeconds(3),
                    MessageOptions = new MessageOptions
                    {
                        Message = "Esecuzione impostata",
                        Foreground = Color.White
                    }
                });

                // The toast call is not awaited, so the reload starts while the toast is still
                // showing.
                await LoadCalendarSchedulers();

                // close modal view
                CurrentCalendarScheduler = null;
            }
        }

        async Task DeleteSchedule()
        {
            // An appointment that is neither a free course nor a lesson is left as is.
            if (CurrentCalendarScheduler.IsFreeCourse)
            {
                await UnsubscribeCourse();
            }
            else if (CurrentCalendarScheduler.IsLesson)
            {
                await UnsubscribeLesson();
            }
        }

        public ICommand DeleteScheduleCommand
        {
            get
            {
                // Each read of this property builds a new Command. The lambda starts
                // DeleteSchedule without awaiting it, so the command returns before the server
                // call ends.
                return new Command(() => {
                    DeleteSchedule();
                });
            }
        }
        public ICommand SetExecutedCommand
        {
            get
            {
                return new Command(() => {
                    SetExecutedSchedule();
                });
            }
        }

        public ICommand SaveScheduleCommand
        {
            get
            {
                // Only opens the loading dialog; nothing here closes it.
                return new Command(() => UserDialogs.Instance.ShowLoading());
            }
        }
        public ICommand UndoScheduleCommand
        {
            get
            {
                // Clearing the appointment closes the modal with no server call. The IsSubscribed
                // flag set by ViewSchedule stays on the object.
                return new Command(() => CurrentCalendarScheduler = null);
            }
        }

    }
}
