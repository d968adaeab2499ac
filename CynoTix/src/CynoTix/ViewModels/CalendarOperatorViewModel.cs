/*
 * Drives an operator's calendar screen. It loads the logged user's schedule entries for the day of
 * CurrentDate from the server. It lets the user create, edit, clear or close one entry at a time
 * through a form bound to CurrentCalendarScheduler, where null means no form is open. Editing
 * starts in NewSchedule or EditSchedule, and the subject autocomplete then fills the subject and
 * lesson choices. SaveScheduleCommand validates the entry, sends a create or an update, and
 * reloads the day. The load step sets _subjectslog, and saving and autocomplete read it, so they
 * need a load to have completed first.
 */
using System;
using System.Threading.Tasks;
using Syncfusion.SfAutoComplete.XForms;
using Syncfusion.SfSchedule.XForms;
using BelriTro.Helpers;
using CynoTix.assets.resources;
using IxreLio.Models;
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Windows.Input;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace CynoTix.ViewModels
{
    class CalendarOperatorViewModel : BelriTro.ViewModels.BaseViewModel
    {        
        Subjectslog _subjectslog;
        
        /// <summary>
        /// Optional day picked inside the current view; while it is null, new entries start at
        /// CurrentDate, and moving CurrentDate to another day clears it.
        /// </summary>
        public DateTime? SelectedDate;
        public List<CalendarScheduler> CalendarSchedulers;
        DateTime _currentDate = DateTime.Now;
        public DateTime CurrentDate
        {
            get { return _currentDate; }
            set
            {
                // Only a change of calendar day counts, so moving from 09:00 to 15:00 on the same
                // day neither clears the selection nor reloads.
                if (_currentDate.Date != value.Date)
                {
                    SelectedDate = null;
                    SetProperty(ref _currentDate, value);
                    // The reload is started without being awaited, so the setter returns before
                    // the new day's entries arrive; the view learns of them through the
                    // SchedulersLoaded notification.
                    LoadLessonslogScheduleSchedulers();
                }
            }
        }


        CalendarScheduler _currentCalendarScheduler;
        /// <summary>
        /// Entry shown in the edit form; save success, undo and the delete command all set it back
        /// to null, which closes the form.
        /// </summary>
        public CalendarScheduler CurrentCalendarScheduler
        {
            get { return _currentCalendarScheduler; }
            set { SetProperty(ref _currentCalendarScheduler, value); }
        }

        bool _operatorView;
        public bool OperatorView
        {
            get { return _operatorView; }
            set { SetProperty(ref _operatorView, value); }
        }

        /// <summary>
        /// Validation messages bound to the form; null means no error, and the validators set
        /// "empty" for a missing field.
        /// </summary>
        public string _objectError;
        public string _subjectError;
        public string _dateError;

        public string ObjectError
        {
            get { return _objectError; }
            set { SetProperty(ref _objectError, value); }
        }

        public string SubjectError
        {
            get { return _subjectError; }
            set { SetProperty(ref _subjectError, value); }
        }

        public string DateError
        {
            get { return _dateError; }
            set { SetProperty(ref _dateError, value); }
        }

        bool ValidateSubject()
        {
            if (String.IsNullOrEmpty(CurrentCalendarScheduler.Subjectslogid))
            {
                SubjectError = "empty";
                return false;
            }
            return true;
        }

        bool ValidateObject()
        {
            if (CurrentCalendarScheduler.Lessonslog == null)
            {
                ObjectError = "empty";
                return false;
            }
            return true;
        }

        bool ValidateDate()
        {
            return true;
        }

        public bool ValidateForm()
        {
            ResetValidation();
            // The non-short-circuit & runs every validator, so all failing fields get their
            // message at once; with && a missing subject would hide a missing lesson.
            return ValidateSubject() & ValidateObject() & ValidateDate();
        }

        public void ResetValidation()
        {
            DateError = null;
            ObjectError = null;
            SubjectError = null;
        }

        public override void OnAppearing()
        {
            LoadLessonslogScheduleSchedulers();
        }

        /// <summary>
        /// Fetches the logged user, then that user's entries for the day of _currentDate. It raises
        /// "SchedulersLoaded" because CalendarSchedulers is a plain field that sends no
        /// notification of its own. Any failure goes to Globals.ManageException and leaves the
        /// previous list in place, and the loading dialog is closed in every case.
        /// </summary>
        async Task LoadLessonslogScheduleSchedulers()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                _subjectslog = await Subjectslog.FindLoggedUser();

                CalendarSchedulers = await CalendarScheduler.GetRemote(
                    _currentDate,
                    _subjectslog.Id
                );

                OnPropertyChanged("SchedulersLoaded");
            }
            catch (Exception exc)
            {
                Globals.ManageException(exc);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        internal void NewSchedule(DateTime datetime)
        {
            ResetValidation();
            // A fresh entry has an empty Documentslogid, which SaveSchedule reads as a create;
            // date and time both come from the one value, so a value at 14:30 gives start time
            // 14:30.
            CurrentCalendarScheduler = new CalendarScheduler()
            {
                DisplayStartDate = datetime,
                DisplayStartTime = datetime.TimeOfDay,
            };
        }

        internal void EditSchedule(CalendarScheduler calendarScheduleScheduler)
        {                        
            ResetValidation();
                     
            // Rebuilds a Lessonslog from the entry's own document fields so the already linked
            // lesson can be shown without a server call; the single-item collection below becomes
            // the lesson picker's only choice.
            calendarScheduleScheduler.Lessonslog = new Lessonslog() { 
                Documentslogid = calendarScheduleScheduler.Documentslogid,
                Progressive = calendarScheduleScheduler.DocumentslogProgressive,
                ObjectsName1 = calendarScheduleScheduler.ProductsName1,
            };
            
            SubjectslogLessonslogs = new ObservableCollection<Lessonslog>() { calendarScheduleScheduler.Lessonslog };
            
            CurrentCalendarScheduler = calendarScheduleScheduler;
        }

        async Task SaveSchedule()
        {
            // Combines the form's fields into the date part of DisplayStartDate plus the minutes
            // of DisplayStartTime, so 14:30 adds 870 minutes and gives that day at 14:30.
            CurrentCalendarScheduler.ScheduledStartDate = CurrentCalendarScheduler.DisplayStartDate.Date.AddMinutes(CurrentCalendarScheduler.DisplayStartTime.TotalMinutes);

            if (!ValidateForm())
            {
                // Closes the loading dialog that SaveScheduleCommand opened before calling here.
                UserDialogs.Instance.HideLoading();
                return;
            }
            
            UserDialogs.Instance.ShowLoading();

            CalendarSchedulerResult res;

            // An empty Documentslogid marks a new entry: the requested start equals the scheduled
            // start, the logged user becomes both requester and scheduler, and the chosen lesson's
            // document id and progressive are copied onto the entry.
            if (CurrentCalendarScheduler.Documentslogid == Guid.Empty)
            {
                CurrentCalendarScheduler.RequestedStartDate = CurrentCalendarScheduler.ScheduledStartDate;
                CurrentCalendarScheduler.RequestedOperatorsCode = _subjectslog.Id;
                CurrentCalendarScheduler.ScheduledOperatorsCode = _subjectslog.Id;
                CurrentCalendarScheduler.Documentslogid = CurrentCalendarScheduler.Lessonslog.Documentslogid;
                CurrentCalendarScheduler.DocumentslogProgressive = CurrentCalendarScheduler.Lessonslog.Progressive;
                res = await CurrentCalendarScheduler.CreateRemote();
            }
            else
            {
                // A deletion is sent as an update that clears every date, every operator code and
                // the signed flag, not as a removal of the record.
                if (CurrentCalendarScheduler.DeleteSchedule)
                {
                    CurrentCalendarScheduler.ScheduledStartDate = null;
                    CurrentCalendarScheduler.RequestedStartDate = null;
                    CurrentCalendarScheduler.ExecutionStartDate = null;
                    CurrentCalendarScheduler.RequestedOperatorsCode = null;
                    CurrentCalendarScheduler.ScheduledOperatorsCode = null;
                    CurrentCalendarScheduler.ExecutionOperatorsCode = null;
                    CurrentCalendarScheduler.ExecutionSigned = false;
                }
                res = await CurrentCalendarScheduler.UpdateRemote();
            }

            UserDialogs.Instance.HideLoading();

            // A null result is reported as no connection; an unsuccessful one shows the server's
            // message and keeps the form open for another try.
            if (res == null)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_connect_to_internet);
            }
            else if(!res.Success)
            {
                UserDialogs.Instance.Alert(res.Message);
            }
            else
            {
                // ok
                await LoadLessonslogScheduleSchedulers();                
                
                // close edit view
                CurrentCalendarScheduler = null;
            }
        }

        public ICommand NewScheduleCommand
        {
            get
            {
                // New entries start at the selected day when there is one, otherwise at
                // CurrentDate.
                return new Command(() => NewSchedule(!SelectedDate.HasValue ? CurrentDate : SelectedDate.Value));
            }
        }

        public ICommand EditScheduleCommand
        {
            get
            {
                return new Command(() => {
                });
            }
        }
        public ICommand CheckAllSchedulesCommand
        {
            get
            {
                return new Command(() => {
                });
            }
        }
        public ICommand DeleteSchedulesCommand
        {
            get
            {
                return new Command(() => {
                    // Only closes the form; no server call is made here.
                    CurrentCalendarScheduler = null;
                 });
            }
        }

        public ICommand SaveScheduleCommand
        {
            get
            {
                return new Command(() => {
                    // SaveSchedule closes this dialog when validation fails or after the server
                    // replies.
                    UserDialogs.Instance.ShowLoading();
                    SaveSchedule();
                });
            }
        }
        public ICommand UndoScheduleCommand
        {
            get
            {
                return new Command(() => CurrentCalendarScheduler = null);
            }
        }

        ObservableCollection<Lessonslog> _subjectslogLessonslogs;
        public ObservableCollection<Lessonslog> SubjectslogLessonslogs {
            get { return _subjectslogLessonslogs; }
            set { SetProperty(ref _subjectslogLessonslogs, value); }
        }

        ObservableCollection<SubjectslogAutocompleteItem> _autoCompleteItems;
        public ObservableCollection<SubjectslogAutocompleteItem> AutoCompleteItems {
            get { return _autoCompleteItems; }
            set { SetProperty(ref _autoCompleteItems, value); }
        }

        

        /// <summary>
        /// Queries need at least three characters. For shorter or empty text the suggestions are
        /// emptied, and the entry's subject and lesson are cleared through
        /// RefreshSubjectslogSchedules(null). So "ab" clears everything, while "abc" asks for
        /// subjects associated with the logged user.
        /// </summary>
        internal async Task RefreshAutoCompleteDataSourceItems(string text)
        {
            if (String.IsNullOrEmpty(text) || text.Length < 3) {
                AutoCompleteItems = new ObservableCollection<SubjectslogAutocompleteItem>();
                await RefreshSubjectslogSchedules(null);
                return;
            }

            var logSubjects = await SubjectslogAutocompleteItem.AutocompleteAssociated(_subjectslog.Id, text);

            var items = new ObservableCollection<SubjectslogAutocompleteItem>();
            foreach (var c in logSubjects)
                items.Add(c);

            AutoCompleteItems = items;
        }

        /// <summary>
        /// A null item clears the entry's subject, lesson and lesson choices; otherwise the
        /// subject's id and names are copied onto the entry and its lessons are fetched.
        /// </summary>
        internal async Task RefreshSubjectslogSchedules(SubjectslogAutocompleteItem item)
        {
            if (item == null)
            {                
                CurrentCalendarScheduler.Subjectslogid = null;
                CurrentCalendarScheduler.Lessonslog = null;                
                SubjectslogLessonslogs = new ObservableCollection<Lessonslog>();
                return;
            }

            CurrentCalendarScheduler.Subjectslogid = item.Id;
            CurrentCalendarScheduler.SubjectslogName1 = item.Name1;
            CurrentCalendarScheduler.SubjectslogName2 = item.Name2;

            var subjectslogLessonslogs = new ObservableCollection<Lessonslog>();

            var result = await Lessonslog.GetBySubjectlogRemote(item.Id, true);
            if(result == null || result.Count == 0)
            {
                // With no lessons an alert is shown and the lesson list is set to an empty
                // collection.
                UserDialogs.Instance.Alert(Languages.no_packages_with_lessons_available_for_the_user);
            }
            else
            {
                foreach (var c in result)
                    subjectslogLessonslogs.Add(c);
            }

            // The collection is replaced as a whole, so the lesson picker gets one change
            // notification instead of one per item.
            SubjectslogLessonslogs = subjectslogLessonslogs;
        }
    }
}
