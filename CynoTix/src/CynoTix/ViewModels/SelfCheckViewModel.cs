/*
 * Runs the self check. On the first appearance it asks for camera permission, loads all subjects
 * sorted by name, selects the logged-in user and starts a measure monitor through
 * BleBackgroundTasks; StopMeasure stops it. The subject picker is driven by SubjectslogsSelecting,
 * which also sets BlockUI so the rest of the page can be disabled while the picker is open. The
 * commands open and close the picker and raise a "ToggleFrontCamera" notification for the view.
 */
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Essentials;
using BelriTro.ViewModels;
using BelriTro.Helpers;
using System.Threading;
using BelriTro.Models;
using System.Windows.Input;
using CynoTix.Services.Bluetooth;
using CynoTix.assets.resources;
using IxreLio.Models;
using System.Collections.ObjectModel;
using BelriTro.Services.Messaging;

namespace CynoTix.ViewModels
{
    public class SelfCheckViewModel : BaseViewModel
    {
        /// <summary>
        /// Cleared before the permission check, so after a denied permission later appearances
        /// return at once without asking again.
        /// </summary>
        private bool _firstAppearing = true;
        private bool _measuring = false;
        private bool _blockUI = false;
        private bool _subjectslogsSelecting = false;
        private Subjectslog _subjectslog;
        private ObservableCollection<Subjectslog> _subjectslogs;

        public bool BlockUI
        {
            get => this._blockUI;
            set
            {
                this.SetProperty(ref this._blockUI, value);
            }
        }

        public bool SubjectslogsSelecting
        {
            get => this._subjectslogsSelecting;
            set
            {
                // BlockUI is set first, so after this setter runs both properties hold the same
                // value.
                this.BlockUI = value;
                this.SetProperty(ref this._subjectslogsSelecting, value);
            }
        }

        public Subjectslog Subjectslog
        {
            get => this._subjectslog;
            set => this.SetProperty(ref this._subjectslog, value);
        }

        public ObservableCollection<Subjectslog> Subjectslogs
        {
            get => this._subjectslogs;
            set => this.SetProperty(ref this._subjectslogs, value);
        }

        private void SwitchCamera(object param)
        {
        }
        public async Task OnAppearingAsync()
        {
            if (!_firstAppearing)
                return;
            _firstAppearing = false;
            if (await Globals.CheckAndRequestCameraPermission() != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Languages.it_is_necessary_to_provide_permissions_to_use_the_camera);
                return;
            }                
            // This payload is passed with the user's id to StartMeasureMonitor.
            MeasureMessagePayload measureMessagePayload = new MeasureMessagePayload
            {
                MeasureId = 0,
                Background = false,
                Monitor = true
            };
            _measuring = true;
            var allSubjectslogs = await Subjectslog.GetAll();
            // Sorted by FullName so the picker lists subjects alphabetically. The list is built
            // only once, since later appearances return early.
            Subjectslogs = new ObservableCollection<Subjectslog>(allSubjectslogs.OrderBy(sl => sl.FullName).ToList());
            Subjectslog = await Subjectslog.FindLoggedUser();
            // Both id arguments come from the same object assigned just above, so the logged-in
            // user's Id is passed twice.
            await BleBackgroundTasks.StartMeasureMonitor(measureMessagePayload, Subjectslog.Id, _subjectslog.Id);
            return;
        }

        /// <summary>
        /// This must run after OnAppearingAsync has set Subjectslog. Otherwise _subjectslog is null
        /// and reading Id throws NullReferenceException.
        /// </summary>
        public async Task StopMeasure()
        {
            _measuring = false;
            await BleBackgroundTasks.StopMeasureMonitor(_subjectslog.Id, _subjectslog.Id);
        }

        public ICommand ToggleFrontCameraCommand => new Command(() => OnPropertyChanged("ToggleFrontCamera"));
        /// <summary>
        /// The item argument is ignored. Closing the picker also unblocks the UI.
        /// </summary>
        public ICommand UndoSelectSubjectslogCommand => new Command((object item) => SubjectslogsSelecting = false);
        public ICommand SelectUserCommand => new Command(() => SubjectslogsSelecting = true);
    }
}
