/*
 * Loads, edits and saves the task schedules of one subject for a single schedule type, using
 * remote storage for volatile subjects and the local database otherwise. OnAppearing resolves the
 * subject, falling back to the logged-in user, subscribes to database events and loads the
 * schedules; a matching remote insert triggers a reload on the main thread. Edits are kept in
 * _taskSchedules, the list that UpdateTaskSchedules persists, while TaskSchedulesList is what the
 * page shows.
 */
using System;
using System.Collections.Generic;
using IxreLio.Models;
using CynoTix.Models.BelriTro;
using CynoTix.assets.resources;
using System.Threading.Tasks;
using BelriTro.ViewModels;
using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Diagnostics;
using CynoTix.Services.Database;
using Xamarin.CommunityToolkit.Extensions;

namespace CynoTix.ViewModels
{
    public class TaskSchedulesViewModel : BaseViewModel
    {
        private Subjectslog _subjectslog;

        /// <summary>
        /// Set by the view before it calls RemoveTaskSchedule, which clears it afterwards.
        /// </summary>
        public TaskSchedules TaskScheduleToDelete = null;

        private TaskScheduleType _taskScheduleType;

        public Subjectslog Subjectslog { get => _subjectslog; set => SetProperty(ref _subjectslog, value); }

        /// <summary>
        /// Working set persisted by UpdateTaskSchedules; it can hold entries that are no longer
        /// shown in TaskSchedulesList.
        /// </summary>
        List<TaskSchedules> _taskSchedules;

        ObservableCollection<TaskSchedules> _taskSchedulesList;

        public ObservableCollection<TaskSchedules> TaskSchedulesList {
            get => _taskSchedulesList;
            set
            {
                SetProperty(ref _taskSchedulesList, value);
            }
        }

        

        /// <summary>
        /// Each call adds a DbEvent handler, so it must be paired with OnDisappearing to avoid
        /// duplicate reloads. LoadTaskSchedules is not awaited.
        /// </summary>
        public async Task OnAppearing(Subjectslog subjectslog, TaskScheduleType taskScheduleType)
        {
            base.OnAppearing();
            Globals.Db.DbEvent += OnDbEvent;
            _taskScheduleType = taskScheduleType;
            if (subjectslog==null)
                subjectslog = await Subjectslog.FindLoggedUser();
            Subjectslog = subjectslog;
            LoadTaskSchedules();            
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            Globals.Db.DbEvent -= OnDbEvent;
        }

        /// <summary>
        /// Only inserts of the type this screen edits matter: warning tasks for Warning and
        /// measurement tasks for Measure. The reload and the 3000 ms toast run on the main thread
        /// because they update bound properties and show UI.
        /// </summary>
        private async void OnDbEvent(object sender, DbEventArg e)
        {
            if ((e.Type == DbEventType.SubjectAusweisungTaskInserted && _taskScheduleType == TaskScheduleType.Warning) ||
                (e.Type == DbEventType.SubjectMeasurementsTaskInserted && _taskScheduleType == TaskScheduleType.Measure))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await LoadTaskSchedules();
                    await Application.Current.MainPage.DisplayToastAsync(((_taskScheduleType == TaskScheduleType.Warning) ? "Promemoria impostati" : "Misure programmate impostate") + " da remoto",3000);
                });
            }
        }

        private async Task LoadTaskSchedulesLocal()
        {
            _taskSchedules = await TaskSchedules.GetBySubjectslogId2(_subjectslog.Id2, _taskScheduleType);
            TaskSchedulesList = new ObservableCollection<TaskSchedules>(_taskSchedules);
        }

        private async Task LoadTaskSchedulesRemote()
        {
            _taskSchedules = await TaskSchedules.GetBySubjectslogIdRemote(_subjectslog.Id2, _taskScheduleType);
            // A null result means the download failed: an alert is shown and the list becomes
            // empty so the screen still renders.
            if (_taskSchedules == null)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(Languages.error_while_downloading, null, null);
                _taskSchedules = new List<TaskSchedules>();
            }
            // Remote data includes stopped schedules, and only the active ones, with no StopDate,
            // are kept.
            _taskSchedules.RemoveAll(ts => ts.StopDate != null);
            TaskSchedulesList = new ObservableCollection<TaskSchedules>(_taskSchedules);
        }


        private async Task LoadTaskSchedules()
        {
            if (_subjectslog.IsVolatile)
                await LoadTaskSchedulesRemote();
            else
                await LoadTaskSchedulesLocal();

        }

        private async Task UpdateTaskSchedulesRemote()
        {
            await TaskSchedules.Upload(_taskSchedules, _subjectslog.Id);
        }

        /// <summary>
        /// Guid.Empty marks schedules made by CreateNewTaskSchedule: they get a fresh id and are
        /// inserted, and every other entry is updated. The remote sync runs only after all local
        /// writes.
        /// </summary>
        private async Task UpdateTaskSchedulesLocale()
        {
            foreach (var taskSchedule in _taskSchedules)
            {
                if (taskSchedule.Id == Guid.Empty)
                {
                    taskSchedule.Id = Guid.NewGuid();
                    await taskSchedule.Create();
                }
                else
                {
                    await taskSchedule.Update();
                }
            }

            await TaskSchedules.SyncRemote(_taskScheduleType, _subjectslog.Id, false);
        }

        public async Task UpdateTaskSchedules()
        {
            if (_subjectslog.IsVolatile)
                await UpdateTaskSchedulesRemote();
            else
                await UpdateTaskSchedulesLocale();
        }

        private void CreateNewTaskSchedule()
        {
            // StartDate is the current time truncated to the minute, so 14:37:52 becomes 14:37:00.
            var taskSchedule = new TaskSchedules()
            {
                Id = Guid.Empty,
                StartDate = DateTime.Now.Date.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute), //arrotonda per difetto
                StopDate = null,
                Type = _taskScheduleType,
                Repeat = true,
                Subjectslogid2 = _subjectslog.Id2
            };
            _taskSchedules.Add(taskSchedule);
            // _taskSchedulesList must already exist, so a load has to run first. Both lists hold
            // the same object, so edits made in the view reach the list that gets saved.
            _taskSchedulesList.Add(taskSchedule);
            OnPropertyChanged("TaskSchedulesList");
        }

        public ICommand NewTaskScheduleCommand => new Command(() => CreateNewTaskSchedule());

        /// <summary>
        /// Deletion is soft: the schedule gets a StopDate and leaves only the displayed list. It
        /// stays in _taskSchedules so the next UpdateTaskSchedules stores the stop date.
        /// </summary>
        public void RemoveTaskSchedule()
        {
            if (TaskScheduleToDelete != null)
            {
                TaskScheduleToDelete.StopDate = DateTime.Now;
                try
                {
                    TaskSchedulesList.Remove(TaskScheduleToDelete);

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.StackTrace);
                }
            }
            TaskScheduleToDelete = null;

        }



    }
}
