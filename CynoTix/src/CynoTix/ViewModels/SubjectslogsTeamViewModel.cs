/*
 * Backs a team screen that lists the logged-in doctor's subjects, loads them in two phases and
 * keeps them current through SignalR events. LoadSubjectslogs fetches the plain subject list and
 * then hands off to LoadSubjectslogsLastMeasures, which fills the map that the popup menu, the
 * event handler and the video call all read. StatusText also acts as the switch for the progress
 * timer: any non-empty value keeps it cycling and an empty one stops it. ShowPopupMenu records the
 * chosen subject id so that a later menu click can act on it.
 */
using BelriTro.ViewModels;
using CynoTix.Views;
using CynoTix.assets.resources;
using BelriTro.Services.Messaging;
using Xamarin.Forms;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using System.Collections.ObjectModel;

namespace CynoTix.ViewModels
{
    public class SubjectslogsTeamViewModel : BaseViewModel
    {
        private bool _blockUI = false;
        private bool _popupMenuVisible = false;
        private string _currentSubjectslogFullName = null;
        
        private string _statusText;
        private double _statusProgress = 0;

        /// <summary>
        /// Each entry pairs an action key, matched in PopupMenuClicked, with the Italian label
        /// shown in the menu.
        /// </summary>
        private ObservableCollection<KeyValuePair<string, string>> _popupMenuItems;

        /// <summary>
        /// BlockUI and PopupMenuVisible are raised and lowered together by ShowPopupMenu and
        /// HidePopupMenu.
        /// </summary>
        public bool BlockUI { get => _blockUI; set => SetProperty(ref _blockUI, value); }
        public bool PopupMenuVisible { get => _popupMenuVisible; set => SetProperty(ref _popupMenuVisible, value); }
        public string CurrentSubjectslogFullName { get => _currentSubjectslogFullName; set => SetProperty(ref _currentSubjectslogFullName, value); }

        public string StatusText { get => _statusText; set { SetProperty(ref _statusText, value); } }
        public double StatusProgress { get => _statusProgress; set { SetProperty(ref _statusProgress, value); } }

        public ObservableCollection<KeyValuePair<string, string>> PopupMenuItems { get => _popupMenuItems; set => SetProperty(ref _popupMenuItems, value); }

        /// <summary>
        /// Both list getters build a new list from the dictionary values on every read, so the view
        /// sees changes only after the matching property-changed notification.
        /// </summary>
        public List<Subjectslog> Subjectslogs { get => _subjectlogsMap.Values.ToList(); }
        public List<SubjectslogWithLastMeasures> SubjectslogsWithLastMeasures { get => _subjectlogsWithLastMeasuresMap.Values.ToList(); }

        public SubjectslogWithLastMeasures SubjectlogWithLastMeasures { get => _subjectlogWithLastMeasures; set => SetProperty(ref _subjectlogWithLastMeasures, value); }

        /// <summary>
        /// Keyed by subject id and null until LoadSubjectslogs succeeds.
        /// </summary>
        private Dictionary<string, Subjectslog> _subjectlogsMap;
        /// <summary>
        /// Keyed by subject id and null until LoadSubjectslogsLastMeasures succeeds; SignalR events
        /// for ids not present here are ignored.
        /// </summary>
        private Dictionary<string, SubjectslogWithLastMeasures> _subjectlogsWithLastMeasuresMap;
        SubjectslogWithLastMeasures _subjectlogWithLastMeasures;

        /// <summary>
        /// Subject id chosen in ShowPopupMenu and consumed by PopupMenuClicked.
        /// </summary>
        private string currentSubjectslogid;

        private VideoCallInfo _videoCallInfo;

        public SubjectslogsTeamViewModel() : base()
        {
            // Subscribes once per instance to the shared SignalR event source.
            Globals.SignalR.SignalREvent += OnSignalREvent;
            PopupMenuItems = new ObservableCollection<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("videocall", "Avvia video chiamata"),
                new KeyValuePair<string, string>("monitor", "Avvia monitor"),
                new KeyValuePair<string, string>("report", "Reinvia report"),
                new KeyValuePair<string, string>("edit", "Modifica"),
                new KeyValuePair<string, string>("delete", "Elimina")
            };
        }

        /// <summary>
        /// Moves StatusProgress from 0 to 1 in steps of 0.005 every 0.05 s, so one sweep takes 200
        /// ticks, about 10 seconds, before wrapping to 0. The timer resets progress and stops on
        /// the first tick after StatusText becomes null or empty.
        /// </summary>
        private void StartTimerProgress()
        {
            StatusProgress = 0;
            Device.StartTimer(TimeSpan.FromSeconds(0.05), () =>
            {
                StatusProgress += 0.005;
                if (StatusProgress > 1) StatusProgress = 0;
                if (string.IsNullOrEmpty(StatusText))
                {
                    StatusProgress = 0;
                    return false;
                }
                return true;
            });
        }

        /// <summary>
        /// Closes the menu before starting the call for the subject remembered by ShowPopupMenu;
        /// the call's task is not awaited.
        /// </summary>
        internal void PopupMenuClicked(string key) {

            if (key == "videocall")
            {
                HidePopupMenu();
                CallSubjectslog(currentSubjectslogid);
            }

        }

        /// <summary>
        /// Applies a connection, a disconnection or a new measure to the subject's entry, then
        /// exposes that entry as SubjectlogWithLastMeasures. The change is raised explicitly
        /// because the backing field is written directly. Other event types for a known id still
        /// reselect the entry and notify.
        /// </summary>
        private void OnSignalREvent(object sender, SignalREventArgs e)
        {
            if(_subjectlogsWithLastMeasuresMap != null && _subjectlogsWithLastMeasuresMap.ContainsKey(e.SourceSubjectslogid))
            {
                switch (e.Type)
                {
                    case SignalREventType.SubjectslogConnection:
                        _subjectlogsWithLastMeasuresMap[e.SourceSubjectslogid].SignalRConnected = true;
                        break;
                    case SignalREventType.SubjectslogDisconnection:
                        _subjectlogsWithLastMeasuresMap[e.SourceSubjectslogid].SignalRConnected = false;
                        break;
                    case SignalREventType.MeasureRead:
                        // MeasureRead payloads are cast to MeasuresLog, and any other payload type
                        // throws here.
                        _subjectlogsWithLastMeasuresMap[e.SourceSubjectslogid].ReplaceLastMeasure((BelriTro.Models.MeasuresLog)e.Payload);
                        break;
                }
                _subjectlogWithLastMeasures = _subjectlogsWithLastMeasuresMap[e.SourceSubjectslogid];
                OnPropertyChanged("SubjectlogWithLastMeasures");
            }
        }

        /// <summary>
        /// The logged-in user is passed as the doctor side of the call. A null result from
        /// StartVideoCall shows an alert; otherwise a VideoCallPage is pushed, which requires
        /// MainPage to be a NavigationPage.
        /// </summary>
        public async Task CallSubjectslog(string subjectslogid)
        {
            var doctor = await Subjectslog.FindLoggedUser();
            _videoCallInfo = await Globals.SignalR.StartVideoCall(VideoCallDestType.User, subjectslogid, VideoCallDestType.Doctor, doctor.Id);
            if (_videoCallInfo == null)
            {
                await UserDialogs.Instance.AlertAsync(Languages.unable_to_start_video_call, null, null);
                return;
            }              
            else
                await ((NavigationPage)Application.Current.MainPage).PushAsync(new VideoCallPage(SignalREventType.OutgoingVideoCall, _videoCallInfo));                
        }

        /// <summary>
        /// Precondition: the last-measures map is loaded and contains subjectslogId, otherwise the
        /// indexer throws.
        /// </summary>
        internal void ShowPopupMenu(string subjectslogId)
        {
            currentSubjectslogid = subjectslogId;
            CurrentSubjectslogFullName = _subjectlogsWithLastMeasuresMap[subjectslogId].Subjectslog.FullName;
            BlockUI = true;
            PopupMenuVisible = true;
        }

        internal void HidePopupMenu()
        {
            BlockUI = false;
            PopupMenuVisible = false;
            CurrentSubjectslogFullName = null;
        }

        /// <summary>
        /// Goes through the property setter so bindings see the subject chosen for editing.
        /// </summary>
        internal void EditSubjectslog(SubjectslogWithLastMeasures SubjectslogToEdit)
        {
            SubjectlogWithLastMeasures = SubjectslogToEdit;
        }

        public override void OnAppearing()
        {
            // Reloads on every appearance without awaiting, so loading runs while the page is
            // already shown.
            LoadSubjectslogs();
        }

        /// <summary>
        /// Starts the progress animation before any await so it runs for the whole load. A missing
        /// Doctor parameter clears StatusText, which stops the timer. A null or empty list sets the
        /// error text instead, which keeps the timer cycling.
        /// </summary>
        public async Task LoadSubjectslogs()
        {
            StartTimerProgress();
            UserDialogs.Instance.ShowLoading();
            StatusText = "CARICAMENTO PAZIENTI";
            var loggeduser = await Subjectslog.FindLoggedUser();
            if (string.IsNullOrEmpty(loggeduser.GetBioParam<string>("Doctor")))
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(Languages.doctor_not_set_, null, null);
                StatusText = "";
                return;
            }
            var subjectslogs = await loggeduser.GetByDoctor();
            if (subjectslogs == null || subjectslogs.Count == 0)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(Languages.unable_to_retrieve_users_list, null, null);
                StatusText = "ERRORE";
                return;
            }
            // Sorted by full name before being keyed by id; ToDictionary throws on duplicate ids.
            _subjectlogsMap = subjectslogs.OrderBy(sl => sl.FullName).ToDictionary(sl => sl.Id);
            OnPropertyChanged("Subjectslogs");
            UserDialogs.Instance.HideLoading();

            // The second phase starts only after the plain list succeeded, and it is not awaited.
            LoadSubjectslogsLastMeasures();
        }

        public async Task LoadSubjectslogsLastMeasures()
        {
            StatusText = "CARICAMENTO ULTIME MISURE";
            var loggeduser = await Subjectslog.FindLoggedUser();
            if (string.IsNullOrEmpty(loggeduser.GetBioParam<string>("Doctor")))
            {
                StatusText = "";
                return;
            }
            var subjectslogs = await loggeduser.GetByDoctorWithMeasures();
            if (subjectslogs == null || subjectslogs.Count == 0)
            {
                // An empty or failed result clears StatusText so the progress timer stops.
                StatusText = "";
                return;
            }
            // Replaces the whole map, so entries that SignalR events updated earlier give way to
            // the fresh server data.
            _subjectlogsWithLastMeasuresMap = subjectslogs.OrderBy(sl => sl.Subjectslog.FullName).ToDictionary(sl => sl.Subjectslog.Id);
            OnPropertyChanged("SubjectslogsWithLastMeasures");
            StatusText = "";
        }

        /// <summary>
        /// A new Command is built on each read of the property.
        /// </summary>
        public ICommand HidePopupCommand => new Command(() => HidePopupMenu());

    }
}
