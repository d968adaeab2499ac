/*
 * Drives a Bluetooth debug page for the logged user's first device: it sends hex commands typed by
 * the user, subscribes to the device's notify characteristic, scans for nearby devices and uploads
 * local log files. Results go into BleLogData, a text log that LogData grows by prepending
 * timestamped lines, and into short marker strings, "*" or empty, such as Scanning and
 * BleListening. OnAppearing has to run before the device commands because it fills _device, and it
 * subscribes to the global Ble and Db events that OnDisappearing removes. The notify subscription
 * is kept in a static field, so it is shared by every instance of this view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using CynoTix.assets.resources;
using CynoTix.Services.Database;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.Services.Bluetooth.Devices;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Acr.UserDialogs;
using BelriTro.Services.Bluetooth;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;
using System.IO;
using BelriTro.ViewModels;
using Xamarin.Forms;
using ICommand = System.Windows.Input.ICommand;
using Command = Xamarin.Forms.Command;
using Command_T = Xamarin.Forms.Command<string>;

namespace CynoTix.ViewModels
{
    class SettingsAppDebugBleViewModel : BaseViewModel
    {
        public ObservableCollection<string> Tasks = new ObservableCollection<string>();

        private DevicesLog _device;

        private string _connected;
        public string Connected
        {
            get { return _connected; }
            set => SetProperty(ref _connected, value);
        }

        private string _measuring;
        public string Measuring
        {
            get { return _measuring; }
            set => SetProperty(ref _measuring, value);
        }

        private string _syncing;
        public string Syncing
        {
            get { return _syncing; }
            set => SetProperty(ref _syncing, value);
        }

        /// <summary>
        /// Static, so a session started from one instance is still reported as active by the next
        /// one; BleListening shows "*" whenever this field is set.
        /// </summary>
        private static ICharacteristic _listeningSessionService;
        public string BleListening
        {
            get
            {
                if (_listeningSessionService == null) return "";
                return "*";
            }
        }

        private string _bleBusy;
        public string BleBusy
        {
            get { return _bleBusy; }
            set => SetProperty(ref _bleBusy, value);
        }

        private string _scanning;
        public string Scanning
        {
            get { return _scanning; }
            set => SetProperty(ref _scanning, value);
        }

        private string _initializing;
        public string Initializing
        {
            get { return _initializing; }
            set => SetProperty(ref _initializing, value);
        }

        private string _currentTask;
        public string CurrentTask
        {
            get { return _currentTask; }
            set => SetProperty(ref _currentTask, value);
        }

        private string _bleLogdata;
        public string BleLogData
        {
            get { return _bleLogdata; }
            set => SetProperty(ref _bleLogdata, value);
        }

        /// <summary>
        /// Set by AttachListeners and cleared by DetachListeners, so a second OnAppearing with no
        /// OnDisappearing in between does not subscribe the handlers twice.
        /// </summary>
        private bool _listening;

        public override async void OnAppearing()
        {
            // The page works on the logged user's first paired device, as the other device pages do.
            _device = Globals.Ble.GetUserDevicesLogs((await IxreLio.Models.Subjectslog.FindLoggedUser()).Id2).FirstOrDefault();
            if (!_listening)
            {
                AttachListeners();
            }

            ReadStatus();
        }

        private string _bleCommand;
        public string BleCommand
        {
            get { return _bleCommand; }
            set => SetProperty(ref _bleCommand, value);
        }

        public override void OnDisappearing()
        {
            // Only the Ble and Db subscriptions are removed here; a notify subscription started
            // with StartListenSessionServiceAsync stays active after the page is left.
            DetachListeners();
        }

        private void AttachListeners()
        {
            _listening = true;
            Globals.Ble.BleEvent += OnBleEvent;
            Globals.Db.DbEvent += OnDbEvent;
        }

        private void DetachListeners()
        {
            Globals.Ble.BleEvent -= OnBleEvent;
            Globals.Db.DbEvent -= OnDbEvent;
            _listening = false;
        }

        private void ReadStatus()
        {
        }

        private void OnDeviceEvent(object sender, DeviceEventArgs args)
        {
            ReadStatus();
        }

        private void OnScanEvent(object sender, BleScanEventArgs args)
        {
            ReadStatus();
        }

        /// <summary>
        /// Parses BleCommand as hex, two characters per byte, then connects and writes the bytes to
        /// the read/write characteristic of APDeviceS7.SERVICE. For "0A1F" the array has 2 bytes,
        /// 0x0A and 0x1F; the length is halved with integer division, so with an odd length the
        /// last character is not read. A non-hex pair makes Convert.ToByte throw, and that or any
        /// connect or write failure is shown as an alert with the exception message.
        /// </summary>
        private async Task SendBleCommand()
        {
            try
            {
                if (string.IsNullOrEmpty(_bleCommand))
                    throw new Exception(Languages.invalid_command);

                //Hex string to byte data
                byte[] data = new byte[_bleCommand.Length / 2];
                for (int i = 0; i < data.Length; i++)
                {
                    var hexa = _bleCommand.Substring(i * 2, 2);
                    data[i] = Convert.ToByte(hexa, 16);
                }

                // A connection is requested before every write, not checked first.
                await _device.APDevice.ConnectAsync();
                await _device.APDevice.WriteDataAsync(
                    await _device.APDevice.GetCharacteristicAsync(APDeviceS7.SERVICE, APDeviceS7.CHARACTERISTIC_READ_WRITE), data);

                // Cleared only after the write completes, so a failed send leaves the typed text
                // in place for another try.
                BleCommand = string.Empty;
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message);
            }
        }

        /// <summary>
        /// Handler for ValueUpdated on the notify characteristic: each byte of the new value
        /// becomes two upper-case hex digits, joined by dashes, so {0x01, 0xAB} is logged as
        /// "01-AB".
        /// </summary>
        private void BleMessageReceived(object sender, CharacteristicUpdatedEventArgs args)
        {
            try
            {
                byte[] value = args.Characteristic.Value;

                string[] v_string = new string[value.Length];
                for (int i = 0; i < value.Length; i++)
                {
                    v_string[i] = value[i].ToString("X2");
                }

                LogData(string.Join("-", v_string));
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message);
            }

        }

        private void LogData(string message)
        {
            // Newest line first: a bracketed local time in yyyy-MM-dd HH:mm:ss form, the "(0x)"
            // marker, the message and a newline, then the older text. The marker is added to every
            // line, including status lines such as "Scan start".
            this.BleLogData = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] (0x) " + message + Environment.NewLine + this.BleLogData;
        }

        /// <summary>
        /// Returns true at once if a characteristic is already stored. Otherwise it needs a
        /// connected device whose APDevice casts to APDeviceS7; it stores the notify
        /// characteristic, hooks BleMessageReceived and starts updates. Any failure is shown as an
        /// alert, passed to Globals.ManageException, and returns false. BleListening is computed
        /// from the static field, so its change is raised by name on both paths.
        /// </summary>
        public async Task<bool> StartListenSessionServiceAsync()
        {

            try
            {
                if (_listeningSessionService != null)
                    return true;

                if (!_device.APDevice.IsConnected)
                    throw new Exception(Languages.unable_to_start_session_listen_for_device_not_connected);


                _listeningSessionService = await ((APDeviceS7)(_device.APDevice)).GetNotifyCharacteristic();
                _listeningSessionService.ValueUpdated += BleMessageReceived;

                await _listeningSessionService.StartUpdatesAsync();

                OnPropertyChanged("BleListening");
                return true;
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(e.Message);
                Globals.ManageException(e, "StartListenSessionServiceASync");
            }

            OnPropertyChanged("BleListening");
            return false;
        }

        /// <summary>
        /// Returns true when nothing is listening. Otherwise it stops updates, unhooks the handler
        /// and clears the static field; on an exception it only reports through
        /// Globals.ManageException, with no alert, keeps the field and returns false, so
        /// BleListening still shows "*".
        /// </summary>
        public async Task<bool> StopListenSessionServiceAsync()
        {
            if (_listeningSessionService == null)
                return true;

            try
            {
                await _listeningSessionService.StopUpdatesAsync();
                _listeningSessionService.ValueUpdated -= BleMessageReceived;

                _listeningSessionService = null;
                OnPropertyChanged("BleListening");
                return true;
            }
            catch (Exception e)
            {
                Globals.ManageException(e, "StopListenSessionService");
            }

            OnPropertyChanged("BleListening");
            return false;
        }

        private void OnDbEvent(object sender, DbEventArg args)
        {
            // Sync progress events are skipped; every other database event type triggers
            // ReadStatus.
            if (args.Type != DbEventType.SyncProgress)
            {
                ReadStatus();
            }
        }

        private void OnBleEvent(object sender, BleEventArgs args)
        {
            // Same filter for Bluetooth events: only DeviceSyncProgress is skipped.
            if (args.Type != BleEventType.DeviceSyncProgress)
            {
                ReadStatus();
            }
        }

        /// <summary>
        /// Starts a scan unless the adapter is already scanning, with ScanTimeout at 10000
        /// milliseconds. The discovery and timeout handlers are attached for each scan and removed
        /// in Adapter_ScanTimeoutElapsed; the IsScanning check keeps them from being attached twice
        /// while a scan runs. Errors reset the Scanning marker and go to the log, not to an alert.
        /// </summary>
        public async Task ScanForDevices()
        {
            try
            {
                if (Globals.Ble.Adapter.IsScanning)
                {
                    LogData("Ble alreasy scanning");
                    return;
                }

                Globals.Ble.Adapter.ScanTimeout = 10000;
                LogData("Scan start");
                Scanning = "*";
                Globals.Ble.Adapter.DeviceDiscovered += Adapter_DeviceDiscovered;
                Globals.Ble.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                await Globals.Ble.Adapter.StartScanningForDevicesAsync();
            }
            catch (Exception e)
            {
                Scanning = "";
                LogData("Scan errore " + e.Message);
            }
        }

        /// <summary>
        /// Undoes the subscriptions made in ScanForDevices and clears the Scanning marker once the
        /// adapter reports the scan timeout.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            Globals.Ble.Adapter.DeviceDiscovered -= Adapter_DeviceDiscovered;
            Globals.Ble.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
            Scanning = "";
            LogData("Scan end");
        }

        /// <summary>
        /// Logs name, id and RSSI of each discovered device, then every advertisement record twice:
        /// as its type plus dash-separated hex, and as comma-separated decimal byte values. A
        /// record with bytes 0x0A and 0xFF gives "0A-FF" and "10,255".
        /// </summary>
        private void Adapter_DeviceDiscovered(object sender, DeviceEventArgs e)
        {
            LogData("Found " + e.Device.Name + " - " + e.Device.Id + " - " + e.Device.Rssi);

            foreach (var eadvertisementRecord in e.Device.AdvertisementRecords)
            {

                string[] v_string = new string[eadvertisementRecord.Data.Length];
                for (int i = 0; i < eadvertisementRecord.Data.Length; i++)
                {
                    v_string[i] = eadvertisementRecord.Data[i].ToString("X2");
                }

                LogData("ADVERTISE: " + eadvertisementRecord.Type + " " + string.Join("-", v_string));
                LogData("ADVERTISE: " + string.Join(",", eadvertisementRecord.Data));

            }


        }

        /// <summary>
        /// Uploads the files in the external logs folder one by one to the Subjectslog/File
        /// endpoint under Globals.ApiUrl, with the logged user's id and folder=logs. Before each
        /// upload an alert shows the file path and endpoint, and the loop waits for it to be
        /// dismissed. The first response other than OK stops the loop; that and any other exception
        /// end in the same generic alert. An empty folder gives the no-files alert instead of the
        /// completion one.
        /// </summary>
        private async Task SendBleLogFiles()
        {
            try
            {
                var auth_user = await IxreLio.Models.Subjectslog.FindLoggedUser();
                var logsfolder = DirectoryHelper.CreateExternalDirectory("logs");
                bool sendFileDone = false;

                foreach (var filePath in Directory.GetFiles(logsfolder))
                {
                    string endpoint = Globals.ApiUrl + "Subjectslog/File?id=" + auth_user.Id + "&folder=logs";
                    await UserDialogs.Instance.AlertAsync(Languages.sending_files + filePath + ": " + endpoint);

                    var response = await BelriTro.Services.Cloud.CloudController.UploadFileAsync<HttpStatusCode>(endpoint, filePath);
                    if (response != HttpStatusCode.OK)
                    {
                        throw new Exception(Languages.error_sending_files);
                    }

                    sendFileDone = true;
                }

                if (sendFileDone == false)
                {
                    UserDialogs.Instance.Alert(Languages.no_files_to_send);
                }
                else
                {
                    UserDialogs.Instance.Alert(Languages.sending_files_completed);
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert(Languages.unable_to_send_files);
            }
        }

        /// <summary>
        /// Each command getter returns a new Command whose handler starts the async work without
        /// awaiting it; ScanForDevices and SendBleCommand catch their own exceptions.
        /// </summary>
        public ICommand ScanCommand
        {
            get
            {
                return new Command(() =>
                {
                    ScanForDevices();
                });
            }
        }

        public ICommand SendBleCommandCommand
        {
            get
            {
                // The string parameter of the Command_T commands is not used.
                return new Command_T((arg) =>
                {
                    SendBleCommand();
                });
            }
        }

        public ICommand ClearBleLogCommand
        {
            get
            {
                return new Command_T((arg) =>
                {
                    BleLogData = string.Empty;
                });
            }
        }

        public ICommand SendBleLogCommand
        {
            get
            {
                return new Command_T((arg) =>
                {
                    SendBleLogFiles();
                });
            }
        }


        public ICommand ConnectCommand
        {
            get
            {
                return new Command_T((arg) =>
                {
                    // Communicating is set before the connect request; DisconnectCommand clears it
                    // the same way before disconnecting.
                    _device.APDevice.Communicating = true;
                    _device.APDevice.ConnectAsync();
                });
            }
        }

        public ICommand DisconnectCommand
        {
            get
            {
                return new Command_T((arg) =>
                {
                    _device.APDevice.Communicating = false;
                    _device.APDevice.DisconnectAsync();
                });
            }
        }

        public ICommand StartListenCommand
        {
            get
            {
                return new Command_T((arg) =>
                {
                    StartListenSessionServiceAsync();
                });
            }
        }

        public ICommand StopListenCommand
        {
            get
            {
                return new Command_T((arg) =>
                {
                    StopListenSessionServiceAsync();
                });
            }
        }
    }
}
