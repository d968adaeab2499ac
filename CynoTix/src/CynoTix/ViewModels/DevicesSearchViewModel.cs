/*
 * Drives the Bluetooth device search page: it starts a scan through Globals.Ble and turns that
 * service's events into list contents, progress and status for the view. Listeners are attached in
 * OnAppearing and detached in OnDisappearing after the scan is stopped. A ScanStart event resets
 * the list and starts a one-second progress timer, discovered devices are appended, and a timeout
 * or error ends the scan. Picking a device asks the service to add it, and the DeviceAdded event
 * then raises NavigateNext, while SkipCommand stores a skip flag and raises the same signal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using BelriTro.Models;
using BelriTro.ViewModels;
using System.Collections.ObjectModel;
using BelriTro.Services.Bluetooth;
using CynoTix.Models;
using BelriTro.Helpers;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Acr.UserDialogs;
using CynoTix.assets.resources;



namespace CynoTix.ViewModels
{
    class DevicesSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised through OnPropertyChanged as a signal for the view to move on; it holds no data.
        /// </summary>
        public const string NavigateNext = nameof(NavigateNext);

        bool _scanning;
        public bool Scanning { get => _scanning; set => SetProperty(ref _scanning, value); }

        bool _blockUI;
        public bool BlockUI { get => _blockUI; set => SetProperty(ref _blockUI, value); }


        bool _macSearching;
        public bool MacSearching { get => _macSearching; set => SetProperty(ref _macSearching, value); }


        bool _noDevicesFound;
        public bool NoDevicesFound { get => _noDevicesFound; set => SetProperty(ref _noDevicesFound, value); }

        /// <summary>
        /// Filled only by DeviceDiscovered events and emptied on each ScanStart.
        /// </summary>
        public ObservableCollection<DevicesLog> DevicesList { get; } = new ObservableCollection<DevicesLog>();
        readonly Dictionary<Guid, IDevice> _devicesMap = new Dictionary<Guid, IDevice>();

        int _scanProgressSeconds;
        double _scanProgress;
        public double ScanProgress { get => _scanProgress; set => SetProperty(ref _scanProgress, value); }

        string _statusText;
        public string StatusText { get => _statusText; set => SetProperty(ref _statusText, value); }

        string _context;
        public string Context
        {
            get => _context;
            set
            {
                SetProperty(ref _context, value);
                // The header layout depends on the context, so it is recomputed each time the
                // context is set.
                SetHeaderElementsPosition();
            }
        }

        Rectangle _iconBounds;
        public Rectangle IconBounds
        {
            get => _iconBounds;
            set => SetProperty(ref _iconBounds, value);
        }

        Rectangle _titleBounds;
        public Rectangle TitleBounds
        {
            get => _titleBounds;
            set => SetProperty(ref _titleBounds, value);
        }

        Rectangle _commandsBounds;
        public Rectangle CommandsBounds
        {
            get => _commandsBounds;
            set => SetProperty(ref _commandsBounds, value);
        }

        string _bleDevicesLog;
        public string BleDevicesLog { get => _bleDevicesLog; set => SetProperty(ref _bleDevicesLog, value); }

        DevicesLogCynoTix _selectedDeviceslog;

        void SetHeaderElementsPosition()
        {
            // In the wizard context the icon, title and commands sit 30 units further left than in
            // any other context, for example 80 instead of 110 for the title.
            if (_context.Equals("wizard"))
            {
                IconBounds = new Rectangle(10, 10, 60, 60);
                TitleBounds = new Rectangle(80, 10, 1, 25);
                CommandsBounds = new Rectangle(80, 38, 1, 30);
                return;
            }

            IconBounds = new Rectangle(40, 10, 60, 60);
            TitleBounds = new Rectangle(110, 10, 1, 25);
            CommandsBounds = new Rectangle(110, 38, 1, 30);
        }

        void AttachBLEListeners()
        {
            Globals.Ble.BleEvent += OnBleEvent;
        }

        void OnBleEvent(object sender, BleEventArgs e)
        {
            switch (e.Type)
            {
                case BleEventType.DeviceDiscovered:
                    DevicesList.Add(e.Device);
                    break;


                case BleEventType.ScanStart:
                    // A new scan drops the previous selection and results, so the list shows only
                    // devices found by this scan.
                    _selectedDeviceslog = null;
                    _devicesMap.Clear();
                    DevicesList.Clear();
                    NoDevicesFound = false;
                    Scanning = true;
                    StatusText = "SCANSIONE IN CORSO";
                    StartTimerScanning();
                    break;


                case BleEventType.ScanTimeout:
                    // Timeout and error are handled alike: NoDevicesFound is set only when the
                    // list is still empty.
                    ScanEnd();
                    break;


                case BleEventType.ScanError:
                    ScanEnd();
                    break;


                case BleEventType.DeviceAdded:
                    DeviceInitComplete(e.Device);
                    break;


                case BleEventType.DeviceError:
                    DeviceAddError(e.Device);
                    break;


                // These events are received but need no change on this page.
                case BleEventType.DeviceInitializing:
                case BleEventType.DeviceInitialized:
                case BleEventType.ScanEnd:
                    break;


            }
        }

        void DetachBLEListeners()
        {
            Globals.Ble.BleEvent -= OnBleEvent;
        }

        /// <summary>
        /// Only starts adding the device; the outcome arrives later as a DeviceAdded or DeviceError
        /// event.
        /// </summary>
        internal async Task DeviceSelected(DevicesLog devicesLog)
        {
            await Globals.Ble.AddDevice(devicesLog);
        }


        void DeviceInitComplete(DevicesLog devicesLog)
        {
            OnPropertyChanged(nameof(NavigateNext));
        }


        void DeviceAddError(DevicesLog devicesLog)
        {
            // Unlocks the page and leaves MAC search mode so the user can choose again after a
            // failed add.
            BlockUI = false;
            MacSearching = false;
          
            Acr.UserDialogs.UserDialogs.Instance.Alert(assets.resources.Languages.error_while_adding_device);
        }

        public ICommand ScanCommand => new Command(() =>
        {
            // A tap during a running scan is ignored rather than starting a second scan.
            if (_scanning)
            {
                return;
            }

            StartScan();
        });

        public ICommand UndoMacSearchCommand => new Command(() =>
        {
            BlockUI = false;
            MacSearching = false;
        });

      
        public ICommand SkipCommand => new Command(async () =>
        {
            // Any running scan is stopped before the skip flag is stored and navigation is
            // signaled.
            if (_scanning)
            {
                await StopScan();
            }

            await Globals.AppConfig.SetValue("skipDevice", "true");
            OnPropertyChanged(nameof(NavigateNext));
        });

        public DevicesSearchViewModel()
        {
        }

        public override void OnAppearing()
        {
            AttachBLEListeners();
         
            // The scan is started without awaiting, after the listeners are attached so that its
            // ScanStart event is received.
            StartScan();
            UserDialogs.Instance.HideLoading();
        }

        public override async void OnDisappearing()
        {
            // The scan is stopped before the listeners are removed, so events raised while
            // stopping still reach this page.
            await StopScan();
            DetachBLEListeners();
        }


        void StartTimerScanning()
        {
            _scanProgressSeconds = 0;
            int maxValue = 20;

            // Ticks once per second with progress equal to elapsed seconds over 20, e.g. 5 ticks
            // give 0.25; returning Scanning stops the timer at the first tick after Scanning turns
            // false.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                _scanProgressSeconds++;
                ScanProgress = _scanProgressSeconds / (double)maxValue;
                return Scanning;
            });
        }

        void ScanEnd()
        {
            // Computed before Scanning is cleared, from the devices gathered during this scan.
            NoDevicesFound = DevicesList.Count == 0;
            Scanning = false;
            StatusText = "";
        }

        async Task StartScan()
        {
            try
            {
                await Globals.Ble.ScanForNewDevices();
            }
            catch (Exception ex)
            {
                // Errors are shown to the user with the message text appended to the localized
                // Bluetooth error prefix.
                await UserDialogs.Instance.AlertAsync(Languages.bluetooth_error + ex.Message);
            }
        }

        async Task StopScan()
        {
            // Cleared before the call so the progress timer stops even if stopping the scan
            // throws, which is swallowed.
            Scanning = false;
            try
            {
                await Globals.Ble.StopScan();
            }
            catch (Exception)
            {
              
            }
        }


    }
}
