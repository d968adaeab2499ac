/*
 * Shows the course schedules of the logged-in user for a chosen day and lets the user open one
 * schedule and enroll in it or withdraw from it. LoadCalendarSchedulers looks up the logged user,
 * fetches the schedules for _currentDate, and raises SchedulersLoaded as a signal for the view to
 * read CalendarSchedulers. _subjectlog, stored by that load, supplies the user id for the
 * subscription check and for enrolling and withdrawing, so a load must complete before those run.
 * After an enrollment or withdrawal succeeds, the list is reloaded and the open schedule is
 * cleared.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using BelriTro.Models;
using BelriTro.ViewModels;
using Acr.UserDialogs;
using IxreLio.Models;
using CynoTix.assets.resources;

namespace CynoTix.ViewModels
{
    class CoursesViewModel : BaseViewModel
    {
        public const string SchedulersLoaded = nameof(SchedulersLoaded);

        Subjectslog _subjectlog;
        /// <summary>
        /// Cleared whenever CurrentDate moves to another day.
        /// </summary>
        public DateTime? SelectedDate;

        DateTime _currentDate = DateTime.Now;
        public DateTime CurrentDate
        {
            get => _currentDate;
            set
            {
                // Only the calendar day is compared, so a change of time within the same day
                // causes no reload.
                if (_currentDate.Date != value.Date)
                {
                    SelectedDate = null;
                    SetProperty(ref _currentDate, value);
                    // Starts the reload without awaiting it; the result arrives later through
                    // SchedulersLoaded.
                    LoadCalendarSchedulers();
                }
            }
        }


        public List<CourseslogScheduleScheduler> CalendarSchedulers;

        CourseslogScheduleScheduler _currentCalendarScheduler;
        public CourseslogScheduleScheduler CurrentCalendarScheduler
        {
            get => _currentCalendarScheduler;
            set => SetProperty(ref _currentCalendarScheduler, value);
        }

        public override void OnAppearing()
        {
            LoadCalendarSchedulers();
        }

        async Task LoadCalendarSchedulers()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                _subjectlog = await Subjectslog.FindLoggedUser();

                CalendarSchedulers = await CourseslogScheduleScheduler.GetRemote(_currentDate, _subjectlog.Id);
                // Only a signal name; the view reads CalendarSchedulers when it is raised.
                OnPropertyChanged(nameof(SchedulersLoaded));
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
            finally
            {
               
                // Runs on both success and failure, so the loading indicator is always hidden.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// A schedule becomes current only when CheckSubscribed returns true; otherwise an alert is
        /// shown and the current schedule stays as it was.
        /// </summary>
        internal async Task ViewSchedule(CourseslogScheduleScheduler calendarScheduler)
        {
            bool isSubscribed = await calendarScheduler.CheckSubscribed(_subjectlog.Id);
            if(!isSubscribed)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_check_subscription);
                return;
            }

            CurrentCalendarScheduler = calendarScheduler;
        }

        async Task SubscribeCourse()
        {
            bool confirm = await UserDialogs.Instance.ConfirmAsync(Languages.do_you_confirm_enrollment_in_the_course_);
            if (!confirm)
            {
                return;
            }

            UserDialogs.Instance.ShowLoading();

            ApiResult apiResult = await CurrentCalendarScheduler.Subscribe(_subjectlog.Id);
            
            UserDialogs.Instance.HideLoading();
            
            // A null result is treated as no connection, and a result with Success false shows the
            // server's own message.
            if (apiResult==null)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_connect_to_internet);
                return;
            }

            if (!apiResult.Success)
            {
                UserDialogs.Instance.Alert(apiResult.Message);
                return;
            }

            UserDialogs.Instance.Alert(Languages.all_right_You_have_been_enrolled_in_the_course);
            await LoadCalendarSchedulers();
            // Cleared after the reload so the view closes the detail for the schedule that just
            // changed.
            CurrentCalendarScheduler = null;
        }


        async Task UnsubscribeCourse()
        {
            bool confirm = await UserDialogs.Instance.ConfirmAsync(Languages.do_you_confirm_the_course_disenrollment);
            if (!confirm)
            {
                return;
            }

            UserDialogs.Instance.ShowLoading();

            // Same flow as SubscribeCourse, but it calls the withdrawal request and shows its own
            // confirmation and success texts.
            ApiResult apiResult = await CurrentCalendarScheduler.UnsubscribeFreeCourseFromParent(_subjectlog.Id);

            UserDialogs.Instance.HideLoading();

            if (apiResult == null)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_connect_to_internet);
                return;
            }

            if (!apiResult.Success)
            {
                UserDialogs.Instance.Alert(apiResult.Message);
                return;
            }

            UserDialogs.Instance.Alert(Languages.all_right_you_have_been_disenrolled_from_the_course);
            await LoadCalendarSchedulers();
            CurrentCalendarScheduler = null;
        }

        public ICommand UnsubscribeScheduleCommand => new Command(() => UnsubscribeCourse());
        public ICommand SubscribeScheduleCommand => new Command(() => SubscribeCourse());
        /// <summary>
        /// Closes the open schedule detail without any remote call.
        /// </summary>
        public ICommand UndoScheduleCommand => new Command(() => CurrentCalendarScheduler = null);


    }
}
