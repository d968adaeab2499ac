/*
 * Runs a bench test of a Bluetooth LE unit against a fixed base device. ScanCommand starts a scan,
 * and OnBleEvent reacts to scan and discovery events. A discovered device whose MAC differs from
 * FixDevice is connected and subscribed to. Each test step writes a command through WriteDataAsync
 * after setting currentSubCommand; Characteristic_ValueUpdated reads the reply's first byte and
 * that subcommand, records a result and sends the next command. The steps run in order: firmware,
 * battery, red LED, green LED, vibration and axes. SendNotificationAsync then sends a text,
 * disconnects and sets TestOk, and RegisterCommand saves the collected results.
 */
#pragma warning disable CS1998

using CynoTix.assets.resources;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Bluetooth.Devices;
using BelriTro.ViewModels;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

using IxreLio.Models;

using Acr.UserDialogs;
namespace CynoTix.ViewModels
{
    internal class DevicesTestViewModel : BaseViewModel
    {

        #region Fields
        /// <summary>
        /// True from ScanCommand until the run ends. It is cleared by ScanEnd when no unit was
        /// found, by a failed connect or write, by a failed StartScan, and at the end of
        /// SendNotificationAsync.
        /// </summary>
        private bool _testing = false;
        private bool _scanning = false;
        private bool _blockUI = false;
        private bool _noDevicesFound = false;
        private bool _testOk = false;
        /// <summary>
        /// Counted up by the StartTimerScanning tick and reset to 0 at each scan start.
        /// </summary>
        private int _scanProgressSeconds = 0;
        private double _scanProgress = 0.0f;
        private string _statusText = "";
        private DevicesLog _testDevice;
        private DevicesLog _fixDevice;
        private string _testDisplayResult;
        private string _testBatteryResult;
        private string _testGreenLedResult;
        private string _testRedLedResult;
        private string _testVibrationResult;
        private string _testXResult;
        private string _testYResult;
        private string _testZResult;

        #endregion

        #region Bluetooth

        /// <summary>
        /// _characteristicN delivers the unit's replies to Characteristic_ValueUpdated, and
        /// _characteristicRW receives every command from WriteDataAsync. Both are set in
        /// DeviceDiscovered, so no step can be written before a connection exists.
        /// </summary>
        private ICharacteristic _characteristicN;
        private ICharacteristic _characteristicRW;
        private IDevice _device;

        #endregion

        #region Properties
        public bool Scanning { get { return _scanning; } set { SetProperty(ref _scanning, value, nameof(Scanning)); } }
        public bool BlockUI { get { return _blockUI; } set { SetProperty(ref _blockUI, value, nameof(BlockUI)); } }
        public bool NoDevicesFound { get { return _noDevicesFound; } set { SetProperty(ref _noDevicesFound, value, nameof(NoDevicesFound)); } }
        public bool TestOk { get { return _testOk; } set { SetProperty(ref _testOk, value, nameof(TestOk)); } }
        public double ScanProgress { get { return _scanProgress; } set { SetProperty(ref _scanProgress, value, nameof(ScanProgress)); } }
        public string StatusText { get { return _statusText; } set { SetProperty(ref _statusText, value, nameof(StatusText)); } }
        public DevicesLog TestDevice { get { return _testDevice; } set { SetProperty(ref _testDevice, value, nameof(TestDevice)); } }
        public DevicesLog FixDevice { get { return _fixDevice; } set { SetProperty(ref _fixDevice, value, nameof(FixDevice)); } }
        public String TestDisplayResult { get { return _testDisplayResult; } set { SetProperty(ref _testDisplayResult, value, nameof(TestDisplayResult)); } }
        public String TestBatteryResult { get { return _testBatteryResult; } set { SetProperty(ref _testBatteryResult, value, nameof(TestBatteryResult)); } }
        public String TestGreenLedResult { get { return _testGreenLedResult; } set { SetProperty(ref _testGreenLedResult, value, nameof(TestGreenLedResult)); } }
        public String TestRedLedResult { get { return _testRedLedResult; } set { SetProperty(ref _testRedLedResult, value, nameof(TestRedLedResult)); } }
        public String TestVibrationResult { get { return _testVibrationResult; } set { SetProperty(ref _testVibrationResult, value, nameof(TestVibrationResult)); } }
        public String TestXResult { get { return _testXResult; } set { SetProperty(ref _testXResult, value, nameof(TestXResult)); } }
        public String TestYResult { get { return _testYResult; } set { SetProperty(ref _testYResult, value, nameof(TestYResult)); } }
        public String TestZResult { get { return _testZResult; } set { SetProperty(ref _testZResult, value, nameof(TestZResult)); } }

        /// <summary>
        /// Set by each Ask method before its write, so the reply handler can tell which step a
        /// shared reply byte answers: 0xD6 answers all four LED commands, and 0xD3 answers both
        /// vibration and axis commands.
        /// </summary>
        private string currentSubCommand = "";
        /// <summary>
        /// Id byte placed in every frame of one notification. It goes up once per message and,
        /// being a byte, wraps from 255 to 0.
        /// </summary>
        private byte lastNotificationIndex = 1;

        #endregion

        #region Constructors
        public DevicesTestViewModel()
        {
            
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Called from OnAppearing and undone by DetachBLEListeners in OnDisappearing. Subscribing
        /// twice without detaching would run OnBleEvent twice for each event.
        /// </summary>
        private void AttachBLEListeners()
        {
            Globals.Ble.BleEvent += OnBleEvent;
        }

        /// <summary>
        /// ScanStart clears NoDevicesFound and starts the progress timer. A timeout or an error
        /// ends the scan through ScanEnd. A discovery starts the connect sequence without awaiting
        /// it, so its failures are handled inside DeviceDiscovered. The ScanEnd event and the
        /// remaining device events change nothing here.
        /// </summary>
        private void OnBleEvent(object sender, BleEventArgs e)
        {
            switch (e.Type)
            {
                case BleEventType.ScanEnd:
                    break;
                case BleEventType.ScanStart:
                    NoDevicesFound = false;
                    Scanning = true;
                    StatusText="SCANSIONE IN CORSO";
                    StartTimerScanning();
                    break;
                case BleEventType.ScanTimeout:
                    StatusText = "SCANSIONE TERMINATA";
                    ScanEnd();
                    break;
                case BleEventType.ScanError:
                    StatusText = "ERRORE SCANSIONE";
                    ScanEnd();
                    break;


                case BleEventType.DeviceDiscovered:
                    DeviceDiscovered(e);
                    break;
                case BleEventType.DeviceInitialized:
                    StatusText = "DEVICE INIT COMPLETE";
                    break;
                case BleEventType.DeviceInitializing:
                case BleEventType.DeviceAdded:
                case BleEventType.DeviceError:
                    break;
            }
        }

        /// <summary>
        /// A device with FixDevice's MAC is skipped. Otherwise the scan is stopped, a one-second
        /// pause follows, and the unit is connected by TestDevice's Id. Its notify and read/write
        /// characteristics are then fetched. AskFirmwareVersion sends the first command, and from
        /// then on Characteristic_ValueUpdated drives each step. Any exception sets an error status
        /// and clears _testing so a new scan can start.
        /// </summary>
        private async Task DeviceDiscovered(BleEventArgs e)
        {
            if (e.Device.Mac != FixDevice.Mac)
            {
                try
                {
                StatusText = "FOUND DEVICE "+e.Device.Mac;
                e.Device.Notes1 = "BLE Disconnected";
                TestDevice = e.Device;
                if (_scanning)
                {
                    await StopScan();
                }

                await Task.Delay(TimeSpan.FromSeconds(1));

                var parameters = new ConnectParameters(forceBleTransport: true, autoConnect: false);
                var _testDevice = await Globals.Ble.Adapter.ConnectToKnownDeviceAsync(this._testDevice.Id, parameters);


                _device = _testDevice;

                TestDevice.Notes1 = "BLE Connected";
                OnPropertyChanged(nameof(TestDevice));
                StatusText = "CONNESSO";
                FixDevice.Notes1 = "Testing";
                OnPropertyChanged(nameof(FixDevice));


                var service = await _device.GetServiceAsync(APDeviceS7.SERVICE);

                _characteristicN = await service.GetCharacteristicAsync(APDeviceS7.CHARACTERISTIC_NOTIFY);
                _characteristicRW = await service.GetCharacteristicAsync(APDeviceS7.CHARACTERISTIC_READ_WRITE);

                // The handler is attached and updates are started before the firmware request,
                // because the reply to every command arrives as a notification on this
                // characteristic.
                _characteristicN.ValueUpdated += Characteristic_ValueUpdated;

                await _characteristicN.StartUpdatesAsync();
                await AskFirmwareVersion();
                }
                catch (Exception ex)
                {
                    Globals.ManageException(ex, "DeviceDiscovered");
                    StatusText = "ERRORE CONNESSIONE";
                    _testing = false;
                }

            }

           }

        /// <summary>
        /// Returns both rows to their idle notes. The change events are raised by hand because
        /// Notes1 is changed on the existing objects rather than by replacing them.
        /// </summary>
        private async Task Disconnect()
        {
            StatusText = "DISCONNESSIONE";
            await Globals.Ble.Adapter.DisconnectDeviceAsync(_device);
            TestDevice.Notes1 = "BLE Disconnected";
            FixDevice.Notes1 = "Waiting";
            StatusText = "DISCONNESSIONE";
            OnPropertyChanged(nameof(TestDevice));
            OnPropertyChanged(nameof(FixDevice));
        }

        /// <summary>
        /// The unit's reply carries the request's first byte plus 0x80, e.g. 0x30 comes back as
        /// 0xB0, which Characteristic_ValueUpdated matches. Battery and firmware leave
        /// currentSubCommand as it is because their reply bytes are unique.
        /// </summary>
        private async Task<bool> AskBatteryLevel()
        {
            StatusText = "RICHIESTA BATTERIA";

            return await WriteDataAsync(new byte[] { 0x30 });
        }

        private async Task<bool> AskFirmwareVersion()
        {
            StatusText = "RICHIESTA FIRMWARE";

            return await WriteDataAsync(new byte[] { 0x70 });
        }


        /// <summary>
        /// All LED commands share 0x56, and the second byte picks colour and state.
        /// currentSubCommand is what lets the handler tell the four replies apart.
        /// </summary>
        private async Task<bool> AskRedLedTurnOn()
        {
            currentSubCommand = "red_on";
            StatusText = "ACCENSIONE RED LED";
            return await WriteDataAsync(new byte[] { 0x56, 0x05 });
        }

        private async Task<bool> AskRedLedTurnOff()
        {
            currentSubCommand = "red_off";
            StatusText = "SPEGNIMENTO RED LED";

            return await WriteDataAsync(new byte[] { 0x56, 0x06 });
        }
        private async Task<bool> AskGreenLedTurnOn()
        {
            currentSubCommand = "green_on";
            StatusText = "ACCENSIONE GREEN LED";

            return await WriteDataAsync(new byte[] { 0x56, 0x00 });
        }

        private async Task<bool> AskGreenLedTurnOff()
        {
            currentSubCommand = "green_off";
            StatusText = "SPEGNIMENTO GREEN LED";

            return await WriteDataAsync(new byte[] { 0x56, 0x01 });
        }
        /// <summary>
        /// 0x53 covers vibration (second byte 0x00) and axes (0x02). The third byte is 1 to start
        /// and 0 to stop.
        /// </summary>
        private async Task<bool> AskVibrationOn()
        {
            currentSubCommand = "vibration_on";
            StatusText = "AVVIO VIBRAZIONE";

            return await WriteDataAsync(new byte[] { 0x53, 0x00, 0x01 });
        }

        private async Task<bool> AskVibrationOff()
        {
            currentSubCommand = "vibration_off";
            StatusText = "FINE VIBRAZIONE";

            return await WriteDataAsync(new byte[] { 0x53, 0x00, 0x00 });
        }

        private async Task<bool> AskAxisOn()
        {
            currentSubCommand = "axis_on";
            StatusText = "RICHIESTA ASSI";

            return await WriteDataAsync(new byte[] { 0x53, 0x02, 0x01 });
        }
        private async Task<bool> AskAxisOff()
        {
            currentSubCommand = "axis_off";
            StatusText = "RICHIESTA ASSI";
            return await WriteDataAsync(new byte[] { 0x53, 0x02, 0x00 });
        }

        /// <summary>
        /// Builds one 20-byte frame: 0x20, the notification id, the lines left including this one,
        /// the type, then each character as two bytes with the high byte first. Four header bytes
        /// plus 8 characters fill the frame exactly, so message must be at most 8 characters. Bytes
        /// after a shorter text stay 0; for example, 3 characters fill bytes 4 to 9 and leave 10 to
        /// 19 at 0.
        /// </summary>
        private byte[] GetNotificationMessage(byte count,byte type,byte id,string message)
        {
            byte[] data = new byte[20];
            data[0] = 0x20;
            data[1] = id;
            data[2] = count;
            data[3] = type;

            for (var i = 0; i < message.Length; i++)
            {
                var c = CharToByte(message[i]);
                data[4 + (i * 2)] = c[0];
                data[5 + (i * 2)] = c[1];
            }

            if (message.Length<8)
            {
                for (var i = 4 + (message.Length * 2); i < data.Length; i++)
                {
                    data[i] = 0;
                }

            }

            return data;
        }

        /// <summary>
        /// Gives the number of 8-character frames, capped at 3. For example, 10 characters give
        /// ceil(10/8) = 2, 24 or more give 3, and an empty text gives 0, so nothing is written.
        /// </summary>
        private byte GetNotificationLineCount(string message)
        {
            byte count;
            if (message.Length>=24)
            {
                count = 3;
            }
            else
            {
                count = (byte)Math.Ceiling((double)message.Length / 8);
            }

            return count;
        }

        /// <summary>
        /// Splits a UTF-16 char into its high and low byte, e.g. 'A' (0x0041) gives {0x00, 0x41}.
        /// </summary>
        private byte[] CharToByte(char c) {

            return new byte[] {
                (byte)((c & 0xff00) >> 8),
                (byte)(c & 0xff)
            };
        }

        /// <summary>
        /// This is the last step of the chain: it sends the text, then always disconnects, clears
        /// _testing and sets TestOk from the outcome. For the 30-character test text, count is 3,
        /// and the frames carry characters 0-7, 8-15 and 16-23 with line counts 3, 2 and 1. Text
        /// past 24 characters is not sent. After a failed write, later frames are skipped, but the
        /// 200 ms pause still runs.
        /// </summary>
        private async Task<bool> SendNotificationAsync(byte type,string message)
        {

            bool sendResult = true;

            byte count = GetNotificationLineCount(message);

            for (byte i = 0; i < count; i++)
            {
                int remaining = message.Length - (i * 8);
                string part = message.Substring(i * 8, Math.Min(8, remaining));

                byte[] bytes = GetNotificationMessage((byte)(count-i), type, lastNotificationIndex, part);

                if (sendResult) 
                {
                    sendResult = await WriteDataAsync(bytes);
                }

                Thread.Sleep(200);
            }

            // The id advances even when a write failed, so the next notification always carries a
            // new id.
            lastNotificationIndex++;

            if (sendResult)
            {
                TestDisplayResult = "Ok";
            }
            await Disconnect();
            _testing = false;
            TestOk = sendResult;

            return sendResult;
        }


        /// <summary>
        /// Logs the raw reply as dash-separated hex, then dispatches on its first byte. Unknown
        /// bytes match no case and do nothing. Each branch records a result and fires the next Ask
        /// method without awaiting it, so the chain moves forward one reply at a time. Writing to
        /// bytes[0] assumes a non-empty value.
        /// </summary>
        private void Characteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            byte[] bytes = e.Characteristic.Value;

            var stringBytes = new string[bytes.Length];

            for (var i = 0; i < bytes.Length; i++)
            {
                stringBytes[i] = bytes[i].ToString("X2");
            }

            Globals.Logger.Log("BLE READ [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] (0x) " + string.Join("-", stringBytes), "sync");

            switch (bytes[0])
            {
                //FIRMWARE
                case 0x70 + 0x80:
                    StatusText = "RISPOSTA FIRMWARE";

                    // The firmware text starts at byte 1, and NUL padding is removed from it.
                    TestDevice.FirmwareId = Encoding.UTF8.GetString(bytes, 1, bytes.Length-1).Replace("\0","");
                    OnPropertyChanged(nameof(TestDevice));

                    AskBatteryLevel();
                    break; 
                //BATTERY
                case 0x30 + 0x80:
                    StatusText = "RISPOSTA BATTERIA";
                    // The battery byte is scaled by 20, e.g. 4 is shown as 80.
                    TestBatteryResult = (bytes[1] * 20).ToString() ;

                    AskRedLedTurnOn();
                    break;
                //LED
                case 0x56 + 0x80:
                    StatusText = "RISPOSTA LED";

                    // The steps run red on, red off, green on, green off in that order. Only the
                    // on steps record Ok. The one-second pause keeps each LED on at least that
                    // long before the off command is sent.
                    if (currentSubCommand== "red_on")
                    {
                        Thread.Sleep(1000);
                        TestRedLedResult = "Ok";
                        AskRedLedTurnOff();
                    }
                    else if(currentSubCommand == "red_off")
                    {
                        Thread.Sleep(200);
                        AskGreenLedTurnOn();
                    }
                    else if (currentSubCommand == "green_on")
                    {
                        Thread.Sleep(1000);
                        TestGreenLedResult = "Ok";
                        AskGreenLedTurnOff();
                    }
                    else if(currentSubCommand == "green_off")
                    {
                        Thread.Sleep(200);
                        AskVibrationOn();
                    }

                    break;
                //VIBRATION AND ACCELEROMETER
                case 0x53 + 0x80:
                    if (currentSubCommand == "vibration_on")
                    {
                        Thread.Sleep(200);
                        TestVibrationResult = "Ok";
                        AskVibrationOff();
                    }
                    else if (currentSubCommand == "vibration_off")
                    {
                        Thread.Sleep(50);
                        AskAxisOn();
                    }
                    else if (currentSubCommand == "axis_on")
                    {

                        // Each axis is a 16-bit big-endian value offset by 0x8080. For example,
                        // bytes 0x81, 0x90 give 0x8190 - 0x8080 = 272, and bytes 0x80, 0x80 give
                        // 0.
                        TestXResult = (bytes[3] * 256 + bytes[4]- 0x8080).ToString() ;
                        Thread.Sleep(100);
                        TestYResult = (bytes[5] * 256 + bytes[6] - 0x8080).ToString();
                        Thread.Sleep(100);
                        TestZResult = (bytes[7] * 256 + bytes[8] - 0x8080).ToString() ;
                        Thread.Sleep(50);
                        AskAxisOff();
                    }
                    else if (currentSubCommand == "axis_off")
                    {
                        Thread.Sleep(50);
                        // Once the axes are off, the notification test runs, and
                        // SendNotificationAsync finishes the whole run.
                        SendNotificationAsync(0x10, "TEST      TEST      TEST      ");
                        
                    }
                    break;
                    
            }
            

        }

        /// <summary>
        /// Waits 200 ms, then writes to the read/write characteristic. Returns true when the write
        /// completes. Any exception, including one from a characteristic not yet set, is passed to
        /// Globals.ManageException, clears _testing and makes the method return false.
        /// </summary>
        public async Task<bool> WriteDataAsync(byte[] data)
        {
            try
            {
                var stringBytes = new string[data.Length];

                for (var i = 0; i < data.Length; i++)
                {
                    stringBytes[i] = data[i].ToString("X2");
                }

                Thread.Sleep(200);
                await _characteristicRW.WriteAsync(data);

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "WriteDataAsync");
                _testing = false;
            }

            return false;
        }


        private void DetachBLEListeners()
        {
            Globals.Ble.BleEvent -= OnBleEvent;
        }


        /// <summary>
        /// Clears every result string, TestOk and TestDevice, while FixDevice and StatusText keep
        /// their values. Clearing TestDevice is what lets ScanEnd tell whether the next scan found
        /// a unit.
        /// </summary>
        private void ResetValues()
        {
            TestOk = false;
            TestBatteryResult = "";
            TestRedLedResult = "";
            TestGreenLedResult = "";
            TestVibrationResult = "";
            TestXResult = "";
            TestYResult = "";
            TestZResult = "";
            TestDisplayResult = "";
            TestDevice = null;

        }
        /// <summary>
        /// Parses the text results, so saving fails if any of them is still empty, for example when
        /// the test did not finish. The LED, vibration and display flags are always saved as true.
        /// </summary>
        private async Task SaveTestResults()
        {
            UserDialogs.Instance.ShowLoading();

            try
            {
            DeviceTestReportDetailslog deviceTestReportDetailslog = new DeviceTestReportDetailslog
            {
                StartDate = DateTime.UtcNow,
                DeviceId = TestDevice.MacFormatted,
                FirmwareVersion = TestDevice.FirmwareId,
                Battery = byte.Parse(TestBatteryResult),
                RedLed = true,
                GreenLed = true,
                Vibration = true,
                Display = true,
                X = int.Parse(TestXResult),
                Y = int.Parse(TestYResult),
                Z = int.Parse(TestZResult)
            };

            await deviceTestReportDetailslog.SaveRemote();

            ResetValues();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SaveTestResults");
            }
            // Runs after both success and failure, since the catch does not rethrow.
            UserDialogs.Instance.HideLoading();
        }


        #endregion

        #region Commands
        /// <summary>
        /// _testing blocks a second scan until SendNotificationAsync clears it at the end of a full
        /// run. A failed step, or a scan ending with no unit found, also clears it.
        /// </summary>
        public ICommand ScanCommand => new Command(() =>
        {
            if (_testing) return;
            _testing = true;
            ResetValues();
            StartScan();
        });

        /// <summary>
        /// SaveTestResults builds its report before its first await, so the values are read before
        /// the ResetValues call here clears them.
        /// </summary>
        public ICommand RegisterCommand => new Command(() =>
        {
            SaveTestResults();
            ResetValues();
        });

        #endregion
        #region Methods

        public override void OnAppearing()
        {
            AttachBLEListeners();
            UserDialogs.Instance.HideLoading();

            // A new FixDevice is built on every appearance with a fixed MAC. DeviceDiscovered
            // skips any device with that MAC, so the base unit is never taken as the test unit.
            FixDevice = new DevicesLog { Mac = "F0992D8676C1", Name1 = "Base device" ,Notes1="Waiting",FirmwareId="210225" };
        }
        /// <summary>
        /// Stops any scan before removing the event handler. Being async void, it is not awaited by
        /// its caller.
        /// </summary>
        public async override void OnDisappearing()
        {
            await StopScan();
            DetachBLEListeners();
        }

        #endregion

        #region Bluetooth
        /// <summary>
        /// Ticks once a second, and each tick adds 5% against a 20-second scale; after 5 ticks,
        /// ScanProgress is 25. The callback returns Scanning, so the timer stops on the first tick
        /// after ScanEnd or StopScan clears it.
        /// </summary>
        private void StartTimerScanning()
        {
            _scanProgressSeconds = 0;
            int maxValue = 20;
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                _scanProgressSeconds++;
                ScanProgress = (_scanProgressSeconds * 100.0) / maxValue;
                StatusText = "Scan " + ScanProgress.ToString() + "%";

                return Scanning;
            });
        }



        /// <summary>
        /// A scan that ends with no TestDevice clears _testing so ScanCommand can run again. If a
        /// unit was found, the test chain clears it later instead.
        /// </summary>
        private void ScanEnd()
        {
            Scanning = false;
            if (TestDevice == null) _testing = false;
        }

        /// <summary>
        /// A failure to start clears _testing and shows the error text after the localized prefix.
        /// </summary>
        private async Task StartScan()
        {
            try
            {
                await Globals.Ble.ScanForNewDevices();
            }
            catch (Exception e)
            {
                _testing = false;
                await UserDialogs.Instance.AlertAsync(Languages.bluetooth_error + e.Message);
            }
            
        }

        /// <summary>
        /// Scanning is set false first, so the progress timer stops even if the adapter call
        /// throws. Any exception from that call is ignored.
        /// </summary>
        private async Task StopScan()
        {
            Scanning = false;

            try
            {
                await Globals.Ble.StopScan();
            }
            catch (Exception) { }
            
        }


        #endregion
    }
}
