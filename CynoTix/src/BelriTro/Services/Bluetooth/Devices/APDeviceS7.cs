/*
 * Drives a Bluetooth LE health device over one GATT service. Commands go out on the write
 * characteristic, and every reply arrives as a notification that ParseBleMessages dispatches by
 * reply code before writing the next queued command. Initialization chains the timestamp,
 * clock-set and version replies into InitDeviceEnd. History sync chains battery, activity count
 * and a queue of per-day block requests into a SyncEnd event carrying _syncData. Live measuring
 * uses an eight-step machine or a poll timer, workouts read advertisements, and firmware update
 * hands a downloaded package to a DFU installation. The sync data and both queues are static
 * fields, shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using CynoTix.Models.BelriTro;
using CynoTix.Services.AppConfig;
using CynoTix.Services.Bluetooth;
using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.Services;
using BelriTro.Services.Cloud;
using BelriTro.Services.Nordic;
using Laerdal.Dfu;
using Laerdal.Dfu.Enums;
using Laerdal.Dfu.EventArgs;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using Xamarin.Forms;
using CynoTix.assets.resources;
using Acr.UserDialogs;

namespace BelriTro.Services.Bluetooth.Devices
{
    /// <summary>
    /// Device ids 12, 13, 14, 15 and 16 come from GuessDeviceIdByVersion and are stored by
    /// SetDeviceVersion in Globals.Ble.DevicesLogMap[Device.Id]. The history request lists and the
    /// advertisement byte layouts both branch on that stored id.
    /// </summary>
    class APDeviceS7 : IAPDevice
    {

        /// <summary>
        /// Holds the history request most recently dequeued by AskNextWorkoutsLogMeasureLogs.
        /// AddMeasureToCurrentWorkout reads its WorkoutsLogId to tie each parsed value to that
        /// day's workout log, so it must be set before any history reply is parsed.
        /// </summary>
        private APDeviceSH09WorkoutMeasuresHour _currentWorkoutMeasureHour;
        /// <summary>
        /// Service list
        /// </summary>
        public static Guid SERVICE = new Guid("0000fff0-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Characteristic Write
        /// </summary>
        public static Guid CHARACTERISTIC_READ_WRITE = new Guid("0000fff1-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Characteristic Notify
        /// </summary>
        public static Guid CHARACTERISTIC_NOTIFY = new Guid("0000fff2-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Notify characteristic that BleMessageReceived is attached to. It is static, so the
        /// subscription is shared across instances.
        /// </summary>
        private static ICharacteristic _listeningSessionService = null;
        /// <summary>
        /// Filled by ParseActivityCountMessage with one entry per stored day, giving the device
        /// serial slot and the local start date. AskWorkoutsLogsMeasuresLogs reads it, and
        /// AskWorkoutsLogs recreates it at the start of each sync.
        /// </summary>
        private static List<SyncSerial> _syncingSerialNumbers;
        /// <summary>
        /// Collects the battery reading, the workout logs and every parsed measure of one sync. It
        /// is created in AskWorkoutsLogs and handed out as the data of the SyncEnd event.
        /// </summary>
        private static APDeviceWorkoutsMeasures _syncData;
        /// <summary>
        /// Queue length at the moment the queue was built, used as the denominator of the progress
        /// ratio.
        /// </summary>
        private int _queueWorkoutsLogsCount = 0;
        /// <summary>
        /// Pending history requests, one per command, serial slot and start hour. Each history
        /// reply dequeues and sends the next one.
        /// </summary>
        private static Queue<APDeviceSH09WorkoutMeasuresHour> _queueWorkoutsMeasuresHours;
        /// <summary>
        /// Commands waiting to be written one at a time by WriteQueue. ParseBleMessages drains one
        /// entry after every received notification, so queued commands go out paced by the device's
        /// replies.
        /// </summary>
        private static Queue<byte[]> _queueBLECommands = new Queue<byte[]>();
        public double SyncProgress = 0;
        /// <summary>
        /// Current state of the measure step machine. 0 means stopped, and reply handlers in step
        /// modes then ignore control replies; 1 to 8 select the step that SingleMeasureStep runs.
        /// </summary>
        private int _singleMeasureStepIndex;
        /// <summary>
        /// Counts failed attempts at the current step; HandleSingleMeasureValue compares it with
        /// _singleMeasureMaxCount.
        /// </summary>
        private int _singleMeasureLoopCount;
        /// <summary>
        /// Because the test is "greater than", a step gets a first try plus three retries before it
        /// is skipped: loop counts 1, 2 and 3 retry, and count 4 advances.
        /// </summary>
        private int _singleMeasureMaxCount = 3;
        /// <summary>
        /// Delay between retries of the same step, passed to Device.StartTimer.
        /// </summary>
        private int _singleMeasureTimerTimeout = 5; // seconds
        /// <summary>
        /// Measure that the next HR or BP control reply belongs to. The step methods and
        /// MeasureMonitorSingleStartAsync set it, and it also picks the stop and poll commands in
        /// monitor mode.
        /// </summary>
        private byte _singleMeasureCurrentMeasure;

        /// <summary>
        /// Cached characteristics. OnConnected clears them so they are looked up again on each new
        /// connection.
        /// </summary>
        private ICharacteristic _characteristicRW;
        private ICharacteristic _characteristicN;
        /// <summary>
        /// Poll timer used only in single-measure monitor mode.
        /// </summary>
        System.Timers.Timer _monitorTimer;

        public APDeviceS7() : base()
        {
        }

        /// <summary>
        /// Called once a connection is established. Dropping the cached characteristics forces both
        /// getters to fetch objects of the current connection before the notify subscription is
        /// renewed.
        /// </summary>
        async public override System.Threading.Tasks.Task OnConnected()
        {
            _characteristicN = null;
            _characteristicRW = null;
            await StartListenSessionServiceAsync();
        }

        /// <summary>
        /// Looks the characteristic up once per connection and returns the cached one afterwards;
        /// GetWriteCharacteristic does the same for the write characteristic.
        /// </summary>
        public async Task<ICharacteristic> GetNotifyCharacteristic()
        {
            if(_characteristicN == null)
            {
                _characteristicN = await GetCharacteristicAsync(SERVICE, CHARACTERISTIC_NOTIFY);
            }
            return _characteristicN;
        }

        public async Task<ICharacteristic> GetWriteCharacteristic()
        {
            if (_characteristicRW == null)
            {
                _characteristicRW = await GetCharacteristicAsync(SERVICE, CHARACTERISTIC_READ_WRITE);
            }
            return _characteristicRW;
        }

        /// <summary>
        /// Central failure path for sync. It clears Syncing, ends the current task, reports the
        /// exception and raises SyncError. Any exception raised while doing so is swallowed, so
        /// callers inside catch blocks never get a second exception.
        /// </summary>
        protected override async Task ManageSyncException(Exception ex)
        {
            try
            {
                Globals.Logger.Log($"SYNC Exception {ex.Message}", "sync");
                Syncing = false;
                EndCurrentTask();
                Globals.ManageException(ex, String.Empty);
                SendDeviceEvent(new APDeviceEvent
                {
                    Type = APDeviceEventType.SyncError,
                    DeviceId = Device.Id,
                    Exception = ex,
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Does no device work itself. It publishes through MessagingCenter with "sync-start" as
        /// the sender and "db" as the message, leaves any reaction to subscribers, and returns
        /// true.
        /// </summary>
        public override async Task<bool> PeriodicTask()
        {

            MessagingCenter.Send("sync-start", "db");
           
            return true;
        }

        public async Task<bool> StopListenSessionServiceAsync()
        {
            return false;
        }

        /// <summary>
        /// Subscribes BleMessageReceived to the notify characteristic and enables notifications;
        /// without this no reply reaches ParseBleMessages. It returns false after reporting the
        /// error when the device is not connected or any step throws.
        /// </summary>
        public async Task<bool> StartListenSessionServiceAsync()
        {
            try
            {
                if (!IsConnected)
                {
                    throw new Exception(Languages.unable_to_start_session_listen_for_device_not_connected);
                };

                _listeningSessionService = await GetNotifyCharacteristic();
                // Removing before adding keeps a single subscription when this runs again on
                // reconnect, so each notification is parsed once.
                _listeningSessionService.ValueUpdated -= BleMessageReceived;
                _listeningSessionService.ValueUpdated += BleMessageReceived;
                await _listeningSessionService.StartUpdatesAsync();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "StartListenSessionServiceASync");
            }
            return false;
        }

        /// <summary>
        /// Starts a history sync but only sends the first request. The battery reply triggers
        /// AskActivityCount, the count reply builds serial slots and calls
        /// AskWorkoutsLogsMeasuresLogs, and each history reply requests the next entry until
        /// SyncEnd. Being async void, it reports failures only through ManageSyncException.
        /// </summary>
        override public async void AskWorkoutsLogs()
        {
            try
            {
                Globals.Logger.Log("SYNC AskWorkoutsLog", "sync");
                // A busy link aborts the sync with a SyncError event rather than waiting.
                if (IsBleBusy)
                {
                    throw new Exception(Languages.request_in_progress);
                }
                Syncing = true;
                var result = await ConnectAsync();
                if (!result)
                {
                    throw new Exception(Languages.connection_error);
                }
                Globals.Logger.Log("SYNC Search WEIGHT", "sync");
                StartCheckTimer("sync");
                SendDeviceEvent(new APDeviceEvent
                {
                    Type = APDeviceEventType.SyncStart,
                    DeviceId = Device.Id
                });
                // Fresh result containers for this sync; reply handlers append to them until the
                // request queue empties.
                _syncData = new APDeviceWorkoutsMeasures
                {
                    MeasuresLogs = new List<MeasuresLog>(),
                    WorkoutsLogs = new List<WorkoutsLog>()
                };
                _syncingSerialNumbers = new List<SyncSerial>();

                Globals.Logger.Log($"SYNC Ask Activity Count", "sync");
                // Battery level is asked first, not the activity count; ParseBatteryLevelMessage
                // continues the chain with AskActivityCount.
                if (!await AskBatteryLevel())
                {
                    throw new Exception(Languages.unable_to_complete_AskActivityCount_request);
                }
                return;
            }
            catch (Exception ex)
            {
                await ManageSyncException(ex);
            }
        }

        /// <summary>
        /// Writes a single-byte request. The reply's first byte is this code plus 0x80 (0xB0),
        /// which ParseBleMessages routes to ParseBatteryLevelMessage.
        /// </summary>
        protected async Task<bool> AskBatteryLevel()
        {
            return await Write(new byte[] { 0x30 });
        }

        /// <summary>
        /// Its reply, 0x90 after the 0x80 offset, reaches ParseActivityCountMessage.
        /// </summary>
        protected async Task<bool> AskActivityCount()
        {
            byte[] data = new byte[] { 0x10 };
            return await Write(data);
        }

        /// <summary>
        /// Builds the history requests for every stored day and sends the first. Per day it queues
        /// 0x13 then 0x11 at hours 0, 6, 12 and 18. Ids 12, 14, 15 and 16 also get 0x17/0x18 pairs
        /// every 3 hours, plus 0x19/0x1A pairs when collectCaloriesFromQuarterMeasures holds. A
        /// complete past day on id 15 gives 4 + 4 + 16 + 16 = 40 requests. With no days the queue
        /// is empty and the next call ends the sync at once.
        /// </summary>
        public async Task AskWorkoutsLogsMeasuresLogs()
        {

            try
            {
                Globals.Logger.Log($"SYNC AskWorkoutsLogsMeasuresLogs", "sync");
                WorkoutsLog lastSyncedWorkoutsLog = await GetLastWorkoutsLogSyncedAsync();
                // With no earlier synced log, the lower bound is DateTime's minimum, so no day is
                // skipped.
                DateTime lastDate = lastSyncedWorkoutsLog != null ? lastSyncedWorkoutsLog.StartDate : new DateTime(0);

                DateTime currentTime = DateTime.Now;
                _queueWorkoutsMeasuresHours = new Queue<APDeviceSH09WorkoutMeasuresHour>();
                var firmwareId = Globals.Ble.DevicesLogMap[Device.Id].FirmwareId;
                // Firmware comparisons against fixed reference strings; only a result of 1 enables
                // the extra requests below.
                var v1 = DataFunctions.FirmwareComparator("20210205.S7.1.NX", firmwareId);
                var v2 = DataFunctions.FirmwareComparator("20210225.R7.1.NX", firmwareId);

                // True for ids 15 and 16, for 12 when v1 is 1, and for 14 when v2 is 1. It gates
                // the 0x19/0x1A requests, whose replies are parsed as temperature and blood
                // pressure streams.
                bool collectCaloriesFromQuarterMeasures = Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 15 ||
                                                          Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 16 ||
                                                          Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 15 /*S1/C2/S3 SHARES SAME FIRMWARE -> 15 */ ||
                                                          (Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 12  && v1 == 1) ||
                                                          (Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 14 && v2 == 1);

                Globals.Logger.Log($"SYNC FirmwareId = {firmwareId}", "sync") ;
                // Each day gets its own workout log, added to the sync result even when its
                // requests are skipped below.
                foreach (var serial in _syncingSerialNumbers)
                {
                    var workoutMeasure = CreateDeviceWorkoutsLog(serial.StartTime);
                    _syncData.WorkoutsLogs.Add(workoutMeasure);
                    // Days that start before the last synced workout log are skipped, unless
                    // SaveBleMessages is on, in which case every day is requested again.
                    if (!SaveBleMessages && workoutMeasure.StartDate < lastDate)
                    {
                        continue;
                    }
                    // Four 6-hour blocks per day, matching the six hours each 0x13 or 0x11 reply
                    // covers: six hourly step counts, or six words of four quarter-hour sleep
                    // stages. The byte counter reaches 24 and the loop ends. The break drops every
                    // block that starts after now.
                    for (byte hh = 0; hh < 24; hh = (byte)(hh + 6))
                    {
                        if (workoutMeasure.StartDate.AddHours(hh) > currentTime)
                        {
                            break;
                        }
                        _queueWorkoutsMeasuresHours.Enqueue(new APDeviceSH09WorkoutMeasuresHour
                        {
                            WorkoutsLogId = workoutMeasure.Id,
                            MeasureCommand = 0x13,
                            Hour = hh,
                            SerialNumber = serial.Serial,
                        });
                    }

                    for (byte hh = 0; hh < 24; hh = (byte)(hh + 6))
                    {
                        if (workoutMeasure.StartDate.AddHours(hh) > currentTime)
                        {
                            break;
                        }
                        _queueWorkoutsMeasuresHours.Enqueue(new APDeviceSH09WorkoutMeasuresHour
                        {
                            WorkoutsLogId = workoutMeasure.Id,
                            MeasureCommand = 0x11,
                            Hour = hh,
                            SerialNumber = serial.Serial,
                        });
                    }
                    // Ids 12, 14, 15 and 16 get the 3-hour streamed requests; any other id, such
                    // as 13 or 0, only gets the 0x13 and 0x11 requests.
                    if (Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 15 ||
                        Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 16 ||
                        Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 15 /*S1/C2/S3 SHARES SAME FIRMWARE -> 15 */ ||
                        Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 12 ||
                        Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 14)
                    {
                        // Eight 3-hour blocks, matching the twelve quarter-hour values (3 hours ×
                        // 4) that each 0x17 or 0x18 reply carries; both commands are queued
                        // together for each block.
                        for (byte hh = 0; hh < 24; hh = (byte)(hh + 3))
                        {
                            if (workoutMeasure.StartDate.AddHours(hh) > currentTime)
                            {
                                break;
                            }
                            _queueWorkoutsMeasuresHours.Enqueue(new APDeviceSH09WorkoutMeasuresHour
                            {
                                WorkoutsLogId = workoutMeasure.Id,
                                MeasureCommand = 0x17,
                                Hour = hh,
                                SerialNumber = serial.Serial,
                            });
                            _queueWorkoutsMeasuresHours.Enqueue(new APDeviceSH09WorkoutMeasuresHour
                            {
                                WorkoutsLogId = workoutMeasure.Id,
                                MeasureCommand = 0x18,
                                Hour = hh,
                                SerialNumber = serial.Serial,
                            });
                        }


                        // Same 3-hour grid for 0x19, parsed by ParseTempStreamingMessage, and
                        // 0x1A, parsed by ParseBPStreamingMessage as six half-hour pairs per
                        // block.
                        if (collectCaloriesFromQuarterMeasures)
                        {
                            for (byte hh = 0; hh < 24; hh = (byte)(hh + 3))
                            {
                                if (workoutMeasure.StartDate.AddHours(hh) > currentTime)
                                {
                                    break;
                                }
                                _queueWorkoutsMeasuresHours.Enqueue(new APDeviceSH09WorkoutMeasuresHour
                                {
                                    WorkoutsLogId = workoutMeasure.Id,
                                    MeasureCommand = 0x19,
                                    Hour = hh,
                                    SerialNumber = serial.Serial,
                                });
                                _queueWorkoutsMeasuresHours.Enqueue(new APDeviceSH09WorkoutMeasuresHour
                                {
                                    WorkoutsLogId = workoutMeasure.Id,
                                    MeasureCommand = 0x1a,
                                    Hour = hh,
                                    SerialNumber = serial.Serial,
                                });
                            }
                        }
                    }
                }
                // Saved once so progress can be computed as the queue shrinks.
                _queueWorkoutsLogsCount = _queueWorkoutsMeasuresHours.Count;
                await AskNextWorkoutsLogMeasureLogs();
            }
            catch (Exception ex)
            {
                await ManageSyncException(ex);
            }

        }

        private void FixSyncData()
        {
            if (Globals.Ble.DevicesLogMap[Device.Id].DevicesId != 15)
            {
                return;
            }
            Dictionary<DateTime, int> dontShowDistance = new Dictionary<DateTime, int>();
            foreach (var measureLog in _syncData.MeasuresLogs)
            {
                if (measureLog.MeasuresId == (byte)BelriTro.Models.Measure.DontShow)
                {
                    dontShowDistance.Add(measureLog.TimeStampId, 1);
                }
            }
            List<MeasuresLog> FixMeasures = new List<MeasuresLog>();
            foreach (var measureLog in _syncData.MeasuresLogs)
            {
                if (measureLog.MeasuresId == (byte)BelriTro.Models.Measure.DontShow ||
                    dontShowDistance.ContainsKey(measureLog.TimeStampId))
                {
                    FixMeasures.Add(measureLog);
                }
            }
            _syncData.MeasuresLogs = FixMeasures;
        }

        /// <summary>
        /// One step of the sync loop, called after each history reply. When the queue is empty it
        /// finishes the sync with a SyncEnd event carrying _syncData. Otherwise it reports
        /// progress, dequeues the next request into _currentWorkoutMeasureHour and writes it. A
        /// failed write ends the sync through ManageSyncException.
        /// </summary>
        private async Task AskNextWorkoutsLogMeasureLogs()
        {
            try
            {
                Globals.Logger.Log($"SYNC AskNextWorkoutsLogMeasureLogs {_queueWorkoutsMeasuresHours.Count}", "sync");
                // Also the exit for a sync with no stored days.
                if (_queueWorkoutsMeasuresHours.Count == 0)
                {
                    Globals.Logger.Log($"SYNC End measure", "sync");
                    Syncing = false;
                    EndCurrentTask();
                    SendDeviceEvent(new APDeviceEvent
                    {
                        Type = APDeviceEventType.SyncEnd,
                        DeviceId = Device.Id,
                        Data = _syncData
                    });
                    _currentTask = null;
                    return;
                }
                // Progress is computed before the dequeue and carried in the Weight field; 40
                // requests with 30 left gives (40 − 30) / 40 = 0.25.
                SendDeviceEvent(new APDeviceEvent
                {
                    Type = APDeviceEventType.SyncProgress,
                    Weight = ((double)(_queueWorkoutsLogsCount - _queueWorkoutsMeasuresHours.Count)) / (double)_queueWorkoutsLogsCount,
                    DeviceId = Device.Id
                });
                _currentWorkoutMeasureHour = _queueWorkoutsMeasuresHours.Dequeue();
                Globals.Logger.Log($"SYNC Ask {_currentWorkoutMeasureHour.MeasureCommand} SN {_currentWorkoutMeasureHour.SerialNumber} HH {_currentWorkoutMeasureHour.Hour}", "sync");
                // Three-byte request: command code, day serial slot, first hour of the block.
                byte[] command = new byte[]
                {
                _currentWorkoutMeasureHour.MeasureCommand,
                _currentWorkoutMeasureHour.SerialNumber,
                _currentWorkoutMeasureHour.Hour
                };
                if (!await Write(command))
                {
                    throw new Exception(Languages.error_requesting_sessions_to_device);
                }
                return;
            }
            catch (Exception ex)
            {
                await ManageSyncException(ex);
            }
        }

        /// <summary>
        /// Starts initialization and returns true once the timestamp request has been attempted.
        /// Initialized is set later, by SetDeviceVersion after the version reply or by an error
        /// path calling InitDeviceEnd. An already initialized device only re-broadcasts the
        /// init-end message, so waiters are released.
        /// </summary>
        override public async Task<bool> InitDeviceAsync()
        {

            try
            {
                if (Initialized)
                {
                    MessagingCenter.Send("device-init-end", "ble");
                    return true;
                }
                Initializing = true;

                Globals.Ble.SendDeviceEvent(BleEventType.DeviceInitializing, Device.Id);
                // Completes at once in this class, since SetProximityFlagAsync just returns true.
                await SetProximityFlagAsync(false);
                // Starts the chain: timestamp reply, then the optional clock set, then the version
                // request, then SetDeviceVersion.
                await AskTimestampAsync();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "InitDeviceAsync");
                InitDeviceEnd();
            }
            return false;
        }

        /// <summary>
        /// Handles the version reply. It decodes the bytes after the first as UTF-8, strips NUL
        /// padding, and picks the device id from the second dot-separated field, so text shaped
        /// "&lt;a&gt;.R7.&lt;b&gt;" gives 14. The reply must contain at least one dot. The id and
        /// full version are stored, persisted only when something changed, and then initialization
        /// ends.
        /// </summary>
        async Task SetDeviceVersion(byte[] versionBytes)
        {
            String versionResponse = System.Text.Encoding.UTF8.GetString(versionBytes, 1, versionBytes.Length - 1).Replace("\0", "");
            String[] versionArray = versionResponse.Split(new[] { '.' });
            var deviceIdByVersion = GuessDeviceIdByVersion(versionArray[1]);

            // Compared before overwriting; a missing or different firmware string, or a different
            // id, counts as a change.
            var deviceChanged = Globals.Ble.DevicesLogMap[Device.Id].DevicesId != deviceIdByVersion ||
                Globals.Ble.DevicesLogMap[Device.Id].FirmwareId == null ||
                !Globals.Ble.DevicesLogMap[Device.Id].FirmwareId.Equals(versionResponse);
            Globals.Ble.DevicesLogMap[Device.Id].DevicesId = deviceIdByVersion;
            Globals.Ble.DevicesLogMap[Device.Id].FirmwareId = versionResponse;

            // A device reporting the S7 name whose firmware compares as 0 or 1 against the
            // reference string is stored with id 14. It then follows the R7 advertisement layout
            // and the id-14 request rules.
            if (deviceIdByVersion == 12)
            {
                int result = DataFunctions.FirmwareComparator("20210205.S7.1.NX", versionResponse);

                if (result == 0 || result == 1)
                {
                    Globals.Ble.DevicesLogMap[Device.Id].DevicesId = 14;
                    deviceChanged = true;
                }
            }
            if (deviceChanged)
            {
                await Globals.Ble.DevicesLogMap[Device.Id].Update();
            }

            // Ends initialization even when no update is persisted.
            InitDeviceEnd();
        }

        /// <summary>
        /// Formats bytes 1 to 6 of the reply as hex, reverses their order and groups them in pairs,
        /// so bytes 11 22 33 44 55 66 become "6655-4433-2211". An all-zero address gives a null
        /// Data in the MacResult event.
        /// </summary>
        async Task ParseMacAsync(byte[] bytes)
        {
            String[] mac_bytes = new String[6];
            String mac = null;
            int sum = 0;
            int mh = 0;
            for (int i = 1; i < 7; i++)
            {
                sum += bytes[i];
                mac_bytes[mh++] = bytes[i].ToString("X2");
            }
            if (sum > 0)
            {
                mac = mac_bytes[5] + mac_bytes[4] + "-" + mac_bytes[3] + mac_bytes[2] + "-" + mac_bytes[1] + mac_bytes[0];
            }
            SendDeviceEvent(new APDeviceEvent
            {
                Type = APDeviceEventType.MacResult,
                DeviceId = Device.Id,
                Data = mac,
            });
        }

        /// <summary>
        /// Final step of every init path, success or failure. It flags the device initialized,
        /// clears Initializing, and notifies both the BLE event stream and MessagingCenter
        /// listeners.
        /// </summary>
        void InitDeviceEnd()
        {
            Initialized = true;
            Initializing = false;
            Globals.Ble.SendDeviceEvent(BleEventType.DeviceInitialized, Device.Id);
            MessagingCenter.Send("device-init-end", "ble");
        }

        /// <summary>
        /// First init request; its reply is routed to ParseTimestampMessageAsync. On a write
        /// exception initialization is ended, so Initializing does not stay set.
        /// </summary>
        async Task AskTimestampAsync()
        {
            try
            {
                byte[] data = new byte[] { 0x05 };
                await Write(data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "AskDeviceVersionAsync");
                InitDeviceEnd();
            }
        }

        /// <summary>
        /// Connects and requests the address. The answer arrives later as a MacResult event from
        /// ParseMacAsync, not as a return value.
        /// </summary>
        public async Task AskMacAsync()
        {
            try
            {
                await ConnectAsync();               
                byte[] data = new byte[] { 0x08 };
                await Write(data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "AskMacAsync");
            }
        }
        /// <summary>
        /// Compares the device clock with local time, reading bytes 1 and 2 as century and year,
        /// then month, day, hour, minute and second. A gap of more than 60 seconds queues the
        /// clock-set commands. The version request is always queued, then the first queued command
        /// is written; the rest go out as replies arrive.
        /// </summary>
        async Task ParseTimestampMessageAsync(byte[] messages)
        {
            try
            {
                DateTime currentTimestamp = DateTime.Now;
                // Invalid date bytes make the constructor throw, which ends initialization through
                // the catch.
                var deviceTimestamp = new DateTime(((int)messages[1]) * 100 + (int)messages[2], (int)messages[3], (int)messages[4], (int)messages[5], (int)messages[6], (int)messages[7]);
                var totalSeconds = Math.Abs((deviceTimestamp - currentTimestamp).TotalSeconds);
                if (totalSeconds > 60d)
                {
                    await EnqueueTimestampAsync();
                }
                // Queued after the clock commands, so the version reply, which finishes
                // initialization, comes last.
                await EnqueueDeviceVersionAsync();
                await WriteQueue();

            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "AskDeviceVersionAsync");
                InitDeviceEnd();
            }
        }
        /// <summary>
        /// Queues, but does not write, the clock-set command. It splits local time into century,
        /// year of century, month, day, hour, minute and second, adds two fixed trailing bytes, and
        /// then queues a second command 0x0D 0x00.
        /// </summary>
        async Task EnqueueTimestampAsync()
        {
            var now = DateTime.Now;
            byte[] command = new byte[]
            {
                0x01,
                (byte) Math.Floor(now.Year / 100d),
                (byte)(now.Year % 100),
                (byte)now.Month,
                (byte)now.Day,
                (byte) now.Hour,
                (byte) now.Minute,
                (byte) now.Second,
                0x07,
                0x17
            };
            _queueBLECommands.Enqueue(command);
            command = new byte[]
            {
                0x0d, 0
            };
            _queueBLECommands.Enqueue(command);
            return;
        }

        /// <summary>
        /// Writes [0x57, 0, systolic, diastolic] directly, bypassing the queue. The casts keep only
        /// the low 8 bits, so a value above 255 wraps: 300 becomes 44. The outcome arrives later as
        /// a 0x57 control reply with byte 1 equal to 0, handled by CalibrationEnd.
        /// </summary>
        public override async Task<bool> StartCalibratePlethysmographAsync(short systolic, short diastolic)
        {
            try
            {
                byte[] command = new byte[] { 0x57, 0, (byte)systolic, (byte)diastolic };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, command);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "CalibratePlethysmographAsync");
            };
            return false;
        }
        /// <summary>
        /// Byte 2 of the reply decides the result: 0 means success, anything else an error.
        /// </summary>
        async Task CalibrationEnd(byte[] messages)
        {
            SendDeviceEvent(new APDeviceEvent
            {
                Type = messages[2] == 0x0 ? APDeviceEventType.CalibrationBPSuccess : APDeviceEventType.CalibrationBPError,
                DeviceId = Device.Id,
            });
        }

        /// <summary>
        /// Stops monitor mode. It resets the step index, stops the poll timer, queues the stop
        /// command for the current measure and writes the queue head. HR and BP get 0x56 0x01,
        /// saturation gets 0x56 0x06, and temperature gets none. It returns true at once when
        /// nothing is being measured.
        /// </summary>
        override public async Task<bool> MeasureMonitorStopAsync()
        {
            if (!Measuring)
            {
                return true;
            };
            _singleMeasureStepIndex = 0;
            Measuring = false;
            try
            {
                
                _monitorTimer?.Stop();
                switch (_singleMeasureCurrentMeasure)
                {
                    case (byte)Measure.HR:
                    case (byte)Measure.BP:
                        _queueBLECommands.Enqueue(new byte[] { 0x56, 0x01 });
                        break;
                    case (byte)Measure.Saturation:
                        _queueBLECommands.Enqueue(new byte[] { 0x56, 0x06 });
                        break;
                };

                await WriteQueue();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                Measuring = false;
                return false;
            }
        }
        /// <summary>
        /// Runs on a timer thread every second in monitor mode. It queues the poll command for the
        /// current measure, then writes the queue head without awaiting it.
        /// </summary>
        private void OnMonitorTimerEventHandler(object sender, ElapsedEventArgs e)
        {
            switch (_singleMeasureCurrentMeasure)
            {
                case (byte)Measure.Temperature:
                    _queueBLECommands.Enqueue(new byte[] { 0x3F, 0x01, 0x01 });
                    break;
                case (byte)Measure.HR:
                    _queueBLECommands.Enqueue(new byte[] { 0x56, 0x02 });
                    break;
                case (byte)Measure.BP:
                    _queueBLECommands.Enqueue(new byte[] { 0x57, 0x01 });
                    break;
                case (byte)Measure.Saturation:
                    _queueBLECommands.Enqueue(new byte[] { 0x56, 0x02 });
                    break;
            }
            WriteQueue();
        }

        /// <summary>
        /// A non-zero id starts single-measure monitor mode; 0 runs the step machine in continuous
        /// mode.
        /// </summary>
        override public async Task<bool> MeasureMonitorStartAsync(byte measureId)
        {
            if (measureId > 0)
            {
                return await MeasureMonitorSingleStartAsync(measureId);
            }
            return await MeasureMonitorMultipleStartAsync();
        }

        /// <summary>
        /// Mode flag set by the start methods. 1 is monitor mode with a poll timer, 2 is one pass
        /// through the step machine ending with MeasureEnd, and 3 repeats the step machine from
        /// step 1 until stopped. Reply handlers use "greater than 1" to mean either step-machine
        /// mode.
        /// </summary>
        int measureType;

        /// <summary>
        /// Continuous mode: runs steps 1 to 8 and starts again at 1 until MeasureStopAsync clears
        /// Measuring and sets the step index to 0.
        /// </summary>
        public async Task<bool> MeasureMonitorMultipleStartAsync()
        {
            Measuring = true;
            measureType = 3;
            try
            {
                if (!(await ConnectAsync()))
                {
                    Measuring = false;
                    return false;
                }
                // Starts at _singleMeasureStepIndex + 1, which is step 1 only when the index is 0,
                // either from a previous stop or as the field's initial value.
                await SingleMeasureNextStep();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                Measuring = false;
                return false;
            };
        }
        /// <summary>
        /// Monitor mode for one measure. It sends the start command for HR or BP (0x56 0x00) or for
        /// saturation (0x56 0x05), then polls every 1000 ms through OnMonitorTimerEventHandler.
        /// Replies bypass the step machine, since measureType is 1.
        /// </summary>
        public async Task<bool> MeasureMonitorSingleStartAsync(byte measureId)
        {
            Measuring = true;
            measureType = 1;
            try
            {
                if (!(await ConnectAsync()))
                {
                    Measuring = false;
                    return false;
                }
                Measuring = true;
                _singleMeasureCurrentMeasure = measureId;
                switch (_singleMeasureCurrentMeasure)
                {
                    case (byte)Measure.HR:
                    case (byte)Measure.BP:
                        _queueBLECommands.Enqueue(new byte[] { 0x56, 0x00 });
                        break;
                    case (byte)Measure.Saturation:
                        _queueBLECommands.Enqueue(new byte[] { 0x56, 0x05 });
                        break;
                };
                await WriteQueue();
                // A new timer is created on each start, with the handler attached to it.
                _monitorTimer = new System.Timers.Timer();
                _monitorTimer.Elapsed += OnMonitorTimerEventHandler;
                _monitorTimer.Interval = 1000;
                _monitorTimer.Enabled = true;
                _monitorTimer.Start();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                Measuring = false;
                return false;
            }
        }

        /// <summary>
        /// One pass through all eight steps, then MeasureEnd; the step index must be 0 for the pass
        /// to begin at step 1.
        /// </summary>
        async public override Task<bool> MeasureStartAsync()
        {
            Measuring = true;
            measureType = 2;
            try
            {
                bool isConnected = await ConnectAsync();
                if (!isConnected)
                {
                    Measuring = false;
                    return false;
                }
                await SingleMeasureNextStep();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                Measuring = false;
                return false;
            }
        }

        /// <summary>
        /// Decides how the step machine goes on after a reply. It is ignored when stopped (index
        /// 0), and a positive value moves to the next step. Otherwise the same step is retried
        /// after _singleMeasureTimerTimeout seconds, until the loop count passes
        /// _singleMeasureMaxCount and the step is skipped.
        /// </summary>
        private async Task HandleSingleMeasureValue(double measureValue)
        {
            if (_singleMeasureStepIndex == 0)
            {
                return;
            }
            if (measureValue > 0)
            {
                await SingleMeasureNextStep();
                return;
            }
            _singleMeasureLoopCount++;
            if (_singleMeasureLoopCount > _singleMeasureMaxCount)
            {
                await SingleMeasureNextStep();
                return;
            }
            // Returning false makes the Xamarin.Forms timer fire once; the check drops the retry
            // if measuring stopped in the meantime.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(_singleMeasureTimerTimeout), () =>
            {
                if (!Measuring)
                {
                    return false;
                };
                _ = SingleMeasureSameStep();
                return false;
            });
        }
        private async Task SingleMeasureSameStep()
        {
            await SingleMeasureStep(_singleMeasureStepIndex, false);
        }
        private async Task SingleMeasureNextStep()
        {
            await SingleMeasureStep(_singleMeasureStepIndex + 1);
            return;
        }
        /// <summary>
        /// Runs one step and records it as current. Past step 8, mode 3 wraps to step 1 with a
        /// fresh loop count, while other modes raise MeasureEnd. Measuring steps (1, 3, 4, 7) reset
        /// the loop count only when entered fresh, not on retries. LED steps (2, 5, 6, 8) advance
        /// when their control reply reaches ParseHRControlMessage. A failed write raises
        /// MeasureError and leaves the index unchanged.
        /// </summary>
        async private Task SingleMeasureStep(int stepIndex, bool resetLoopCount = true)
        {
            _singleMeasureStepIndex = stepIndex;
            if (_singleMeasureStepIndex > 8)
            {
                if (measureType == 3)
                {
                    resetLoopCount = true;
                    _singleMeasureStepIndex = 1;
                }
                else
                {
                    SendDeviceEvent(new APDeviceEvent
                    {
                        Type = APDeviceEventType.MeasureEnd
                    });
                    return;
                }
            }

            bool result;
            switch (_singleMeasureStepIndex)
            {
                case 1:
                    if (resetLoopCount)
                    {
                        _singleMeasureLoopCount = 0;
                    }
                    result = await SingleMeasureAskTemperature();
                    break;
                case 2:
                    result = await SingleMeasureTurnOnGreenLed();
                    break;
                case 3:
                    if (resetLoopCount)
                    {
                        _singleMeasureLoopCount = 0;
                    }
                    result = await SingleMeasureAskHR();
                    break;
                case 4:
                    if (resetLoopCount)
                    {
                        _singleMeasureLoopCount = 0;
                    }
                    result = await SingleMeasureAskBP();
                    break;
                case 5:
                    result = await SingleMeasureTurnOffGreenLed();
                    break;
                case 6:
                    result = await SingleMeasureTurnOnRedLed();
                    break;
                case 7:
                    if (resetLoopCount)
                    {
                        _singleMeasureLoopCount = 0;
                    }
                    result = await SingleMeasureAskSat();
                    break;
                case 8:
                    result = await SingleMeasureTurnOffRedLed();
                    break;
                default:
                    result = false;
                    break;
            }
            if (!result)
            {
                SendDeviceEvent(new APDeviceEvent
                {
                    Type = APDeviceEventType.MeasureError
                });
                return;
            }
        }

        /// <summary>
        /// Sets the current measure to temperature and writes 0x3F 0x01 0x01 directly; the reply
        /// goes to ParseTempMeasureMessage. The other step methods follow the same pattern with
        /// their own command bytes, and only the measuring ones change
        /// _singleMeasureCurrentMeasure.
        /// </summary>
        private async Task<bool> SingleMeasureAskTemperature()
        {
            try
            {
                _singleMeasureCurrentMeasure = (byte)Measure.Temperature;
                byte[] data = new byte[] { 0x3F, 0x01, 0x01 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        private async Task<bool> SingleMeasureTurnOnGreenLed()
        {
            try
            {
                byte[] data = new byte[] { 0x56, 0x00 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        /// <summary>
        /// HR and saturation are both asked with 0x56 0x02 (see SingleMeasureAskSat). The reply is
        /// told apart only by _singleMeasureCurrentMeasure, which selects byte 2 or byte 3 in
        /// ParseHRControlMessage.
        /// </summary>
        private async Task<bool> SingleMeasureAskHR()
        {
            try
            {
                _singleMeasureCurrentMeasure = (byte)Measure.HR;
                byte[] data = new byte[] { 0x56, 0x02 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        private async Task<bool> SingleMeasureAskBP()
        {
            try
            {
                _singleMeasureCurrentMeasure = (byte)Measure.BP;
                byte[] data = new byte[] { 0x57, 0x01 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        private async Task<bool> SingleMeasureTurnOffGreenLed()
        {
            try
            {
                byte[] data = new byte[] { 0x56, 0x01 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        private async Task<bool> SingleMeasureTurnOnRedLed()
        {
            try
            {
                byte[] data = new byte[] { 0x56, 0x05 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        private async Task<bool> SingleMeasureAskSat()
        {
            try
            {
                _singleMeasureCurrentMeasure = (byte)Measure.Saturation;
                byte[] data = new byte[] { 0x56, 0x02 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }
        private async Task<bool> SingleMeasureTurnOffRedLed()
        {
            try
            {
                byte[] data = new byte[] { 0x56, 0x06 };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "Single Measure Loop");
                return false;
            };
        }

        /// <summary>
        /// Stops the step machine by resetting the index to 0 and clearing Measuring. No command is
        /// sent to the device; pending retries and late replies are dropped by the checks on those
        /// two values.
        /// </summary>
        async public override Task<bool> MeasureStopAsync()
        {
            _singleMeasureStepIndex = 0;
            Measuring = false;
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Workout mode reads vitals from advertisements instead of notifications. It subscribes
        /// Adapter_DeviceAdvertised and starts an advertisement scan, and WorkoutStopAsync undoes
        /// both.
        /// </summary>
        async public override Task<bool> WorkoutStartAsync(Byte workoutId)
        {
            Measuring = true;
            try
            {
                var timestamp = DateTime.UtcNow;
                Globals.Ble.Adapter.DeviceAdvertised += Adapter_DeviceAdvertised;
                Globals.Ble.StartScanForAdvertise();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                Measuring = false;
                return false;
            };

        }

        async public override Task<bool> WorkoutStopAsync(Byte workoutId)
        {
            Measuring = false;
            try
            {
                Globals.Ble.Adapter.DeviceAdvertised -= Adapter_DeviceAdvertised;
                await Globals.Ble.StopScan();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                return false;
            }
        }

        /// <summary>
        /// Sends a text notification with a rolling id read from app config; id + 1 is stored for
        /// the next call. An empty message sends the 4-byte packet [32, id, 1, type]. Other text is
        /// cut into at most three 8-character chunks, each sent as a 20-byte packet carrying the
        /// remaining-chunk count (3, 2, 1). After the first failed write no further chunk is
        /// written, so the result is true only when every write succeeded.
        /// </summary>
        public override async Task<bool> SendNotificationAsync(byte type, string message)
        {
            var lastNotificationIndex = await Globals.AppConfig.GetValue<byte>("lastS7NotificationIndex");
            await Globals.AppConfig.SetValue("lastS7NotificationIndex", (lastNotificationIndex + 1).ToString());
            if (string.IsNullOrEmpty(message))
            {
                var data = new byte[] { 32, lastNotificationIndex, 1, type };
                var characteristicNotify = await GetWriteCharacteristic();
                return await WriteDataAsync(characteristicNotify, data);
            }

            var valid = true;
            byte count = GetNotificationLineCount(message);

            for (byte i = 0; i < count; i++)
            {

                // Chunk i starts at i × 8 and the last may be shorter; a 19-character message
                // gives chunks of 8, 8 and 3.
                var length = (message.Length - (i * 8));
                var s = message.Substring(i * 8, Math.Min(8, length));

                // Passes count − i, so the chunk numbers count down to 1 on the last packet.
                var data = GetNotificationMessage((byte)(count - i), type, lastNotificationIndex, s);
                if (valid)
                {
                    var characteristicNotify = await GetWriteCharacteristic();
                    valid = await WriteDataAsync(characteristicNotify, data);
                }
                // Fixed 200 ms pause between packets. Thread.Sleep blocks the calling thread for
                // that time, even after a failed write.
                Thread.Sleep(200);
            }
            return valid;
        }
        /// <summary>
        /// Number of 8-character packets, capped at 3. 19 characters give ceil(19 / 8) = 3, and any
        /// text of 24 characters or more also gives 3, so characters after the 24th are not sent.
        /// </summary>
        private byte GetNotificationLineCount(string message)
        {
            byte result;
            if (message.Length >= 24)
            {
                result = 3;
            }
            else
            {
                result = (byte)Math.Ceiling(message.Length / 8d);
            }
            return result;
        }
        /// <summary>
        /// Builds one 20-byte packet: header bytes 0x20, id, count and type, then each character as
        /// two bytes. That fits exactly 8 characters, since 4 + 8 × 2 = 20, and unused tail bytes
        /// are zero.
        /// </summary>
        private byte[] GetNotificationMessage(byte count, byte type, byte id, string message)
        {
            /*
            START|ID|COUNT|TYPE|REGULAR TEXT|TEXT|…|CLOSE|NOTIFICATION
            0x20|#ID|NUMBER|0x01|24 HEX|09 HEX|…|0x00|0x00
            */
            var result = new byte[20];

            result[0] = 32;
            result[1] = id;
            result[2] = count;
            result[3] = type;
            for (var i = 0; i < message.Length; i++)
            {
                var c = CharToByte(message[i]);
                result[4 + (2 * i)] = c[0];
                result[5 + (2 * i)] = c[1];
            }
            if(message.Length < 8)
            {
                for (var i = (4 + (message.Length * 2)); i < result.Length; i++)
                {
                    result[i] = 0;
                }
            }
            return result;
        }
        /// <summary>
        /// Splits a UTF-16 code unit high byte first, so 'A' (0x0041) becomes 0x00, 0x41.
        /// </summary>
        private byte[] CharToByte(char c)
        {
            // UTF 16
            return new byte[] {
                (byte)((c & 0xFF00) >> 8),
                (byte) (c & 0xFF)
            };
        }



        /// <summary>
        /// Called for every advertisement seen while the workout scan runs. Only
        /// manufacturer-specific records (AD type 0xFF) exactly 22 bytes long are parsed. Each
        /// parsed record yields HR, saturation, blood pressure and temperature measures stamped at
        /// reception.
        /// </summary>
        private void Adapter_DeviceAdvertised(object sender, DeviceEventArgs e)
        {
            if (!Measuring)
            {
                return;
            }
            foreach (var ar in e.Device.AdvertisementRecords)
            {
                String[] advertiseData = new String[ar.Data.Length];
                for (int i = 0; i < ar.Data.Length; i++)
                {
                    advertiseData[i] = ar.Data[i].ToString("X2");
                }

                if ((int)ar.Type == 0xff && ar.Data.Length == 22)
                {
                    var adLog = ParseAdvertise(ar.Data);
                    if (adLog != null)
                    {
                        SendMeasure((byte)BelriTro.Models.Measure.HR, adLog.HeartRate, adLog.Timestamp);
                        SendMeasure((byte)BelriTro.Models.Measure.Saturation, adLog.Saturation, adLog.Timestamp);
                        SendMeasure((byte)BelriTro.Models.Measure.BP, adLog.BloodPressureSysolic, adLog.Timestamp, adLog.BloodPressureDiastolic);
                        SendMeasure((byte)BelriTro.Models.Measure.Temp, adLog.Temperature, adLog.Timestamp);
                    }
                }

            }
        }

        /// <summary>
        /// Chooses the byte layout by device id: 12 uses ParseAdvertiseS7, 14 uses
        /// ParseAdvertiseR7, and 15 and 16 use ParseAdvertiseS1. Every other id, including 13 and
        /// the unknown 0, uses ParseAdvertiseI7.
        /// </summary>
        public override AdvertiseLog ParseAdvertise(byte[] advertiseData)
        {
            if (Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 12)
            {
                return ParseAdvertiseS7(advertiseData);
            }
            if (Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 14)
            {
                return ParseAdvertiseR7(advertiseData);
            }
            if (Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 15 ||
                Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 16 ||
                Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 15)
            {
                return ParseAdvertiseS1(advertiseData);
            }
            return ParseAdvertiseI7(advertiseData);
        }

        /// <summary>
        /// Reads fixed offsets into the 22-byte payload. Bytes 2 to 7 become the near-device
        /// address, and HRV is big-endian from bytes 20 and 21, so 0x01, 0x2C gives 300. It differs
        /// from the I7 and R7 layouts only in taking saturation from byte 16 instead of 18.
        /// </summary>
        private AdvertiseLog ParseAdvertiseS7(byte[] advertiseData)
        {
            return new AdvertiseLog
            {
                HeartRate = advertiseData[8],
                BatteryLevel = advertiseData[11],
                BloodPressureSysolic = advertiseData[12],
                BloodPressureDiastolic = advertiseData[13],
                Temperature = ParseTemperature(advertiseData[14], advertiseData[15]),
                NearDeviceMac = new PhysicalAddress(DataFunctions.SubArray(advertiseData, 2, 6)),
                Saturation = advertiseData[16],
                StressLevel = advertiseData[19],
                RespiratoryRate = advertiseData[17],
                HeartRateVariability = (short)((advertiseData[20] * 0x100) + advertiseData[21]),
                Timestamp = DateTime.UtcNow
            }; ;
        }

        /// <summary>
        /// Returns null when byte 1 is 2, and the caller skips null. Otherwise it maps a different
        /// set of offsets and sets no near-device address.
        /// </summary>
        private AdvertiseLog ParseAdvertiseS1(byte[] advertiseData)
        {
            if (advertiseData[1] == 2)
            {
                // It's a OAD report, not supported
                return null;
            }
            String[] tmp = new String[advertiseData.Length];
            for (int i = 0; i < advertiseData.Length; i++)
            {
                tmp[i] = advertiseData[i].ToString();
            }
            return new AdvertiseLog
            {
                HeartRate = advertiseData[18],
                BatteryLevel = advertiseData[20],
                BloodPressureSysolic = advertiseData[8],
                BloodPressureDiastolic = advertiseData[9],
                Temperature = ParseTemperature(advertiseData[16], advertiseData[17]),
                Saturation = advertiseData[2],
                StressLevel = advertiseData[3],
                RespiratoryRate = advertiseData[17],
                HeartRateVariability = (short)((advertiseData[5] * 0x100) + advertiseData[6]),
                Timestamp = DateTime.UtcNow
            }; ;
        }

        /// <summary>
        /// Uses the same offsets as ParseAdvertiseR7.
        /// </summary>
        private AdvertiseLog ParseAdvertiseI7(byte[] advertiseData)
        {
            return new AdvertiseLog
            {
                HeartRate = advertiseData[8],
                BatteryLevel = advertiseData[11],
                BloodPressureSysolic = advertiseData[12],
                BloodPressureDiastolic = advertiseData[13],
                Temperature = ParseTemperature(advertiseData[14], advertiseData[15]),
                NearDeviceMac = new PhysicalAddress(DataFunctions.SubArray(advertiseData, 2, 6)),
                Saturation = advertiseData[18],
                StressLevel = advertiseData[19],
                HeartRateVariability = (short)((advertiseData[20] * 0x100) + advertiseData[21]),
                RespiratoryRate = advertiseData[17],
                Timestamp = DateTime.UtcNow
            }; ;
        }

        private AdvertiseLog ParseAdvertiseR7(byte[] advertiseData)
        {
            return new AdvertiseLog
            {
                HeartRate = advertiseData[8],
                BatteryLevel = advertiseData[11],
                BloodPressureSysolic = advertiseData[12],
                BloodPressureDiastolic = advertiseData[13],
                Temperature = ParseTemperature(advertiseData[14], advertiseData[15]),
                NearDeviceMac = new PhysicalAddress(DataFunctions.SubArray(advertiseData, 2, 6)),
                Saturation = advertiseData[18],
                StressLevel = advertiseData[19],
                HeartRateVariability = (short)((advertiseData[20] * 0x100) + advertiseData[21]),
                RespiratoryRate = advertiseData[17],
                Timestamp = DateTime.UtcNow
            }; ;
        }

        /// <summary>
        /// Combines two bytes big-endian into hundredths of a degree, rounds to one decimal and
        /// adds 0.5, so 0x0E, 0x42 gives 3650, then 36.5, then 37.0. A combined value of 0 or of
        /// 5000 and up returns 0. That fails the range check in ParseTempMeasureMessage and counts
        /// as a failed attempt in the step machine.
        /// </summary>
        private double ParseTemperature(byte byteHi, byte byteLo)
        {
            var byteTemp = byteHi * 0x100 + byteLo;
            if (byteTemp <= 0 || byteTemp >= 5000)
            {
                return 0;
            }
            return (Math.Round((double)byteTemp / 100, 1)) + 0.5;
        }

        /// <summary>
        /// Entry point for every notification. It resets _currentWriteTime, appends the raw bytes
        /// to BleMessages as an "R;&lt;characteristic id&gt;;&lt;bytes&gt;" line when
        /// SaveBleMessages is on, and parses them.
        /// </summary>
        private void BleMessageReceived(object sender, CharacteristicUpdatedEventArgs args)
        {
            _currentWriteTime = null;
            var bytes = args.Characteristic.Value;
            if (SaveBleMessages)
            {
                BleMessages = $"{BleMessages}R;{args.Characteristic.Id}{";"}{string.Join(" ", bytes)}\r\n";
            }
            ParseBleMessages(bytes);

        }

        /// <summary>
        /// Dispatches a reply on its code: the first byte minus 0x80 with byte wrap-around, so 0xD7
        /// gives 0x57 and 0x93 gives 0x13. History replies (0x11, 0x13 and 0x17 to 0x1A) are parsed
        /// and then request the next history entry. After the switch, the head of _queueBLECommands
        /// is written for every reply, recognised or not; this drains commands queued by the init
        /// and monitor code. Async handlers are started without being awaited.
        /// </summary>
        public void ParseBleMessages(byte[] messages)
        {
            String[] tmp = new String[messages.Length];
            for (int i = 0; i < messages.Length; i++)
            {
                tmp[i] = messages[i].ToString("X2");
            }

            Globals.Logger.Log($"BLE READ [{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}] (0x) {string.Join("-", tmp)}","sync");
            var regularCommand = (byte)(messages[0] - 0x80);
            switch (regularCommand)
            {
                // DATI LIVE

                case 0x57: // BLOOD PRESSURE START STOP
                    ParseBPControlMessage(messages);
                    break;
                case 0x56: // HEART RATE START STOP
                    ParseHRControlMessage(messages);
                    break;
                case 0x70: // DEVICE VERSION
                    SetDeviceVersion(messages);
                    break;
                case 0x08: // DEVICE MAC
                    ParseMacAsync(messages);
                    break;
                case 0x3F: // TEMPERATURE
                    ParseTempMeasureMessage(messages);
                    break;

                // SINCRONIZZAZIONE
                case 0x05: // TIMESTAMP
                    ParseTimestampMessageAsync(messages);
                    break;
                case 0x30: // BATTERY
                    ParseBatteryLevelMessage(messages);
                    break;
                case 0x10: // ACTIVITY COUNT
                    ParseActivityCountMessage(messages);
                    break;
                case 0x11: // | ex.Msg: [HH | YYYY | MM | DD | 05 | 1A]
                    ParseActivitySleepMessage(messages);
                    this.AskNextWorkoutsLogMeasureLogs();
                    break;
                case 0x13: // | ex.Msg: [HH | YYYY | MM | DD | HH | {Count 6 HEX 00 00} ]
                    ParseActivityStepsMessage(messages);
                    this.AskNextWorkoutsLogMeasureLogs();
                    break;
                case 0x17: // | ex.Msg: [HH | YYYY | MM | DD | 00 | { Count 4 DEC - } ]
                    ParseHRStreamingMessage(messages);
                    this.AskNextWorkoutsLogMeasureLogs();
                    break;
                case 0x18: // | ex.Msg: [HH | YYYY | MM | DD | 00 | { Count 4 DEC - } ]
                    ParseSPO2StreamingMessage(messages);
                    this.AskNextWorkoutsLogMeasureLogs();
                    break;
                case 0x19:
                    ParseTempStreamingMessage(messages);
                    this.AskNextWorkoutsLogMeasureLogs();
                    break;
                case 0x1A:
                    ParseBPStreamingMessage(messages);
                    this.AskNextWorkoutsLogMeasureLogs();
                    break;
                case 0x3E: // SOS
                    this.ParseSOSStreamingMessage(messages);
                    break;
            }
            WriteQueue();
        }

        /// <summary>
        /// Creates the workout log for one stored day. The start date is converted to UTC, and the
        /// new Id links that day's history requests and measures.
        /// </summary>
        private WorkoutsLog CreateDeviceWorkoutsLog(DateTime startTime)
        {
            return new WorkoutsLog
            {
                Id = Guid.NewGuid(),
                StartDate = startTime.ToUniversalTime(),
                DevicesId = Device.Id,
                SubjectslogId2 = Globals.Ble.DevicesLogMap[Device.Id].CurrentSubjectslogId2,
                MeasuresLogs = new List<MeasuresLog>(),
                Source = (byte)BelriTro.Models.Source.HistoryRead,
                WorkoutsId = 0
            };
        }

        /// <summary>
        /// Reads sleep stages for six hours from the block hour. Each of six big-endian words holds
        /// four 4-bit stages for consecutive 15-minute slots, lowest nibble first, so word 0x1203
        /// gives stages 3, 1, 2 and 1 (a 0 nibble is stored as 1). Words above 0xAAAA are skipped.
        /// </summary>
        public void ParseActivitySleepMessage(byte[] messages)
        {
            // A first date byte of 0 or 0xFF marks a block with no data.
            if (messages[1] == 0 || messages[1] == 0xFF)
            {
                return;
            }
            // The year is the century byte × 100 plus the year-of-century byte.
            int yyyy = (int)messages[1] * 100 + messages[2];
            int MM = (int)messages[3];
            int dd = (int)messages[4];
            int hh = (int)messages[5];
            var dayDate = (new DateTime(yyyy, MM, dd, hh, 0, 0)).ToUniversalTime();
            for (int i = 0; i < 6; i++)
            {
                var v = (messages[6 + i * 2] * 0x100) + messages[6 + i * 2 + 1];
                if (!(v < 0 || v > 0xAAAA))
                {
                    try
                    {
                        for (short u = 0; u < 4; u++)
                        {
                            // Extracts nibble u by integer division by 16^u, then modulo 16.
                            var val = ((int)(v / Math.Pow(16, u))) % 0x10;
                            v = v - (short)(val * Math.Pow(16, u));
                            AddMeasureToCurrentWorkout((byte)BelriTro.Models.Measure.ActivityStageSleep, val == 0 ? 1 : val, null, dayDate);
                            dayDate = dayDate.AddMinutes(15);
                        }
                    }
                    catch (Exception ex)
                    {
                        Globals.ManageException(ex, $"Parsing {string.Join(",", messages)}");
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Reads six hourly step counts from big-endian words. An hour is stored only once it has
        /// fully passed by local time and its word is at most 0xAAAA, and its value is rounded by
        /// MeasuresLog.RoundValue. Its timestamp stays local until AddMeasureToCurrentWorkout
        /// converts it.
        /// </summary>
        public void ParseActivityStepsMessage(byte[] messages)
        {
            if (messages[1] == 0 || messages[1] == 0xFF)
            {
                return;
            }
            int yyyy = (int)messages[1] * 100 + messages[2];
            int MM = (int)messages[3];
            int dd = (int)messages[4];
            int hh = (int)messages[5];
            var dayDate = new DateTime(yyyy, MM, dd, hh, 0, 0);
            for (int i = 0; i < 6; i++)
            {
                var steps = (messages[6 + i * 2] * 0x100) + messages[6 + i * 2 + 1];
                if (!(steps < 0 || steps > 0xAAAA) && dayDate.AddHours(1) <= DateTime.Now)
                {
                    double val = MeasuresLog.RoundValue((byte)BelriTro.Models.Measure.ActivitySteps, steps);
                    AddMeasureToCurrentWorkout((byte)BelriTro.Models.Measure.ActivitySteps, val, null, dayDate);
                    dayDate = dayDate.AddHours(1);
                }
            }
            return;
        }

        /// <summary>
        /// Stores the battery byte as a measure in _syncData, which AskWorkoutsLogs must have
        /// created. It flags the device low only when the value is 0 and sends a low-battery
        /// notification in that case. It then requests the activity count to continue the sync
        /// chain.
        /// </summary>
        public async void ParseBatteryLevelMessage(byte[] messages)
        {
            var value = messages[1];
            var measureLog = new MeasuresLog
            {
                DevicesId = Device.Id,
                MeasuresId = (byte)BelriTro.Models.Measure.BatteryLevel,
                Source = (byte)BelriTro.Models.Source.HistoryRead,
                Value1 = value,
                Value2 = 0,
                TimeStampId = DateTime.UtcNow,
                SubjectslogId2 = Globals.Ble.DevicesLogMap[Device.Id].CurrentSubjectslogId2
            };

            Globals.Ble.DevicesLogMap[Device.Id].BatteryLow = value < 1;
            _syncData.MeasuresLogs.Add(measureLog);
            if (value < 1)
            {
                await SendNotificationAsync(0x10, Languages.low_battery);
            }

            AskActivityCount();
        }
        /// <summary>
        /// Turns the reply into day serial slots: byte 1 is today's slot and byte 2 the number of
        /// stored days, with slots running 0 to 6 in a ring. The oldest day starts numberOfDays − 1
        /// days before today. Today 2 with 5 days gives slots 5, 6, 0, 1, 2 for today − 4 through
        /// today; today 4 with 3 days gives 2, 3, 4. Values above 7 are rejected and nothing
        /// further is requested.
        /// </summary>
        public void ParseActivityCountMessage(byte[] messages)
        {
            var todayNumber = messages[1];
            var numberOfDays = messages[2];
            Globals.Logger.Log($"SYNC Activity Count {numberOfDays} Serial {todayNumber}","sync");
            if(numberOfDays > 7 || todayNumber > 7)
            {
                return;
            }

            DateTime startDate, startDateTypes;
            // With no stored days no slot is added, so AskWorkoutsLogsMeasuresLogs finds an empty
            // list and ends the sync at once.
            if (numberOfDays <= 0)
            {
                startDateTypes = DateTime.Now;
                startDate = startDateTypes.Date;
            }
            else
            {
                startDateTypes = DateTime.Now;
                startDateTypes = startDateTypes.Date;
                startDate = startDateTypes.AddDays((-1 * (numberOfDays) + 1));
            }
            var qstart = startDate;
            if (numberOfDays > 0)
            {
                if (todayNumber >= numberOfDays)
                {
                    for (var i = todayNumber - numberOfDays + 1; i <= todayNumber; i++)
                    {
                        _syncingSerialNumbers.Add(
                        new SyncSerial
                        {
                            Serial = (byte)i,
                            StartTime = qstart
                        });
                        qstart = qstart.AddDays(1);
                    }
                }
                else
                {
                    // Wrap-around case: the older days sit at the top of the ring before the
                    // numbering restarts at 0.
                    for (var i = 7 + todayNumber - numberOfDays + 1; i <= 6; i++)
                    {
                        _syncingSerialNumbers.Add(
                        new SyncSerial
                        {
                            Serial = (byte)i,
                            StartTime = qstart
                        });
                        qstart = qstart.AddDays(1);
                    }
                    for (var i = 0; i <= todayNumber; i++)
                    {
                        _syncingSerialNumbers.Add(
                        new SyncSerial
                        {
                            Serial = (byte)i,
                            StartTime = qstart
                        });
                        qstart = qstart.AddDays(1);
                    }
                }
            }
            AskWorkoutsLogsMeasuresLogs();
        }
        /// <summary>
        /// HR history uses the generic quarter-hour layout.
        /// </summary>
        public void ParseHRStreamingMessage(byte[] messages)
        {
            ParseQuarterHourStreamingMessage(messages, (byte)BelriTro.Models.Measure.HR);
        }
        /// <summary>
        /// Reads twelve saturation bytes over three hours, one per 15 minutes, each stamped at the
        /// end of its quarter: i hours plus (j + 1) × 15 minutes. Zero bytes are skipped, values
        /// above 100 are capped at 100, and the rest must lie within the saturation limits. This
        /// parser has no 7-day cut-off.
        /// </summary>
        public void ParseSPO2StreamingMessage(byte[] messages)
        {
            if (messages[1] == 0 || messages[1] == 0xFF)
            {
                return;
            }
            int yyyy = (int)messages[1] * 100 + messages[2];
            int MM = (int)messages[3];
            int dd = (int)messages[4];
            int hh = (int)messages[5];
            var dayDate = (new DateTime(yyyy, MM, dd, hh, 0, 0)).ToUniversalTime();

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    var value = messages[6 + i * 4 + j];
                    if (value != 0)
                    {
                        if (value > 100)
                        {
                            value = 100;
                        }
                        if (value >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Saturation) &&
                            value <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Saturation))
                        {
                            AddMeasureToCurrentWorkout(
                                (byte)BelriTro.Models.Measure.Saturation,
                                value,
                                null,
                                dayDate.AddHours(i).AddMinutes((j + 1) * 15));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the reply to the temperature request, using only replies with bytes 1 and 2 both
        /// equal to 1. Bytes 4 and 3 form the value, high byte first. A value within limits is sent
        /// as a live measure. The raw result is always passed to the step machine, where 0 counts
        /// as a failed attempt.
        /// </summary>
        private async Task ParseTempMeasureMessage(byte[] messages)
        {
            /**   tempMeasure
      	    * (byte)patchId
      	    * (byte)valueId 1
      	    * (byte)error
      	    * (byte)temp1
      	    * (byte)temp2
      	    * (byte)transiter 01
      	    */
            if (messages[1] == 0x01 && messages[2] == 0x01)
            {
                // We do not take the second value, not used anymore
                var value = ParseTemperature(messages[4], messages[3]);

                if (value >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Temp) &&
                    value <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Temp))
                {
                    SendMeasure(
                        (byte)BelriTro.Models.Measure.Temp,
                        value,
                        DateTime.Now);
                }
                
                await HandleSingleMeasureValue(value);
            }
        }
        /// <summary>
        /// Handles 0x56 replies, which step-machine modes ignore after a stop. For status bytes 0,
        /// 1, 5 and 6, byte 2 equal to 1 raises MeasureError and stops the active mode; any other
        /// byte 2 advances the step machine, which is how the LED steps move on. Status 2 carries
        /// HR in byte 2 or saturation in byte 3, chosen by _singleMeasureCurrentMeasure and kept
        /// only within limits. An out-of-range result leaves 0 and leads to a retry.
        /// </summary>
        private void ParseHRControlMessage(byte[] messages)
        {
            if (measureType > 1 && _singleMeasureStepIndex == 0)
            {
                return;
            }
            /**
             * 0 Timeout
             * 1 Measure failed
             * 5 Start
             * 6 Stop
             */
            if (messages[1] == 0 || messages[1] == 1 || messages[1] == 5 || messages[1] == 6)
            {
                if (messages[2] == 1)
                {
                    SendDeviceEvent(new APDeviceEvent
                    {
                        Type = APDeviceEventType.MeasureError
                    });
                    if (measureType == 1)
                    {
                        this.MeasureMonitorStopAsync();
                    }
                    else
                    {
                        _ = MeasureStopAsync();
                    }
                }
                else
                {
                    if (measureType > 1)
                    {
                        _ = SingleMeasureNextStep();
                    }
                }
            }
            /**
                * 2 Measure ok
                */
            if (messages[1] == 2)
            {
                double value = 0;
                if (_singleMeasureCurrentMeasure == (byte)Measure.HR && (messages[2] >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.HR) && messages[2] <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.HR)))
                {
                    value = messages[2];
                    SendMeasure(
                        (byte)BelriTro.Models.Measure.HR,
                        value,
                        DateTime.Now);
                }


                if (_singleMeasureCurrentMeasure == (byte)Measure.Saturation && (messages[3] >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Saturation) && messages[3] <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Saturation)))
                {
                    value = messages[3];
                    SendMeasure(
                        (byte)BelriTro.Models.Measure.Saturation,
                        value,
                        DateTime.Now);
                }
                if (measureType > 1)
                {
                    _ = HandleSingleMeasureValue(value);
                }
            }
        }
        /// <summary>
        /// Handles 0x57 replies. Byte 1 equal to 0 is a calibration result and is handled in every
        /// mode. Byte 1 equal to 1 carries systolic in byte 2 and diastolic in byte 3, sent as one
        /// BP measure only when both lie within limits.
        /// </summary>
        async private Task ParseBPControlMessage(byte[] messages)
        {
            if (messages[1] == 0x00)
            {
                await CalibrationEnd(messages);
                return;
            }
            if (measureType > 1 && _singleMeasureStepIndex == 0)
            {
                return;
            }
            if (messages[1] == 0x01)
            {
                var spP = messages[2];
                var dpP = messages[3];
                double value = 0;
                if (spP >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Systolic) && spP <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Systolic) &&
                    dpP >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Diastolic) && dpP <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Diastolic))
                {
                    SendMeasure(
                        (byte)BelriTro.Models.Measure.BP,
                        spP,
                        DateTime.Now,
                        dpP);
                    // The sum only serves as a positive marker for HandleSingleMeasureValue; a
                    // rejected reading keeps 0 and leads to a retry.
                    value = spP + dpP;
                }
                if (measureType > 1)
                {
                    _ = HandleSingleMeasureValue(value);
                }
            }
        }

        private double FixTempValue(double tempValue)
        {
            // FIX VALORE SECONDO RANGE

            Dictionary<double, double> Rangetemp = new Dictionary<double, double>()
            {
                { 35.7, 0.0},
                { 35.8, 0.203},
                { 35.9, 0.407},
                { 36.0, 0.61},
                { 36.1, 0.683},
                { 36.2, 0.757},
                { 36.3, 0.830},
                { 36.4, 0.870},
                { 36.5, 0.910},
                { 36.6, 0.950},
                { 36.7, 0.967},
                { 36.8, 0.983},
                { 36.9, 1.000},
                { 37.0, 1.007},
                { 37.1, 1.013},
                { 37.2, 1.020},
                { 37.3, 1.023},
                { 37.4, 1.027},
                { 37.5, 1.030},
                { 37.6, 1.032},
                { 37.7, 1.033},
                { 37.8, 1.035}
            };
            var v = 0.0;
            if (tempValue > Rangetemp.Last().Key)
            {
                v = Rangetemp.Last().Value;
            }
            else
            {
                foreach (var key in Rangetemp.Keys)
                {
                    if (tempValue < key)
                    {
                        v = Rangetemp[key];
                        break;
                    }
                }
            };
            tempValue += v;
            return Math.Round(tempValue, 1);
        }
        /// <summary>
        /// Reads twelve quarter-hour temperature bytes over three hours and skips zero bytes. Each
        /// other byte b becomes (b + 180) / 10 + 0.5, so 186 gives 36.6 + 0.5 = 37.1, and the value
        /// is kept when within the temperature limits. Blocks more than 7 days old are dropped.
        /// </summary>
        public void ParseTempStreamingMessage(byte[] messages)
        {
            if (messages[1] == 0 || messages[1] == 0xFF)
            {
                return;
            }
            int yyyy = (int)messages[1] * 100 + messages[2];
            int MM = (int)messages[3];
            int dd = (int)messages[4];
            int hh = (int)messages[5];
            var dayDate = (new DateTime(yyyy, MM, dd, hh, 0, 0)).ToUniversalTime();
            if(dayDate < DateTime.Now.AddDays(-7))
            {
                return;
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    var byteTemp = messages[6 + i * 4 + j];
                    if (byteTemp != 0)
                    {
                        double val = (byteTemp + 180) / (double)10 + 0.5;
                        if (!(val < MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Temp) || val > MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Temp)))
                        {
                            AddMeasureToCurrentWorkout(
                                (byte)BelriTro.Models.Measure.Temp,
                                val,
                                null,
                                dayDate.AddHours(i).AddMinutes((j + 1) * 15));
                        }
                    }
                }
            }

        }



        /// <summary>
        /// Acts only when byte 1 is 1. An Alarm20 measure is then written straight to storage,
        /// broadcast as an SosRead event, passed to the over-range notification and shown as an
        /// alert. It is not added to _syncData and leaves the history request queue untouched.
        /// </summary>
        public void ParseSOSStreamingMessage(byte[] messages)
        {
            /*  messages[1]
            * 0x01 SOS start
            * 0x02 Sos end / cancel on device
            * 0x03 Sos on
            */
            if (messages[1] == 0x01)
            {
                var measureLog = new MeasuresLog
                {
                    DevicesId = Device.Id,
                    MeasuresId = (byte)BelriTro.Models.Measure.Alarm20,
                    Source = (byte)BelriTro.Models.Source.HistoryRead,
                    Value1 = messages[1],
                    Value2 = 0,
                    TimeStampId = new DateTime().ToUniversalTime(),
                    SubjectslogId2 = Globals.Ble.DevicesLogMap[Device.Id].CurrentSubjectslogId2
                };
                measureLog.WriteJsonFields();
                measureLog.Create();
                Globals.Ble.SendBleEvent(BleEventType.SosRead, Globals.Ble.DevicesLogMap[Device.Id], measureLog, 0);
                measureLog.NotificateMeasureOverRangeEvent();
                UserDialogs.Instance.AlertAsync(Languages.sending_request_to_central_in_progress_, "SOS");
            }
        }
        /// <summary>
        /// Reads six systolic/diastolic byte pairs, one every 30 minutes, each stamped at the end
        /// of its half hour: (i + 1) × 30 minutes, up to 3 hours after the block start. A pair with
        /// a zero or an out-of-limit value is skipped, and blocks more than 7 days old are dropped.
        /// </summary>
        public void ParseBPStreamingMessage(byte[] messages)
        {
            if (messages[1] == 0 || messages[1] == 0xFF)
            {
                return;
            }
            int yyyy = (int)messages[1] * 100 + messages[2];
            int MM = (int)messages[3];
            int dd = (int)messages[4];
            int hh = (int)messages[5];
            var dayDate = (new DateTime(yyyy, MM, dd, hh, 0, 0)).ToUniversalTime();
            if (dayDate < DateTime.Now.AddDays(-7))
            {
                return;
            }

            for (int i = 0; i < 6; i++)
            {
                var spP = messages[6 + i * 2];
                var dpP = messages[6 + i * 2 + 1];
                if (spP != 0 && dpP != 0 && spP >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Systolic) && spP <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Systolic) &&
                    dpP >= MeasuresLog.MeasureMinLimit((byte)BelriTro.Models.Measure.Diastolic) && dpP <= MeasuresLog.MeasureMaxLimit((byte)BelriTro.Models.Measure.Diastolic))
                {
                    AddMeasureToCurrentWorkout(
                        (byte)BelriTro.Models.Measure.BP,
                        spP,
                        dpP,
                        dayDate.AddMinutes((i + 1) * 30));
                }
            }
        }
        /// <summary>
        /// Generic 3-hour block parser: bytes 6 to 17 hold four values per hour, each stored at the
        /// end of its quarter. For block hour 3 with i = 1 and j = 2, that is 03:00 + 1 h + 45 min
        /// = 04:45. Only values within the limits of measureId are kept.
        /// </summary>
        public void ParseQuarterHourStreamingMessage(byte[] messages, byte measureId)
        {
            /*
             * messages[1]
             * messages[2]
             * messages[3]
             * messages[4]
             * 01|20|21|02|27|05|24|00|00|00|00|00|00|00|00|00
             * [HR | HR | HR | HR | BP | BP | BP | BP | SAT | SAT | SAT | SAT | TEMP | TEMP | TEMP | TEMP |]
             * message[2] = Anno [2021}
             * readIndex 1 ^
            */
            if (messages[1] == 0 || messages[1] == 0xFF)
            {
                return;
            }
            int yyyy = (int)messages[1] * 100 + messages[2];
            int MM = (int)messages[3];
            int dd = (int)messages[4];
            int hh = (int)messages[5];
            var dayDate = (new DateTime(yyyy, MM, dd, hh, 0, 0)).ToUniversalTime();
            if (dayDate < DateTime.Now.AddDays(-7))
            {
                return;
            }
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    var value = messages[6 + i * 4 + j];
                    if (value >= MeasuresLog.MeasureMinLimit(measureId) && value <= MeasuresLog.MeasureMaxLimit(measureId))
                    {
                        AddMeasureToCurrentWorkout(
                            measureId,
                            value,
                            null,
                            dayDate.AddHours(i).AddMinutes((j + 1) * 15));
                    }
                }
            }
        }
        /// <summary>
        /// Appends one history value to _syncData, linked to the workout log of the request in
        /// flight. A missing second value is stored as 0, and the timestamp is converted to UTC.
        /// </summary>
        private void AddMeasureToCurrentWorkout(byte measureId, double value1, double? value2, DateTime timestampId)
        {
            var measureLog = new MeasuresLog
            {
                DevicesId = Device.Id,
                MeasuresId = measureId,
                Source = (byte)BelriTro.Models.Source.HistoryRead,
                Value1 = value1,
                Value2 = value2.HasValue ? value2.Value : 0,
                TimeStampId = timestampId.ToUniversalTime(),
                SubjectslogId2 = Globals.Ble.DevicesLogMap[Device.Id].CurrentSubjectslogId2,
                WorkoutsLogId = _currentWorkoutMeasureHour.WorkoutsLogId
            };
            _syncData.MeasuresLogs.Add(measureLog);
        }
        /// <summary>
        /// Sends at most one queued command per call, after a 100 ms pause. It returns true without
        /// writing when the queue is empty or its head is null, and otherwise returns the write
        /// result. Each further command waits for the next call, normally the one at the end of
        /// ParseBleMessages.
        /// </summary>
        async private Task<bool> WriteQueue()
        {
            await Task.Delay(100);
            if (_queueBLECommands.Count < 1)
            {
                return true;
            }
            var data = _queueBLECommands.Dequeue();
            if (data == null)
            {
                return true;
            }
            return await Write(data);
        }
        /// <summary>
        /// Writes directly on the cached write characteristic, bypassing the command queue.
        /// </summary>
        async private Task<bool> Write(byte[] data)
        {
            var characteristicNotify = await GetWriteCharacteristic();
            return await WriteDataAsync(characteristicNotify, data);
        }
        async private Task<bool> WriteAndDisconnect(byte[] data)
        {
            var isConnected = await ConnectAsync();
            if (!isConnected)
            {
                return false;
            }
            var characteristicNotify = await GetCharacteristicAsync(SERVICE, CHARACTERISTIC_NOTIFY);
            await characteristicNotify.StartUpdatesAsync();
            characteristicNotify.ValueUpdated += Characteristic_ValueUpdatedAndDisconnect;

            var characteristicWrite = await GetWriteCharacteristic();
            return await WriteDataAsync(characteristicWrite, data);

        }

        private async void Characteristic_ValueUpdatedAndDisconnect(object sender, CharacteristicUpdatedEventArgs e)
        {
            var data = e.Characteristic.Value;
            var characteristic = await GetCharacteristicAsync(SERVICE, CHARACTERISTIC_NOTIFY);
            characteristic.ValueUpdated -= Characteristic_ValueUpdatedAndDisconnect;
            await characteristic.StopUpdatesAsync();
            await DisconnectAsync();
        }

        async override public Task<bool> ClearStorageAsync(DateTime? fromDate = null)
        {
            return true;
        }

        public override Task<byte> GetBatteryLevelAsync()
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Maps the model field of the version string to a device id. "S1" and "C2" share 15, and
        /// any other name gives 0.
        /// </summary>
        public byte GuessDeviceIdByVersion(String versionDeviceName)
        {
            switch (versionDeviceName)
            {
                case "I7+":
                    return 13;
                case "S1":
                    return 15;
                case "S7":
                    return 12;
                case "R7":
                    return 14;
                case "C2":
                    return 15;
                case "S3":
                    return 16;
            }
            return 0;
        }
        /// <summary>
        /// Only queues the version request; ParseTimestampMessageAsync writes the queue afterwards.
        /// </summary>
        public async Task EnqueueDeviceVersionAsync()
        {
            try
            {
                byte[] command = new byte[] { 0x70 };
                _queueBLECommands.Enqueue(command);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "EnqueueDeviceVersionAsync");
                InitDeviceEnd();
            }
        }

        /// <summary>
        /// Queues 0xBE 0x00 and writes the queue head, which is this command only when nothing else
        /// was waiting.
        /// </summary>
        public async Task EnqueueExitSosAsync()
        {
            try
            {
                byte[] command = new byte[] { 0xBE, 0x00 };
                _queueBLECommands.Enqueue(command);
                await WriteQueue();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "EnqueueExitSosAsync");
            }
        }

        public override Task<Version> GetFirmwareVersionAsync()
        {
            return null;
        }

        public override Task<bool> ResetDeviceAsync()
        {
            throw new NotImplementedException();
        }

        public async override Task<bool> SendMeasuresLimitsAsync(byte workoutsId, Dictionary<byte, BelriTro.Models.MeasuresLimits> devicesLogWorkoutsMeasuresSettings)
        {
            return true;
        }

        public async override Task<bool> SendProgrammedMeasuresAsync(byte workoutsId, List<TaskSchedules> taskSchedules)
        {
            return true;
        }

        public override Task<bool> SendWorkoutParmsAsync(byte workoutsId, byte parmId, byte[] value)
        {
            throw new NotImplementedException();
        }

        public override Task SendWorkoutParmsBPAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            throw new NotImplementedException();
        }

        public override Task SendWorkoutParmsBTAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            throw new NotImplementedException();
        }

        public override Task SendWorkoutParmsHRAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            throw new NotImplementedException();
        }

        public override Task SendWorkoutParmsSPO2Async(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            throw new NotImplementedException();
        }

        public async override Task<bool> SetProximityFlagAsync(bool enabled)
        {
            return true;
        }

        public override Task<bool> SetVibrationAsync(byte millisec)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// AskWorkoutsLogsMeasuresLogs uses this log's start date as the lower bound for requesting
        /// days again.
        /// </summary>
        public override async Task<WorkoutsLog> GetLastWorkoutsLogSyncedAsync()
        {
            return await WorkoutsLog.GetLastIdle(
                    Device.Id
                );
        }

        /// <summary>
        /// Writes the single byte 0x7F, which UpdateDfuAsync sends to switch the device into DFU
        /// mode; write errors are only reported.
        /// </summary>
        public async Task<bool> SetDfuMode()
        {
            try
            {
                byte[] data = new byte[] { 0x7f };
                var characteristicNotify = await GetWriteCharacteristic();
                await WriteDataAsync(characteristicNotify, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SetDfuMode");
            }
            return false;
        }

        /// <summary>
        /// Scan filter for the DFU target; it accepts only devices advertising the exact name
        /// "DfuTarg".
        /// </summary>
        private bool BLEDeviceDfuFilter(IDevice device)
        {
            return device.Name != null && device.Name.Length > 3 && device.Name.Equals("DfuTarg");
        }

        private void UpdateDfuException(Exception ex)
        {
            Globals.ManageException(ex, "UpdateDfuAsync");
            SendDfuProgressEvent(new DfuEvent
            {
                Event = DfuState.Error,
                Message = ex.Message
            });
        }

        /// <summary>
        /// Does nothing if a scan is already running. Otherwise it scans for up to 10 seconds (10 ×
        /// 1000 ms) with the DFU name filter, and DeviceDfuDiscovered reacts to a match.
        /// </summary>
        public async Task ScanForDfuReadyDevices()
        {
            if (Globals.Ble.Adapter.IsScanning)
            {
                return;
            }
            Globals.Ble.Adapter.ScanTimeout = 10 * 1000;
            await Globals.Ble.Adapter.StartScanningForDevicesAsync(BLEDeviceDfuFilter);
        }

        /// <summary>
        /// Runs the firmware update. It downloads the package to firmware.zip in a private "dfu"
        /// directory when that file does not exist yet, connects and sends the DFU-mode command,
        /// then scans for the DFU target. The installation itself starts in DeviceDfuDiscovered.
        /// The scan runs even when the connection fails, and progress and errors are reported as
        /// DFU events.
        /// </summary>
        public override async Task UpdateDfuAsync(string firmwareVersion)
        {
            try
            {
                var basePath = DirectoryHelper.CreatePrivateDirectory("dfu");
                var zipPath = $"{basePath}/firmware.zip";
                var url = $"{Globals.ReposUrl}firmware/{firmwareVersion}.zip";
                if (!System.IO.File.Exists(zipPath))
                {
                    SendDfuProgressEvent(new DfuEvent
                    {
                        Event = DfuState.Validating,
                        Message = "Download DFU",
                    });
                    await CloudController.DownloadFileAsync(url, zipPath);
                }
                SendDfuProgressEvent(new DfuEvent
                {
                    Event = DfuState.Connecting,
                    Message = "Connecting",
                });
                var isConnected = await ConnectAsync();
                if (isConnected)
                {
                    SendDfuProgressEvent(new DfuEvent
                    {
                        Event = DfuState.DeviceConnected,
                        Message = "Connected",
                    });
                    await SetDfuMode();
                    SendDfuProgressEvent(new DfuEvent
                    {
                        Event = DfuState.EnablingDfuMode,
                        Message = "Set DFU Mode",
                    });
                }
                // Subscribed before the scan starts, so the first discovery is not missed.
                Globals.Ble.Adapter.DeviceDiscovered += DeviceDfuDiscovered;
                await ScanForDfuReadyDevices();

            }
            catch (Exception ex)
            {
                UpdateDfuException(ex);
            }

        }
        /// <summary>
        /// Handles the first discovered DFU device. It unsubscribes and stops the scan so the
        /// installation starts only once. It then starts a DFU installation with the device's
        /// native address and the package's full path, forwarding progress and state as DFU events.
        /// </summary>
        private void DeviceDfuDiscovered(object sender, DeviceEventArgs e)
        {
            Globals.Ble.Adapter.DeviceDiscovered -= DeviceDfuDiscovered;
            Globals.Ble.Adapter.StopScanningForDevicesAsync();
            SendDfuProgressEvent(new DfuEvent
            {
                Event = DfuState.Starting,
                Message = "Connected DFU Mode",
            });
            try
            {
                var basePath = DirectoryHelper.CreatePrivateDirectory("dfu");
                var zipPath = $"{basePath}/firmware.zip";
                var exists = System.IO.File.Exists(zipPath);
                // If GetIdFromNativeDevice is not set, the null-conditional call yields null,
                // which is replaced by an empty address below.
                string address = NativeDeviceIdHelper.GetIdFromNativeDevice?.Invoke(e.Device.NativeDevice);
                var fileInfo = new System.IO.FileInfo(zipPath);
                var s = fileInfo.FullName;
                if (address == null)
                {
                    address = "";
                }
                var dfuInstallation = new DfuInstallation(address, fileInfo.FullName);
                dfuInstallation.ErrorOccured += DfuInstallationOnErrorOccured;
                dfuInstallation.StateChanged += DfuInstallationOnStateChanged;
                dfuInstallation.ProgressChanged += DfuInstallationOnProgressChanged;
                dfuInstallation.Start();
            }
            catch (Exception ex)
            {
                UpdateDfuException(ex);
            }
        }


        /// <summary>
        /// Progress arrives as a fraction and is sent as a truncated whole percentage, so 0.425
        /// becomes 42.
        /// </summary>
        private void DfuInstallationOnProgressChanged(object sender, DfuProgressChangedEventArgs e)
        {
            SendDfuProgressEvent(new DfuEvent
            {
                Event = DfuState.Uploading,
                Progress = (int)(100 * e.Progress)
            });
        }

        /// <summary>
        /// Forwards each installation state unchanged as the DFU event.
        /// </summary>
        private void DfuInstallationOnStateChanged(object sender, DfuState e)
        {
            SendDfuProgressEvent(new DfuEvent
            {
                Event = e
            });
        }

        private void DfuInstallationOnErrorOccured(object sender, DfuErrorEventArgs e)
        {

        }

        public override bool HasProgrammedMeasures()
        {
            return false;
        }
    }
}
