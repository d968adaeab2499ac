/*
 * Keeps the set of paired BLE devices in DevicesLogMap, keyed by device Guid. The map is loaded
 * from a local SQLite database at start and kept current as devices are added, removed or found in
 * range. Each scan goes through StartScan with a goal, and that goal decides how
 * OnDeviceDiscovered and OnScanTimeoutElapsed react: report new candidates, initialise known
 * devices, or start scanning again. Registered devices that come into range get their APDevice
 * initialised, and its measure and data events are wired back here and republished through
 * BleEvent. Sync walks a queue one device at a time: SyncNextDevice asks one device for its
 * workout logs, and that device's SyncEnd or SyncError event moves the queue on. Busy combines
 * scanning, syncing and measuring, and it blocks new measures and syncs.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Extensions;
using System.Threading.Tasks;
using SQLite;
using IxreLio.Models;
using BelriTro.Models;
using BelriTro.Services.Messaging;
using System.Linq;
using Plugin.LocalNotification;
using CynoTix.assets.resources;
using CynoTix.Models.BelriTro;
using UserDialogs = Acr.UserDialogs.UserDialogs;

namespace BelriTro.Services.Bluetooth
{
    public class BleController
    {
        /// <summary>
        /// When false, ShowNotification returns at once, so connection and disconnection
        /// notifications appear only after this is set to true.
        /// </summary>
        bool _debugNotification = false;

        //events
        public event EventHandler<BleEventArgs> BleEvent;


        /// <summary>
        /// True while the adapter scans, while any in-range device syncs or measures, or while
        /// devices are still queued for sync (through AnyDeviceSyncing). MeasureStartAsync and
        /// SyncDevices refuse to start while it is true.
        /// </summary>
        public bool Busy
        {
            get
            {
                return Adapter.IsScanning || AnyDeviceSyncing() || AnyDeviceMeasuring();
            }
           
        }

        /// <summary>
        /// Assigned by InitBle from the platform BLE plugin; Busy, StartScan and the other scan
        /// methods read it, so InitBle must have run first.
        /// </summary>
        public IAdapter Adapter
        {
            get;
            set;
        }

        /// <summary>
        /// The set of paired devices keyed by device Guid. Connection, discovery and sync handlers
        /// look devices up here, and ids not in the map are ignored. InitDb and Reset replace the
        /// instance rather than clearing it.
        /// </summary>
        public Dictionary<Guid, DevicesLog> DevicesLogMap = new Dictionary<Guid, DevicesLog>();

        private BleDatabase _db;
        /// <summary>
        /// The purpose of the current scan. StartScan sets it, StopScan puts it back to None, and
        /// OnDeviceDiscovered and OnScanTimeoutElapsed both branch on it.
        /// </summary>
        private ScanGoal _scanGoal;
        /// <summary>
        /// Ids that NewDeviceFound must not report again. ScanForNewDevices fills it with every
        /// registered id, and each newly reported device is then added to it.
        /// </summary>
        public List<Guid> _tempDevices = new List<Guid>();
        private List<BleTask> _taskQueue = new List<BleTask>();
        /// <summary>
        /// Devices still waiting for a workout-log sync. SyncDevices fills it and SyncNextDevice
        /// takes from the front. While it is not empty, AnyDeviceSyncing and Busy stay true.
        /// </summary>
        private List<DevicesLog> _deviceslogsToSync = new List<DevicesLog>();

        /// <summary>
        /// Init is started but not awaited, so DevicesLogMap and _db are filled only when it
        /// completes. A fault is passed to Globals.ManageException.
        /// </summary>
        public BleController()
        {
            Init().ContinueWith(t => Globals.ManageException(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// The BLE handlers are wired before the database is opened and the device map is loaded.
        /// </summary>
        public async Task Init()
        {
            InitBle();
            await InitDb();
        }

        /// <summary>
        /// Opens the local database and rebuilds DevicesLogMap from the stored DevicesLog rows. For
        /// each row it fetches the subject named by CurrentSubjectslogId2 and attaches it. If the
        /// table held the same Id twice, Dictionary.Add would throw on the second one.
        /// </summary>
        private async Task InitDb()
        {
            _db = new BleDatabase();
            await _db.Connect();

            //get existing devices
            var result = await (await GetConnection()).Table<DevicesLog>().ToListAsync();

            DevicesLogMap = new Dictionary<Guid, DevicesLog>();

            foreach (var device in result)
            {
                DevicesLog d = device;

                var subjectslog = await Subjectslog.FetchById2(device.CurrentSubjectslogId2);

                d.CurrentSubjectslog = subjectslog;
                DevicesLogMap.Add(device.Id, device);
            }
        }
        public async Task<SQLiteAsyncConnection> GetConnection()
        {
            return await _db.GetConnection();
        }

        internal async Task ResetMeasuresTables()
        {
            await _db.ResetDbMeasures();
        }

        /// <summary>
        /// Both a lost connection and a normal disconnect are routed to the same
        /// OnDeviceDisconnection handler. Scan timeouts go to OnScanTimeoutElapsed.
        /// </summary>
        public void InitBle()
        {
            Adapter = CrossBluetoothLE.Current.Adapter;
            Adapter.DeviceConnectionLost += OnDeviceDisconnection;
            Adapter.DeviceDisconnected += OnDeviceDisconnection;
            Adapter.DeviceConnected += OnDeviceConnection;
            Adapter.DeviceDiscovered += OnDeviceDiscovered;

            Adapter.ScanTimeoutElapsed += OnScanTimeoutElapsed;
        }

        /// <summary>
        /// First disconnects every in-range device whose connection is active, then resets the
        /// database through _db.Reset, and only then empties the map. The map must still hold the
        /// devices while they are being disconnected.
        /// </summary>
        public async Task Reset()
        {
            foreach(DevicesLog item in DevicesLogMap.Values)
            {
                if (item.IsFoundInRange && item.GetConnectionState() == ConnectionState.ConnectionActive)
                {
                    await item.APDevice.TryDisconnectAsync();
                }
            }

            await _db.Reset();

            DevicesLogMap = new Dictionary<Guid, DevicesLog>();
        }


        /// <summary>
        /// Returns the devices whose CurrentSubjectslogId2 equals the given id; an empty list if
        /// none match.
        /// </summary>
        public List<DevicesLog> GetUserDevicesLogs(Guid subjectslogId2)
        {
            List<DevicesLog> userDevices = new List<DevicesLog>();

            foreach (DevicesLog device in DevicesLogMap.Values)
            {
                if(device.CurrentSubjectslogId2.Equals(subjectslogId2))
                {
                    userDevices.Add(device);
                }
            }

            return userDevices;
        }

        /// <summary>
        /// Returns at once unless _debugNotification is set. Every notification is shown silently
        /// with the same NotificationId.
        /// </summary>
        void ShowNotification(string title, string message)
        {
            if (!_debugNotification)
            {
                return;
            }

            var notification = new NotificationRequest
            {
                NotificationId = 100,
                Title = title,
                Description = message,
                Silent = true,
            };

            LocalNotificationCenter.Current.Show(notification);
        }
   

        /// <summary>
        /// Events for ids not in DevicesLogMap are dropped without notice.
        /// </summary>
        internal void SendDeviceEvent(BleEventType type, Guid deviceId, MeasuresLog measure = null)
        {
            if (DevicesLogMap.ContainsKey(deviceId))
            {
                SendBleEvent(type, DevicesLogMap[deviceId], measure);
            }
        }
        /// <summary>
        /// Shared path to BleEvent for this class. Weight stays 0 unless the caller passes a value.
        /// </summary>
        internal void SendBleEvent(BleEventType type, DevicesLog devicesLog = null, MeasuresLog measure = null, double weight = 0)
        {
            BleEvent?.Invoke(this, new BleEventArgs { Device = devicesLog, Measure = measure, Type = type, Weight = weight });
        }

        #region // ADVERTISEMENT EVENTS // 

        /// <summary>
        /// Only registered devices raise DeviceDisconnection. The disconnection is also stored as a
        /// MeasuresLog row with the device id, its current subject and a UTC time stamp, so it
        /// shows up in the measures history.
        /// </summary>
        private void OnDeviceDisconnection(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs args)
        {
            if (DevicesLogMap.ContainsKey(args.Device.Id))
            {
                SendBleEvent(BleEventType.DeviceDisconnection, DevicesLogMap[args.Device.Id]);
                ShowNotification("Disconnection", args.Device.Name);

                MeasuresLog log = new MeasuresLog
                {
                    DevicesId = args.Device.Id,
                    MeasuresId = 113,
                    SubjectslogId2 = DevicesLogMap[args.Device.Id].CurrentSubjectslogId2,
                    TimeStampId = DateTime.UtcNow
                };
                log.Create();
            }
        }
        /// <summary>
        /// Works the same way as OnDeviceDisconnection, but raises DeviceConnection and stores its
        /// row with a different MeasuresId.
        /// </summary>
        private void OnDeviceConnection(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs args)
        {
            if (DevicesLogMap.ContainsKey(args.Device.Id))
            {
                SendBleEvent(BleEventType.DeviceConnection, DevicesLogMap[args.Device.Id]);
                ShowNotification("Connection", args.Device.Name);

                MeasuresLog log = new MeasuresLog
                {
                    DevicesId = args.Device.Id,
                    MeasuresId = 112,
                    SubjectslogId2 = DevicesLogMap[args.Device.Id].CurrentSubjectslogId2,
                    TimeStampId = DateTime.UtcNow
                };
                log.Create();
            }
        }

        /// <summary>
        /// This is an async void handler, so exceptions are caught here and passed to
        /// Globals.ManageException instead of escaping. _scanGoal picks the action: None ignores
        /// the device, NewDevices reports it as a candidate, ExistingDevices initialises or
        /// reconnects a known device, and Advertise calls the adapter's scan start again.
        /// </summary>
        private async void OnDeviceDiscovered(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs args)
        {
            try
            {
                switch (_scanGoal)
                {
                    case ScanGoal.None:
                        {
                            return;
                        }
                    case ScanGoal.NewDevices:
                        {
                            NewDeviceFound(args.Device);
                            return;
                        }
                    case ScanGoal.ExistingDevices:
                        {
                            await ExistingDeviceFound(args.Device);
                            return;
                        }
                    case ScanGoal.Advertise:
                        {
                            Adapter.StartScanningForDevicesAsync(BLEDeviceAPFilter);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }
        /// <summary>
        /// For a registered device: it is skipped while Initializing, InitDevice runs the first
        /// time it is seen in range, and otherwise it is reconnected if its connection is not
        /// active. Then, registered or not, the scan stops once every registered device has
        /// IsFoundInRange. Example: with two registered devices and only one in range, the scan
        /// keeps running until the second is found or the timeout fires.
        /// </summary>
        private async Task ExistingDeviceFound(IDevice device)
        {
            
            if (DevicesLogMap.ContainsKey(device.Id))
            {
                if (DevicesLogMap[device.Id].Initializing)
                {
                    return;
                }

                if (!DevicesLogMap[device.Id].IsFoundInRange)//prima volta
                {
                    await InitDevice(DevicesLogMap[device.Id]);
                }
                else if(DevicesLogMap[device.Id].GetConnectionState() != ConnectionState.ConnectionActive)
                {
                    // ConnectAsync is not awaited, so the all-found check below runs without
                    // waiting for the connection.
                    DevicesLogMap[device.Id].APDevice.ConnectAsync();
                }
            }

            bool allDevicesFound = true;
            foreach (var d in DevicesLogMap.Values)
            {
                if (!d.IsFoundInRange)
                {
                    allDevicesFound = false;
                    break;
                }
            }
            if (allDevicesFound)
            {
                await StopScan();
            }

        }


        #endregion

        /// <summary>
        /// Re-raises a device's measure as MeasureRead. measure.DevicesId must hold a value, or
        /// .Value throws.
        /// </summary>
        private void OnDeviceMeasure(object sender, MeasuresLog measure)
        {
            SendDeviceEvent(BleEventType.MeasureRead, measure.DevicesId.Value, measure);
        }
        /// <summary>
        /// Returns the result of InitAPDeviceAsync. Handlers are attached only if the device ended
        /// up in range, so a device that is not in range sends no MeasureRead or sync events to
        /// this controller.
        /// </summary>
        internal async Task<bool> InitDevice(DevicesLog devicesLog)
        {

            bool ris = await devicesLog.InitAPDeviceAsync();

            if (devicesLog.IsFoundInRange)
            {
                devicesLog.APDevice.MeasureRead += OnDeviceMeasure;
                devicesLog.APDevice.DeviceEvent += OnDeviceData;
            }

            return ris;
            
        }
        /// <summary>
        /// Links the device to the logged-in subject, adds it to the map, saves it, records an
        /// assignment action, and then initialises it. DeviceError or DeviceAdded reports the
        /// outcome. If InitDevice fails, the map entry and the stored row stay in place. If the id
        /// is already in the map, Dictionary.Add throws; the exception goes to ManageException and
        /// no event is raised.
        /// </summary>
        public async Task AddDevice(DevicesLog devicesLog)
        {
            try
            {
                Subjectslog user = await Subjectslog.FindLoggedUser();

                devicesLog.CurrentSubjectslogId2 = user.Id2;
                devicesLog.CurrentSubjectslog = user;

                DevicesLogMap.Add(devicesLog.Id, devicesLog);
                await devicesLog.Create();
                await DevicesLogDevicesActions.AssignDevice(devicesLog, DevicesActions.ASSEGNAZIONE);
                if (!await InitDevice(devicesLog))
                {
                    SendBleEvent(BleEventType.DeviceError, devicesLog);
                    return;
                }

                SendBleEvent(BleEventType.DeviceAdded, devicesLog);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
            
        }
        /// <summary>
        /// Disconnects the device if it is active and removes it from the in-memory map only; the
        /// database row is not touched. An unknown id does nothing.
        /// </summary>
        public async Task RemoveDevice(Guid id)
        {
            if (DevicesLogMap.ContainsKey(id))
            {
                if (DevicesLogMap[id].GetConnectionState() == ConnectionState.ConnectionActive)
                {
                    await DevicesLogMap[id].APDevice.DisconnectAsync();
                }

                DevicesLogMap.Remove(id);
            }
        }

        /// <summary>
        /// Reports each device id at most once per scan. Ids already in _tempDevices, which
        /// includes every registered device, are skipped. The DevicesLog sent with the event is a
        /// temporary object and is not added to the map.
        /// </summary>
        private void NewDeviceFound(IDevice device)
        {
            if (!_tempDevices.Contains(device.Id))
            {
                _tempDevices.Add(device.Id);

                string mac = GetMacFromAdvertise(device);
                _tempDevices.Add(device.Id);
                SendBleEvent(BleEventType.DeviceDiscovered,
                    new DevicesLog
                    {
                        Mac = mac,
                        Id = device.Id,
                        Name1 = device.Name,
                        Rssi = device.Rssi
                    }
                    
                    );
            }
        }

        /// <summary>
        /// The filter passed to the adapter on every scan start. It accepts names longer than three
        /// characters that begin with "AP-", or names exactly equal to one of the fixed names
        /// listed. Null names are rejected. Example: "AP-" alone has length 3 and fails, while
        /// "AP-1" passes. Both checks are ordinal and case-sensitive.
        /// </summary>
        public static bool BLEDeviceAPFilter(IDevice device)
        {

            if (device.Name != null)
            {
                if ((device.Name.Length > 3 && device.Name.Substring(0, 3).Equals("AP-"))
                    || (device.Name.Equals("I7"))
                    || (device.Name.Equals("R7"))
                    || (device.Name.Equals("S1"))
                    || (device.Name.Equals("S7"))
                    || (device.Name.Equals("C2"))
                    || (device.Name.Equals("S3"))
                    || (device.Name.Equals("SH09"))
                    || (device.Name.Equals("Galaxy Tab A")))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sends the schedule to every in-range device and combines the results with the
        /// non-short-circuit &amp;, so every device is tried even after one fails. Returns true
        /// when no device is in range.
        /// </summary>
        public async Task<bool> SendProgrammedMeasuresAsync(byte workoutType, List<TaskSchedules> taskSchedulesRemote)
        {
            bool ris = true;

            foreach (var devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.IsFoundInRange)
                {
                    ris = ris & await devicesLog.APDevice.SendProgrammedMeasuresAsync(workoutType, taskSchedulesRemote);
                }
            }

            return ris;
        }

        /// <summary>
        /// On timeout, NewDevices and ExistingDevices raise ScanTimeout and leave _scanGoal as it
        /// is. Advertise starts a new scan instead, so advertise scanning keeps repeating until
        /// StopScan.
        /// </summary>
        private void OnScanTimeoutElapsed(object sender, EventArgs arg)
        {
            try
            {
                switch (_scanGoal)
                {
                    case ScanGoal.None:
                        {
                            return;
                        }
                    case ScanGoal.NewDevices:
                        {
                            SendBleEvent(BleEventType.ScanTimeout);
                            return;
                        }
                    case ScanGoal.ExistingDevices:
                        {
                            SendBleEvent(BleEventType.ScanTimeout);
                            return;
                        }
                    case ScanGoal.Advertise:
                        {
                            Adapter.StartScanningForDevicesAsync(BLEDeviceAPFilter);
                            break;
                        }
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }

        /// <summary>
        /// Fills _tempDevices with every registered id so that NewDeviceFound reports only unpaired
        /// devices. Then scans in low-latency mode with a 20000 ms timeout.
        /// </summary>
        public async Task<bool> ScanForNewDevices()
        {
            _tempDevices = new List<Guid>();
            //set as device still to found;
            foreach (Guid id in DevicesLogMap.Keys)
            {
                _tempDevices.Add(id);
            }

            return await StartScan(ScanGoal.NewDevices, ScanMode.LowLatency, 20000);
        }

        /// <summary>
        /// Returns true without scanning when no device is registered or AllDevicesFound already
        /// holds. Otherwise returns the result of StartScan.
        /// </summary>
        public async Task<bool> ScanForExistingDevices()
        {
            if(DevicesLogMap.Count == 0)
            {
                return true;
            }

            if (AllDevicesFound())
            {
                return true;
            }

            return await StartScan(ScanGoal.ExistingDevices, ScanMode.LowLatency, 20000);
        }

        /// <summary>
        /// Connects in-range devices whose connection is not active and combines results with &amp;
        /// as in SendProgrammedMeasuresAsync. Devices out of range do not affect the result.
        /// </summary>
        public async Task<bool> ConnectAllDevices()
        {
            bool ris = true;

            foreach (var device in DevicesLogMap.Values)
            {
                if (device.IsFoundInRange && device.GetConnectionState() != ConnectionState.ConnectionActive)
                {
                    ris = ris & await device.APDevice.ConnectAsync();
                }
            }
            return ris;
        }
        /// <summary>
        /// Uses a 60000 ms timeout. OnScanTimeoutElapsed starts the next scan each time the timeout
        /// fires for this goal.
        /// </summary>
        public async Task<bool> StartScanForAdvertise()
        {
            return await StartScan(ScanGoal.Advertise, ScanMode.LowLatency, 60000);
        }


        /// <summary>
        /// Shows an alert and returns false unless the Bluetooth permission request comes back
        /// Granted.
        /// </summary>
        private async Task<bool> CheckPermissions()
        {

            var status = await Globals.CheckAndRequestBluetoothPermission();
            if (status != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Languages.you_have_not_provided_the_necessary_permissions);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Steps in order: permission check (ScanError on failure); refuse while a scan already
        /// runs (false, no event); raise ScanStart; set timeout and mode; set _scanGoal; then
        /// start. The goal is set before the start so the first discovery is handled with it. If
        /// any step throws, ScanError is raised and false is returned.
        /// </summary>
        private async Task<bool> StartScan(ScanGoal goal, ScanMode mode, int timeout)
        {
            try
            {
                if(!await CheckPermissions())
                {
                    SendBleEvent(BleEventType.ScanError);
                    return false;
                }

                if (Adapter.IsScanning)
                {
                    return false;
                }

                SendBleEvent(BleEventType.ScanStart);

                Adapter.ScanTimeout = timeout;
                Adapter.ScanMode = mode;

                _scanGoal = goal;

                // The returned task is not awaited. Success is judged by IsScanning right after
                // the call, and a false value is turned into ScanError through the throw below.
                Adapter.StartScanningForDevicesAsync(BLEDeviceAPFilter);

                if (!Adapter.IsScanning)
                {
                    throw new Exception(Languages.scan_not_started);
                }
                return true;
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                SendBleEvent(BleEventType.ScanError);
                return false;
            }

        }

        /// <summary>
        /// Raises ScanEnd and sets _scanGoal to None before stopping, so discoveries that arrive
        /// while the stop completes are ignored. A TaskCanceledException from the stop is
        /// swallowed.
        /// </summary>
        public async Task StopScan()
        {
            try
            {
                SendBleEvent(BleEventType.ScanEnd);
                _scanGoal = ScanGoal.None;
                await Adapter.StopScanningForDevicesAsync();
            }
            catch (TaskCanceledException) { }
        }

        /// <summary>
        /// On Android the address comes from the device Guid through DevicesLog.Guid2Mac.
        /// Otherwise, a 15-character name starting with "AP-" is cut into three groups of four:
        /// "AP-001122334455" gives "0011-2233-4455". Failing that, manufacturer-specific records of
        /// exactly 22 bytes starting 0x0A 0x0A have bytes 2 to 7 turned into hex pairs and joined
        /// into the same three-group form. Null when nothing matches.
        /// </summary>
        private string GetMacFromAdvertise(IDevice device)
        {

            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return DevicesLog.Guid2Mac(device.Id);

            }

            if (!string.IsNullOrEmpty(device.Name) && device.Name.Length == 15 && device.Name.StartsWith("AP-"))
            {
                return device.Name.Substring(3, 4) + '-' + device.Name.Substring(7, 4) + '-' + device.Name.Substring(11, 4);
            }

            string[] address = new string[6];

            // tot stays 0 unless a matching record holds a non-zero byte, and a 0 total makes the
            // method return null.
            int tot = 0;
            foreach (var record in device.AdvertisementRecords)
            {
                if(record.Type == AdvertisementRecordType.ManufacturerSpecificData)
                {
                    if(record.Data.Length == 22 && record.Data[0] == 0x0A && record.Data[1] == 0x0A)
                    {
                        int address_i = 0;
                        for (int i = 2; i <= 7; i++)
                        {
                            tot = tot + record.Data[i];
                            address[address_i] = record.Data[i].ToString("X2");
                            address_i++;
                        }
                    }
                }
                string[] advert = new string[record.Data.Length];

                for (int i = 0; i < advert.Length; i++)
                {
                    advert[i] = record.Data[i].ToString("X2");
                }
            }

            if (tot > 0)
            {
                // Six hex pairs become three groups of four, for example 00 11 22 33 44 55 gives
                // "0011-2233-4455".
                return address[0] + address[1] + '-' + address[2] + address[3] + '-' + address[4] + address[5];
            }

            return null;
        }

        /// <summary>
        /// True for an empty map. Otherwise every device must be in range and not in ConnectionStop
        /// state. The empty check reads Globals.Ble.DevicesLogMap while the loop reads this
        /// instance's map, so the result assumes this controller is the one held in Globals.Ble.
        /// </summary>
        public bool AllDevicesFound()
        {
            if(Globals.Ble.DevicesLogMap.Count == 0)
            {
                return true;
            }

            foreach(DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if(!devicesLog.IsFoundInRange || devicesLog.GetConnectionState() == ConnectionState.ConnectionStop)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// False for an empty map. True as soon as one device is in range and not in ConnectionStop
        /// state.
        /// </summary>
        public bool AnyDeviceFound()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                return false;
            }

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.IsFoundInRange && devicesLog.GetConnectionState() != ConnectionState.ConnectionStop)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any in-range device reports Syncing, or when devices are still queued for
        /// sync. DeviceSyncEnd and DeviceSyncError use it to decide whether to move the queue on or
        /// finish.
        /// </summary>
        public bool AnyDeviceSyncing()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                return false;
            }

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.IsFoundInRange && devicesLog.APDevice.Syncing == true)
                {
                    return true;
                }
            }

            if (_deviceslogsToSync.Count > 0)
                return true;

            return false;
        }

        public bool AnyDeviceMeasuring()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                return false;
            }

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.IsFoundInRange && devicesLog.APDevice.Measuring == true)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Stricter than AllDevicesFound: every device must be ConnectionActive, not merely outside
        /// ConnectionStop.
        /// </summary>
        public bool AllDevicesConnected()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                return true;
            }

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if(!devicesLog.IsFoundInRange || devicesLog.GetConnectionState() != ConnectionState.ConnectionActive)
                {
                    return false;
                }
            }

            return true;
        }
        public bool AnyDeviceConnected()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                return false;
            }

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.IsFoundInRange && devicesLog.GetConnectionState() == ConnectionState.ConnectionActive)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For each in-range device that is not busy: connect, send the limits, then disconnect.
        /// Busy devices and failed connects are skipped without a retry.
        /// </summary>
        internal async Task SendMeasuresLimitsAsync(byte workoutId, Dictionary<byte, MeasuresLimits> subjectsLogWorkoutsMeasuresSettings)
        {
            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog != null && devicesLog.IsFoundInRange && ! devicesLog.APDevice.IsBleBusy)
                {
                    if (await devicesLog.APDevice.ConnectAsync())
                    {
                        await devicesLog.APDevice.SendMeasuresLimitsAsync(workoutId, subjectsLogWorkoutsMeasuresSettings);
                        await devicesLog.APDevice.DisconnectAsync();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false at once when Busy. Otherwise connects each available device and starts its
        /// measure, counting the successes. Zero successes raises MeasureError, any success raises
        /// MeasureStart. The returned value comes from AnyDeviceMeasuring, the devices' own
        /// Measuring flags, not from the count. This holds even after an exception passed to
        /// ManageException.
        /// </summary>
        public async Task<bool> MeasureStartAsync()
        {
            if(Busy)
            {
                return false;
            }

            try
            {

                int devicesStartedCount = 0;

                foreach (DevicesLog devicesLog in DevicesLogMap.Values)
                {
                    if (devicesLog.IsFoundInRange && !devicesLog.APDevice.IsBleBusy)
                    {
                        bool ok = await devicesLog.APDevice.ConnectAsync();
                        if (ok)
                        {
                            ok = await devicesLog.APDevice.MeasureStartAsync();
                        }

                        if (ok)
                        {
                            devicesStartedCount++;
                        }

                    }
                }
                if (devicesStartedCount == 0)
                {
                    SendBleEvent(BleEventType.MeasureError);
                    return AnyDeviceMeasuring();
                }
                SendBleEvent(BleEventType.MeasureStart);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
            return AnyDeviceMeasuring();
        }

        /// <summary>
        /// Stops only the devices flagged Measuring. MeasureEnd is raised even when none were.
        /// </summary>
        public async Task MeasureStopAsync()
        {
            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.IsFoundInRange && devicesLog.APDevice.Measuring)
                {
                    await devicesLog.APDevice.MeasureStopAsync();
                }
            }

            SendBleEvent(BleEventType.MeasureEnd);
        }

        /// <summary>
        /// Matches on CurrentSubjectslog.Id, so a device whose CurrentSubjectslog is null throws
        /// here.
        /// </summary>
        public List<DevicesLog> GetUserDevices(string subjectslogid)
        {
            List<DevicesLog> userDevices = new List<DevicesLog>();

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.CurrentSubjectslog.Id == subjectslogid)
                {
                    userDevices.Add(devicesLog);
                }
            }

            return userDevices;
        }
        public List<DevicesLog> GetUserDevices(Guid subjectslogid2)
        {
            List<DevicesLog> userDevices = new List<DevicesLog>();

            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                if (devicesLog.CurrentSubjectslogId2 == subjectslogid2)
                {
                    userDevices.Add(devicesLog);
                }
            }

            return userDevices;
        }

        public void SendInstantMessageSubjectslogid(string destSubjectslogid, InstantMessagePayload instantMessage)
        {
            List<DevicesLog> devices = GetUserDevices(destSubjectslogid);
            SendInstantMessageDevices(devices, instantMessage);
        }
        public void SendInstantMessageSubjectslogid2(Guid destSubjectslogid2, InstantMessagePayload instantMessage)
        {
           List<DevicesLog> devices = GetUserDevices(destSubjectslogid2);
            SendInstantMessageDevices(devices, instantMessage);
        }

        /// <summary>
        /// Devices out of range are skipped. SendNotificationAsync is not awaited, so the method
        /// returns before delivery and sees no failures.
        /// </summary>
        public void SendInstantMessageDevices(List<DevicesLog> devicesLogs, InstantMessagePayload instantMessage)
        {
            foreach(DevicesLog deviceLog in devicesLogs)
            {
                if (deviceLog.IsFoundInRange)
                {
                    deviceLog.APDevice.SendNotificationAsync(instantMessage.Icon, instantMessage.Message);
                }
            }
        }

        /// <summary>
        /// When Busy, it only logs the three busy flags and returns without an event. Otherwise it
        /// copies every registered device into the sync queue and starts with SyncNextDevice; the
        /// rest of the sync is driven by device events.
        /// </summary>
        public void SyncDevices()
        {
            Globals.Logger.Info("Start sync devices");

            if (Busy)
            {
                Globals.Logger.Info("Busy: Scanning=" + Adapter.IsScanning.ToString() + " - Syncing=" + AnyDeviceSyncing().ToString() + " - Measuring=" + AnyDeviceMeasuring().ToString());
                return;
            }

            SendBleEvent(BleEventType.DeviceSyncStart);

            _deviceslogsToSync.Clear();
            foreach (DevicesLog devicesLog in DevicesLogMap.Values)
            {
                _deviceslogsToSync.Add(devicesLog);
            }

            SyncNextDevice();
        }


        /// <summary>
        /// Takes the first queued device. If it is in range and not busy, asks it for workout logs
        /// and returns; the reply later arrives in OnDeviceData as SyncEnd or SyncError, which
        /// calls back here. Other devices are dropped and the method recurses. An empty queue
        /// raises DeviceSyncEnd. Example: queue [A out of range, B in range]: A is dropped, B is
        /// asked, and B's SyncEnd later finds nothing syncing and ends the sync.
        /// </summary>
        public void SyncNextDevice()
        {
            try
            {
                if (_deviceslogsToSync.Count == 0)
                {
                    SendBleEvent(BleEventType.DeviceSyncEnd);
                    return ;
                }

                var device = _deviceslogsToSync[0];
                _deviceslogsToSync.RemoveAt(0);

                Globals.Logger.Info("Ask Workouts logs device " + device.Id.ToString());

                if (device.IsFoundInRange && !device.APDevice.IsBleBusy)
                {
                    device.APDevice.AskWorkoutsLogs();
                    return;
                }
                SyncNextDevice();

                return;
                
            }
            catch (Exception e)
            {
                // On an exception the queue is left as it is, and only DeviceSyncError is raised.
                SendBleEvent(BleEventType.DeviceSyncError);
                Globals.Logger.Info("Eccezione sync " + e.Message);
                Globals.ManageException(e);
            }
        }

        /// <summary>
        /// Passes startProgress straight to the database's remote sync and returns its result.
        /// </summary>
        public async Task<bool> SyncRemote(double startProgress = 0)
        {
            return await _db.SyncRemote(startProgress);
        }
        public async Task<bool> InitRemote(double startProgress = 0)
        {
            return await _db.InitRemote(startProgress);
        }
        /// <summary>
        /// Saves the received workout logs, clears device storage from DateTime.Today minus one
        /// second, clears Syncing, and stores a MeasuresLog entry. Then it either continues the
        /// queue, or raises DeviceSyncEnd and starts a remote database sync. e.DeviceId must be in
        /// the map, or the lookups throw.
        /// </summary>
        private async Task DeviceSyncEnd(APDeviceEvent e)
        {
            await _db.SaveDeviceWorkoutsLogs((APDeviceWorkoutsMeasures)e.Data, e.DeviceId);

            // DateTime.Today is local midnight, so from is 23:59:59 of the previous day.
            DateTime from = DateTime.Today.AddSeconds(-1);
            await Globals.Ble.DevicesLogMap[e.DeviceId].APDevice.ClearStorageAsync(from);
            Globals.Ble.DevicesLogMap[e.DeviceId].APDevice.Syncing = false;

            MeasuresLog log = new MeasuresLog
            {
                DevicesId = e.DeviceId,
                MeasuresId = 114,
                SubjectslogId2 = DevicesLogMap[e.DeviceId].CurrentSubjectslogId2,
                TimeStampId = DateTime.UtcNow
            };
            await log.Create();

            if (AnyDeviceSyncing())
            {
                SyncNextDevice();
                return;
            }
            SendBleEvent(BleEventType.DeviceSyncEnd);
            _db.SyncRemote();
        }

        /// <summary>
        /// Continues or ends the sync the same way as DeviceSyncEnd, but saves no data, clears no
        /// storage and stores no MeasuresLog row.
        /// </summary>
        private void DeviceSyncError(APDeviceEvent e)
        {
            Globals.Ble.DevicesLogMap[e.DeviceId].APDevice.Syncing = false;
            if (AnyDeviceSyncing())
            {
                SyncNextDevice();
                return;
            }
            SendBleEvent(BleEventType.DeviceSyncEnd);
            _db.SyncRemote();
        }

        /// <summary>
        /// Sync progress bypasses SendBleEvent, so Device is null. e.Weight from 0 to 1 is mapped
        /// to 0.1 to 0.6: 0 gives 0.1, 0.5 gives 0.35, and 1 gives 0.6. SyncStart needs no action.
        /// </summary>
        private async void OnDeviceData(object sender, APDeviceEvent e)
        {
            switch (e.Type)
            {
                case APDeviceEventType.SyncProgress:
                    {
                        BleEvent?.Invoke(this, new BleEventArgs { Type = BleEventType.DeviceSyncProgress, Weight = 0.1 + 0.5*e.Weight });
                        return;
                    }
                case APDeviceEventType.SyncEnd:
                    {
                        await DeviceSyncEnd(e);
                        return;
                    }
                case APDeviceEventType.SyncError:
                    {
                        DeviceSyncError(e);
                        return;
                    }
                case APDeviceEventType.SyncStart:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Joins the active status phrases with ", ". The phrase about no connected device is added
        /// only when anyDeviceMessage is true. Returns an empty string when nothing applies.
        /// </summary>
        public string GetBusyMessage(bool anyDeviceMessage = false)
        {
            List<string> m = new List<string>();
            if (anyDeviceMessage && !AnyDeviceConnected())
            {
                m.Add("nessun device collegato");
            }
            if (Adapter.IsScanning)
            {
                m.Add("scansione in corso");
            }
            if (AnyDeviceMeasuring())
            {
                m.Add("misurazione in corso");
            }
            if (AnyDeviceSyncing())
            {
                m.Add("sincronizzazione in corso");
            }

            return string.Join(", ", m);
        }
    }
}
