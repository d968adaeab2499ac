/*
 * Drives the main page: on each appearance it loads the logged-in subject, applies branding from
 * the app config, rebuilds the status line from the Bluetooth device map and subscribes to
 * Bluetooth, database and config events, which it detaches again when the page disappears. Only on
 * the first appearance does it start repeating timers for background sync, GPS capture and
 * scheduled-task checks, download the contract unless the page was reached from login, and start
 * scanning for or connecting to known devices. The event handlers rewrite StatusText, Syncing and
 * SyncProgress, and NavigateSettingsDevice is raised as a property-change name to signal the view.
 */
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Messaging;
using BelriTro.ViewModels;
using CynoTix.assets.resources;
using CynoTix.Models.BelriTro;
using CynoTix.Services.AppConfig;
using CynoTix.Services.Database;
using CynoTix.Views;
using Microsoft.AspNetCore.SignalR.Client;
using IxreLio.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using Plugin.LocalNotification;
using Xamarin.Essentials;
using CynoTix.Services;

using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    class MainViewModel : BaseViewModel
    {
        /// <summary>
        /// Not backed by a property; it is raised through OnPropertyChanged as a signal name when
        /// the user accepts the firmware prompt in DeviceInitialized.
        /// </summary>
        public const string NavigateSettingsDevice = nameof(NavigateSettingsDevice);

        /// <summary>
        /// StartUpActions compares this with "login"; when they match, the contract download is
        /// skipped on first appearance.
        /// </summary>
        public string SourcePage;
        /// <summary>
        /// Replaced by InitData on every appearance; first-run setup and the GPS job read it, and
        /// RegisterWorkoutLocation returns early while it is null.
        /// </summary>
        public Subjectslog LoggedSubjectslog;

        protected bool _firstAppear = true;
        private Color _statusColor;
        private string _statusText;
        private bool _syncing = false;
        private bool _debugEnabled = false;
        private bool _lowBatteryWarning = false;
        private double? _batteryLevel = null;
        private double _syncProgress = 0;
        /// <summary>
        /// Time of the last firmware prompt. DeviceInitialized prompts again only once a full day
        /// has passed, and the starting value lies far enough in the past that the first check
        /// passes.
        /// </summary>
        private DateTime _lastUpdateFirmwareRequest = new DateTime(2019, 1, 1);
        private string _imageLogo;
        /// <summary>
        /// True while the three event handlers are subscribed; it keeps AttachListeners from adding
        /// duplicate handlers when the page reappears.
        /// </summary>
        private bool _listening;

        public Color StatusColor { get => _statusColor; set => SetProperty(ref _statusColor, value); }

        public string StatusText { get => _statusText; set => SetProperty(ref _statusText, value); }

        public bool Syncing { get => _syncing; set => SetProperty(ref _syncing, value); }

        public bool DebugEnabled { get => _debugEnabled; set => SetProperty(ref _debugEnabled, value); }

        public bool LowBatteryWarning { get => _lowBatteryWarning; set => SetProperty(ref _lowBatteryWarning, value); }

        public double? BatteryLevel { get => _batteryLevel; set => SetProperty(ref _batteryLevel, value); }

        public double SyncProgress { get => _syncProgress; set => SetProperty(ref _syncProgress, value); }

        public string ImageLogo { get => _imageLogo; set => SetProperty(ref _imageLogo, value); }

        public MainViewModel()
        {
        }

        /// <summary>
        /// Unsubscribes from the shared Globals events so a page that is off screen stops updating;
        /// the next OnAppearing attaches them again.
        /// </summary>
        public override void OnDisappearing()
        {
            if (_listening)
            {
                DetachListeners();
            }
        }
        
        /// <summary>
        /// The order matters: InitData must set LoggedSubjectslog before StartUpActions uses it for
        /// the basal settings, the contract download and the GPS job, and the loading dialog is
        /// hidden only after all three have finished.
        /// </summary>
        public async override void OnAppearing()
        {
            await InitData();
            await ApplyConfig();
            await StartUpActions();

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Derives the status text and color, and the first matching case wins: no device service,
        /// no known devices, an active scan, then each device in turn. The backing fields are
        /// written directly, and notifications are raised once at the end. Example: with two
        /// devices, where the first is connected and the second is initializing, the result is
        /// "INIZIALIZZAZIONE", because the loop stops at the first device that is not fully ready.
        /// </summary>
        private void ReadStatus()
        {
            string color = "#BDBDBD";
            // This is reset first, so only a device that reports syncing in the loop below leaves
            // it true.
            _syncing = false;

            if (!Globals.AppConfig.Services.ContainsKey("device"))
            {
                _statusText = "";
                color = "#5DA2EF";
            }    
            else if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                color = "#5DA2EF";
                _statusText = "";
            }
            else if (Globals.Ble.Adapter.IsScanning)
            {
                color = "#FF7043";
                _statusText = "RICERCA DEVICE";
            }
            else
            {
                _statusText = "CONNESSO";
                color = "#9DD31D";

                // Each device is tested in priority order: missing APDevice, initializing,
                // syncing, then not connected. A device that passes all four only adds its
                // low-battery flag.
                foreach (var d in Globals.Ble.DevicesLogMap.Values)
                {
                    if (d.APDevice == null)
                    {
                        color = "#FF7043";
                        _statusText = "DISPOSITIVO NON TROVATO";
                        break;
                    }

                    if (d.APDevice.Initializing)
                    {
                        color = "#FFBA45";
                        _statusText = "INIZIALIZZAZIONE";
                        break;
                    }

                    if (d.APDevice.Syncing)
                    {
                        _syncing = true;
                        _statusText = "DEVICE IN USO";
                        color = "#FFBA45";
                        break;
                    }

                    if (d.GetConnectionState() != BelriTro.Models.ConnectionState.ConnectionActive)
                    {
                        _statusText = "NON CONNESSO";
                        color = "#5DA2EF";
                        break;
                    }

                    // LowBatteryWarning is only ever set to true here; ShowLowBatteryDevices
                    // clears it when the user opens the warning.
                    if (d.BatteryLow.HasValue && d.BatteryLow.Value)
                    {
                        this.LowBatteryWarning = true;
                    }
                }   
            }

            // These notifications are needed because _syncing and _statusText were assigned
            // through their fields, which bypasses SetProperty.
            this.OnPropertyChanged(nameof(Syncing));
            this.OnPropertyChanged(nameof(StatusText));
            StatusColor = Color.FromHex(color);

            // When no device is syncing, progress is shown as full.
            if (!_syncing)
            {
                SyncProgress = 100;
            }
        }

        /// <summary>
        /// Runs on every appearance, but the block guarded by _firstAppear runs once per view-model
        /// instance. Any exception goes to Globals.ManageException, so the page still finishes
        /// appearing.
        /// </summary>
        protected async Task StartUpActions()
        {
            try
            {
                ReadStatus();

                if (!_listening)
                {
                    AttachListeners();
                }

                if (_firstAppear)
                {
                    // The flag is cleared before the awaits below, so an exception part way
                    // through still keeps the setup from running again.
                    _firstAppear = false;

                    await MeasuresLimits.InitBasalWorkoutsMeasuresSettings(LoggedSubjectslog);

                    await StartTimerGPS();

                    // Calling "login".Equals copes with a null SourcePage, which counts as not
                    // coming from login and so triggers the download.
                    if (!"login".Equals(this.SourcePage))
                    {
                        await Globals.AppConfig.DownloadContract(LoggedSubjectslog.Id);
                    }

                    if(await AppConfig.CheckVersion())
                    {
                        UserDialogs.Instance.AlertAsync(Languages.a_new_version_of_the_app_is_available_for_download, Languages.attention);
                    }
                    await Appsinfolog.Update(null);

                    // The sync and scheduled-task timers start only if devices are already known
                    // at first appearance; a device added later does not start them here.
                    if (Globals.Ble.DevicesLogMap.Count > 0)
                    {
                        // Scans first if no known device has been found; otherwise it connects
                        // only when none is connected yet.
                        if (!Globals.Ble.AnyDeviceFound())
                        {
                            Globals.Ble.ScanForExistingDevices();   
                        }
                        else if (!Globals.Ble.AnyDeviceConnected())
                        {
                            Globals.Ble.ConnectAllDevices();
                        }

                        await StartTimerSync();
                        await StartTimerTaskSchedules();
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }

        /// <summary>
        /// Reads branding and flags from the app config, and a missing key leaves the current logo
        /// or title unchanged. It runs on each appearance and again after a config update.
        /// </summary>
        private async Task ApplyConfig()
        {
            // Raises a change under the name "Services" so that bindings to that name re-read it
            // after the config changes.
            OnPropertyChanged("Services");

            var a = await Globals.AppConfig.GetValue<string>("applogo");

            if (a != null)
            {
                // The config value is a file name inside the private applogo directory; for
                // example, a value of logo.png becomes dir + "/logo.png".
                string dir = DirectoryHelper.CreatePrivateDirectory("applogo");
                var st = dir + "/" + a;

                ImageLogo = st;
            }

            var title = await Globals.AppConfig.GetValue<string>("appname");

            if (title != null)
            {
                Title = title;
            }

            // DebugEnabled is only set to true here and is never reset in this class.
            if (Globals.AppConfig.IsServiceEnabled("debug"))
            {
                DebugEnabled = true;
            }
        }

        /// <summary>
        /// Shows the alert first, then reapplies the config through BeginInvokeOnMainThread so the
        /// property updates run on the UI thread, whichever thread raised the event.
        /// </summary>
        private async void OnAppConfigUpdated(object sender, EventArgs e)
        {
            await UserDialogs.Instance.AlertAsync(Languages.the_contract_has_been_updated_check_the_new_features_from_the_SETTINGS_APPLICATION_APP_INFORMATION_menu);

            Device.BeginInvokeOnMainThread(async () =>
            {
                await ApplyConfig();
            });
        }

        /// <summary>
        /// Pairs with DetachListeners. Each handler must be removed with the same method reference,
        /// or the shared Globals objects keep calling into this view model.
        /// </summary>
        private void AttachListeners()
        {
            _listening = true;
            
            Globals.Ble.BleEvent += OnBleEvent;
            Globals.Db.DbEvent += OnDbEvent;
            Globals.AppConfig.AppConfigUpdated += OnAppConfigUpdated;
        }

        private void DetachListeners()
        {
            Globals.Ble.BleEvent -= OnBleEvent;
            Globals.Db.DbEvent -= OnDbEvent;
            Globals.AppConfig.AppConfigUpdated -= OnAppConfigUpdated;
            _listening = false;
        }

        /// <summary>
        /// The interval in seconds comes from the syncTimerInterval config value. Returning true
        /// keeps the Xamarin.Forms timer repeating, and nothing here stops it.
        /// </summary>
        private async Task StartTimerSync()
        {
            Device.StartTimer(TimeSpan.FromSeconds(await Globals.AppConfig.GetValue<int>("syncTimerInterval")), () =>
            {
                try
                {
                    Globals.Logger.Info("Background Job at " + DateTime.Now.ToString());

                    SyncTask();
                }
                catch (Exception e)
                {
                    Globals.ManageException(e);
                }

                return true;
            });
        }

        private async Task NotificateTime(string message)
        {
            var notification = new NotificationRequest
            {
                NotificationId = 100,
                Title = message,
                Description = DateTime.Now.ToString("s"),
                Silent = true
            };

            await LocalNotificationCenter.Current.Show(notification);
        }

        /// <summary>
        /// Chooses the sync path: with no known devices only the database syncs remotely, if
        /// devices are known but none has been found a scan starts, and otherwise
        /// Globals.SyncRemote runs.
        /// </summary>
        private async Task SyncTask(bool background = true)
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                Globals.Db.SyncRemote(0);
            }
            else if (!Globals.Ble.AnyDeviceFound())
            {
                Globals.Ble.ScanForExistingDevices();
            }
            else
            {
                Globals.SyncRemote();
            }
        }

        /// <summary>
        /// Checks scheduled tasks every 60 seconds; a failure in one tick is logged, and the timer
        /// keeps going.
        /// </summary>
        private async Task StartTimerTaskSchedules()
        {
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                try
                {
                    TaskSchedules.CheckTask();
                }
                catch (Exception e)
                {
                    Globals.ManageException(e);
                }

                return true;
            });
        }

        /// <summary>
        /// The interval comes from gpsTimerInterval. Each tick starts RegisterWorkoutLocation
        /// without waiting for it, and that method catches its own errors.
        /// </summary>
        private async Task StartTimerGPS()
        {
            Device.StartTimer(TimeSpan.FromSeconds(await Globals.AppConfig.GetValue<int>("gpsTimerInterval")), () =>
            {
                try
                {
                    Globals.Logger.Info("GPS Job at " + DateTime.Now.ToString());
                    RegisterWorkoutLocation();
                }
                catch (Exception e)
                {
                    Globals.ManageException(e);
                }

                return true;
            });
        }

        /// <summary>
        /// Stores the current position twice: as a measure row with latitude in Value1 and
        /// longitude in Value2, and as a Location field in the subject's BioPayload, which is then
        /// pushed remotely. A null location writes nothing.
        /// </summary>
        private async void RegisterWorkoutLocation()
        {
            try
            {
                if (LoggedSubjectslog == null)
                {
                    return;
                }

                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));

                if (location != null)
                {
                    // The measure is timestamped in UTC.
                    var dt = DateTime.Now.ToUniversalTime();
                    var safemeasureslog = new BelriTro.Models.MeasuresLog { MeasuresId = 104, TimeStampId = dt, SubjectslogId2 = LoggedSubjectslog.Id2, Value1 = location.Latitude, Value2 = location.Longitude, AlgorithmsId = 0 };
                    await safemeasureslog.Create();

                    this.LoggedSubjectslog.BioPayload.AddJsonField("Location", new JObject { { "Latitude", location.Latitude }, { "Longitude", location.Longitude } });
                    await LoggedSubjectslog.UpdateRemote();
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }

        /// <summary>
        /// Opens the configured shop link in the browser, or shows an alert when shopurl is missing
        /// or empty.
        /// </summary>
        internal async Task NavigateShop()
        {
            string url = await Globals.AppConfig.GetValue<string>("shopurl");

            if (string.IsNullOrEmpty(url))
            {
                await UserDialogs.Instance.AlertAsync(Languages.no_shop_available);
                return;
            }

            await ExternalAppLink.OpenBrowserLink(url);
        }

        #region Listener
        
        /// <summary>
        /// Maps database sync phases to the status line, with progress taken directly from
        /// args.Weight. Event types not listed are ignored.
        /// </summary>
        private void OnDbEvent(object sender, DbEventArg args)
        {
            switch (args.Type)
            {
                case DbEventType.SyncStart:
                    Syncing = true;
                    StatusText = "AVVIO SINCRONIZZAZIONE";
                    SyncProgress = 0;
                    break;

                case DbEventType.SyncProgress:
                    Syncing = true;
                    StatusText = "SINCRONIZZAZIONE DB";
                    SyncProgress = args.Weight;
                    break;

                // End and error both reset progress to 0, whereas ReadStatus shows 100 when
                // nothing is syncing.
                case DbEventType.SyncEnd:
                    Syncing = false;
                    StatusText = "";
                    SyncProgress = 0;
                    break;

                case DbEventType.SyncError:
                    Syncing = false;
                    StatusText = "ERRORE SINC. DB";
                    SyncProgress = 0;
                    break;
            }
        }
        

        /// <summary>
        /// Maps device and remote sync events to the status. Each device and remote pair shares a
        /// case and differs only in the label, and any other event type falls to the default, which
        /// just refreshes the status.
        /// </summary>
        private void OnBleEvent(object sender, BleEventArgs args)
        {
            Console.WriteLine("Event " + args.Type.ToString());

            switch (args.Type)
            {
                case BleEventType.DeviceSyncStart:
                case BleEventType.RemoteSyncStart:
                    // ReadStatus runs first so that its own Syncing value and text do not
                    // overwrite the sync-start label set below.
                    ReadStatus();

                    Syncing = true;
                    StatusText = "AVVIO SINC " + (args.Type == BleEventType.DeviceSyncStart ? "BLE" : "REMOTA");
                    SyncProgress = 0;
                    break;

                case BleEventType.DeviceSyncProgress:
                case BleEventType.RemoteSyncProgress:
                    Syncing = true;
                    StatusText = "SINCRONIZZAZIONE " + (args.Type == BleEventType.DeviceSyncProgress ? "BLE" : "REMOTA");
                    SyncProgress = args.Weight;
                    break;

                case BleEventType.DeviceSyncEnd:
                case BleEventType.RemoteSyncEnd:
                    Syncing = false;
                    StatusText = "";
                    SyncProgress = 0;
                    ReadStatus();

                    // The battery level is refreshed only when a device sync ends, not a remote
                    // one.
                    if(args.Type != BleEventType.RemoteSyncEnd)
                    {
                        UpdateBatteryLevel();
                    }
                    

                    break;

                case BleEventType.DeviceSyncError:
                case BleEventType.RemoteSyncError:

                    UserDialogs.Instance.AlertAsync(Languages.error_during_synchronization + (args.Type == BleEventType.DeviceSyncError ? "BLE" : "remota"));

                    SyncProgress = 0;
                    Syncing = false;
                    ReadStatus();
                    break;

                case BleEventType.DeviceInitialized:
                    ReadStatus();
                    // The firmware check is started without being awaited, so this handler returns
                    // at once.
                    DeviceInitialized(args.Device);
                    break;

                default:
                    ReadStatus();
                    break;
            }
        }

        /// <summary>
        /// Prompts for a firmware update at most once a day. If the last version cannot be read, or
        /// the user declines, a sync starts instead, and accepting raises NavigateSettingsDevice.
        /// Example: after a prompt at 10:00, later initializations do nothing until 10:00 the next
        /// day, not even a sync.
        /// </summary>
        private async Task DeviceInitialized(DevicesLog device)
        {
            try
            {
                string lastVersion = await device.LastFirmwareVersion();
                if (lastVersion == null)
                {
                    throw new Exception(Languages.generic_error);
                }

                if (_lastUpdateFirmwareRequest.AddDays(1) < DateTime.Now)
                {
                    // The time is recorded before the dialog opens, so further initialization
                    // events while the prompt is showing do not open a second one.
                    _lastUpdateFirmwareRequest = DateTime.Now;

                    if (await UserDialogs.Instance.ConfirmAsync(Languages.a_new_firmware_version_is_available_for_the_device + device.MacFormatted + Languages.do_you_want_to_upgrade_the_firmware, Languages.firmware_update))
                    {
                        OnPropertyChanged(nameof(NavigateSettingsDevice));
                    }
                    else
                    {
                        SyncTask();
                    }
                }
            }
            catch
            {
                SyncTask();
            }
        }

        /// <summary>
        /// A level is shown only when there is exactly one known device: its latest stored measure
        /// of id 6 for that device and its current subject fills BatteryLevel. With no devices,
        /// several devices or no stored reading, the level becomes null.
        /// </summary>
        private async Task UpdateBatteryLevel()
        {
            if(Globals.Ble.DevicesLogMap.Count == 1)
            {
                var dev = Globals.Ble.DevicesLogMap.Values.First();
                var lastbattery = await BelriTro.Models.MeasuresLog.GetLastByDeviceMeasure(dev.Id, dev.CurrentSubjectslogId2, 6);
                
                if (lastbattery != null)
                {
                    System.Console.WriteLine("LAST BATTERY " + lastbattery.TimeStampId.ToString("s") + " = " + lastbattery.Value1.ToString());

                    this.BatteryLevel = lastbattery.Value1;
                    return;
                }
            }
            
            this.BatteryLevel = null;
        }

        #endregion

        /// <summary>
        /// The user is reloaded on every appearance, so a change of logged user is picked up.
        /// </summary>
        private async Task InitData()
        {
            LoggedSubjectslog = await IxreLio.Models.Subjectslog.FindLoggedUser();
        }
        
        /// <summary>
        /// Lists each device flagged low on battery, by name and formatted MAC, in one alert. It
        /// clears the warning even when no device is listed.
        /// </summary>
        private void ShowLowBatteryDevices()
        {
            var strings = new List<string>();

            foreach (DevicesLog d in Globals.Ble.DevicesLogMap.Values)
            {
                if (d.BatteryLow.HasValue && d.BatteryLow.Value)
                {
                   strings.Add(d.Name1 + " [mac: " + d.MacFormatted + "]");
                }
            }

            if (strings.Count > 0)
            {
                UserDialogs.Instance.AlertAsync(Languages.the_following_devices_have_low_battery_it_is_recommended_to_recharge_the_devices_as_soon_as_possible + string.Join(", ", strings));
            }

            this.LowBatteryWarning = false;
        }

        /// <summary>
        /// Only clears the flag; it does not stop a sync that is running.
        /// </summary>
        public void StopSync()
        {
            Syncing = false;
        }
        
        /// <summary>
        /// A new command is built on each read. It opens an outgoing video call page with fixed
        /// sample data and pushes it on the main NavigationPage.
        /// </summary>
        public ICommand DebugCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var e = new VideoCallPage(SignalREventType.OutgoingVideoCall, new VideoCallInfo
                            {
                                CallId = Guid.NewGuid(),
                                Token = "123456",
                                Channel = "ROOMTEST53",
                                // Destinatario (Utente)
                                DestType = VideoCallDestType.User,
                                DestId = "TESTUSER00000001",
                                DestName = "Test User",
                                // Sorgente (Centrale Operativa)
                                SourceType = VideoCallDestType.Support,
                                SourceId = "DOC",
                                SourceName = "Centrale Operativa"
                            });

                            await (Application.Current.MainPage as NavigationPage).PushAsync(e);
                        });
                    }
                    catch (Exception ex)
                    {
                        Globals.ManageException(ex);
                    }
                });
            }
        }

        private void AppGatewaySocket_SocketEvent(object sender, SignalREventArgs e)
        {
        }

        

        public ICommand LowBatteryWarningCommand
        {
            get
            {
                return new Command(() =>
                {
                    ShowLowBatteryDevices();
                });
            }
        }
        /// <summary>
        /// The string parameter is ignored; a manual sync takes the same path as the timer.
        /// </summary>
        public ICommand SyncCommand
        {
            get
            {
                return new Command<string>((url) =>
                {
                    SyncTask(false);
                });
            }
        }

        
    }
}
