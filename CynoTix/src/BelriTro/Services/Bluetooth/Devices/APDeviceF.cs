/*
 * Drives a wristband over Bluetooth LE through Plugin.BLE. Subclasses supply the GATT service and
 * characteristic GUIDs, and this base turns app requests into byte commands written to the backend
 * message, timestamp, register and session record characteristics. Live readings arrive as
 * notifications on the streaming characteristic, are split into length-prefixed frames and
 * forwarded through SendMeasure. Stored sessions are pulled in two phases driven by session
 * notifications: first the workout log headers for ids 0 to 8, then the records of each log newer
 * than the last synced one, ending in a SyncEnd event, with the queue and list fields carrying the
 * state between steps. Firmware updates download a package, send the DFU-mode command, scan for a
 * device named APDfuDev and hand it to Laerdal.Dfu, re-running InitDeviceAsync when the install
 * completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;

using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;

using BelriTro.Models;

using CynoTix.Models.BelriTro;
using CynoTix.Services.Bluetooth.Devices;


using BelriTro.Services.Nordic;
using BelriTro.Helpers;
using BelriTro.Services.Cloud;
using BelriTro.Services.Bluetooth;

using System.IO;

namespace BelriTro.Services.Bluetooth.Devices
{
    /// <summary>
    /// Base for bands that share one command protocol. A subclass returns the GUIDs of its
    /// streaming, backend and session services and characteristics, and a null GUID makes the
    /// matching Get...Characteristic method return null. ConnectAsync, WriteDataAsync,
    /// ReadDataAsync, Device, Measuring, SendMeasure and the event senders come from the base type
    /// whose members are overridden here.
    /// </summary>
    public abstract class APDeviceF : IAPDevice
    {
        // Ble GATT services

        private static Guid SERVICE_BATTERY = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private static Guid CHARACTERISTIC_BATTERY_LEVEL = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        /// <summary>
        /// Set to the connected device's id when UpdateDfuAsync starts; the discovery handler works
        /// from the discovered device instead.
        /// </summary>
        private Guid _dfuDeviceUpdating;

        /// <summary>
        /// Phase one of a sync: workout ids still to ask the band for, filled with 0 to 8 by
        /// AskWorkoutsLogs and drained one per 0xff end marker.
        /// </summary>
        private Queue<byte> _queueWorkoutsIds;
        /// <summary>
        /// Number of logs queued when phase two started; the fixed denominator of the SyncProgress
        /// weight.
        /// </summary>
        private int _queueWorkoutsLogsCount;
        /// <summary>
        /// Phase two: logs whose records are still to be downloaded, in header arrival order.
        /// </summary>
        private Queue<WorkoutsLog> _queueWorkoutsLogs;
        /// <summary>
        /// Holds the headers collected in phase one, then is emptied and refilled in phase two with
        /// each log as its records are requested; its last entry is _currentSession.
        /// </summary>
        private List<WorkoutsLog> _resultWorkoutsLogs;
        /// <summary>
        /// True while the session handler is considered subscribed; cleared by ManageSyncException
        /// and after ClearStorageAsync disconnects.
        /// </summary>
        private bool _listeningSessionService;

       
        /// <summary>
        /// Guards StartListenStreamingServiceAsync so ValueUpdated is subscribed once per instance.
        /// </summary>
        private bool _listeningStreamingService = false;

        public abstract Guid? GetStreamingServiceId();

        public abstract Guid? GetBackendServiceId();
        public Guid GetBatteryServiceId() => SERVICE_BATTERY;
        public abstract Guid? GetSessionServiceId();

        public abstract Guid? GetStreamingDataCharacteristicId();

        public abstract Guid? GetBackendDeviceRegisterCharacteristicId();
        public abstract Guid? GetBackendMessageCharacteristicId();
        public abstract Guid? GetBackendTimestampCharacteristicId();
        public abstract Guid? GetBackendFirmwareCharacteristicId();
        public Guid GetBatteryLevelCharacteristicId() => CHARACTERISTIC_BATTERY_LEVEL;

        public abstract Guid? GetSessionRecordDataCharacteristicId();


        /// <summary>
        /// Every characteristic getter follows this pattern: a null characteristic or service GUID
        /// from the subclass yields null before any GATT lookup, so callers must accept null.
        /// </summary>
        public async Task<ICharacteristic> GetBackendFirmwareCharacteristic()
        {
            var characteristicId = GetBackendFirmwareCharacteristicId();
            if (characteristicId == null) return null;

            var serviceId = GetBackendServiceId();
            if (serviceId == null) return null;

            return await GetCharacteristicAsync((Guid)serviceId, (Guid)characteristicId);
        }

        public async Task<ICharacteristic> GetBatteryLevelCharacteristic()
        {
            // Never short-circuits, because the battery GUIDs are the constant standard ones.
            return await GetCharacteristicAsync(GetBatteryServiceId(), GetBatteryLevelCharacteristicId());
        }

        public async Task<ICharacteristic> GetStreamingDataCharacteristic()
        {
            var characteristicId = GetStreamingDataCharacteristicId();
            if (characteristicId == null) return null;

            var serviceId = GetStreamingServiceId();
            if (serviceId == null) return null;

            return await GetCharacteristicAsync((Guid)serviceId, (Guid)characteristicId);
        }

        public async Task<ICharacteristic> GetSessionRecordDataCharacteristic()
        {
            var characteristicId = GetSessionRecordDataCharacteristicId();
            if (characteristicId == null) return null;

            var serviceId = GetSessionServiceId();
            if (serviceId == null) return null;

            return await GetCharacteristicAsync((Guid)serviceId, (Guid)characteristicId);
        }

        public async Task<ICharacteristic> GetBackendMessageCharacteristic()
        {
            var characteristicId = GetBackendMessageCharacteristicId();
            if (characteristicId == null) return null;

            var serviceId = GetBackendServiceId();
            if (serviceId == null) return null;

            return await GetCharacteristicAsync((Guid)serviceId, (Guid)characteristicId);
        }

        public async Task<ICharacteristic> GetBackendDeviceRegisterCharacteristic()
        {
            var characteristicId = GetBackendDeviceRegisterCharacteristicId();
            if (characteristicId == null) return null;

            var serviceId = GetBackendServiceId();
            if (serviceId == null) return null;

            return await GetCharacteristicAsync((Guid)serviceId, (Guid)characteristicId);
        }

        public async Task<ICharacteristic> GetBackendTimestampCharacteristic()
        {
            var characteristicId = GetBackendTimestampCharacteristicId();
            if (characteristicId == null) return null;

            var serviceId = GetBackendServiceId();
            if (serviceId == null) return null;

            return await GetCharacteristicAsync((Guid)serviceId, (Guid)characteristicId);
        }

        public async override Task<Version> GetFirmwareVersionAsync()
        {
            var charct = await GetBackendFirmwareCharacteristic();
            if (charct == null) return null;

            // Reads three bytes as major, minor and build; for example [2, 1, 7] gives 2.1.7. A
            // null characteristic or read returns null, while a value shorter than three bytes
            // throws IndexOutOfRangeException.
            var value = await ReadDataAsync(charct);
            if (value == null) return null;

            return new Version(value[0], value[1], value[2]);
        }

        public async override Task<byte> GetBatteryLevelAsync()
        {
            var charct = await GetBatteryLevelCharacteristic();
            // 255 means no battery characteristic and 254 a null read, both outside the 0 to 100
            // percent the standard characteristic carries; InitDeviceAsync compares against 25, so
            // both sentinels leave BatteryLow false.
            if (charct == null) return 255;

            var value = await ReadDataAsync(charct);
            if (value == null) return 254;

            return (value[0]);
        }

        public async override Task<bool> PeriodicTask()
        {
            // MessagingCenter.Send<string>(sender, message): the sender is the string "sync-start"
            // and the message name is "db", so subscribers must listen for "db".
            MessagingCenter.Send<string>("sync-start", "db");

            return true;
        }

        public async override Task<bool> SetVibrationAsync(byte millisec)
        {
            // Vibration command 0x0B with the duration byte and a trailing zero, written to the
            // backend message characteristic.
            var data = new byte[]
            {
                0x0B, millisec, 0x00
            };

            var charct = await GetBackendMessageCharacteristic();
            return await WriteDataAsync(charct, data);
        }

        public async override Task<bool> MeasureStartAsync()
        {
            // Measuring and monitoring both map to live streaming of workout 0 through
            // WorkoutStartAsync and WorkoutStopAsync.
            return await WorkoutStartAsync();
        }

        public async override Task<bool> MeasureStopAsync()
        {
            return await WorkoutStopAsync();
        }

        /// <summary>
        /// The band has no per-measure command: live streaming (workout 0) sends every measure and
        /// the listeners keep the one they monitor.
        /// </summary>
        public async override Task<bool> MeasureMonitorStartAsync(byte measureId)
        {
            return await WorkoutStartAsync();
        }

        public async override Task<bool> MeasureMonitorStopAsync()
        {
            return await WorkoutStopAsync();
        }

        /// <summary>
        /// Decodes the band's manufacturer data (the 19-byte DevicesAdvertiseData layout); any other
        /// length gives null.
        /// </summary>
        public override AdvertiseLog ParseAdvertise(byte[] advertiseData) => ParseBandAdvertise(Device.Id, advertiseData);

        /// <summary>
        /// Static, so it needs only the device id, not an instance. Timestamp is the phone's
        /// receive time in UTC, not a time from the band, and Steps and Calories are narrowed to
        /// short.
        /// </summary>
        internal static AdvertiseLog ParseBandAdvertise(Guid deviceId, byte[] advertiseData)
        {
            if (advertiseData == null || advertiseData.Length != 19) return null;

            var data = new DevicesAdvertiseData { ManufacturerSpecificData = advertiseData };
            return new AdvertiseLog(deviceId, data.Nick)
            {
                Steps = (short)data.Steps,
                Calories = (short)data.Calories,
                HeartRate = data.HeartRate,
                BloodPressureSysolic = data.BloodPressureSysolic,
                BloodPressureDiastolic = data.BloodPressureDiastolic,
                BatteryLevel = data.BatteryLevel,
                Timestamp = DateTime.UtcNow
            };
        }

        public async override Task<bool> WorkoutStartAsync(byte workoutId = 0)
        {
            // Measuring is raised before connecting and cleared again on a connect failure or an
            // exception.
            Measuring = true;

            try
            {
                if (!await ConnectAsync())
                {
                    Measuring = false;
                    return false;
                }

                // Streaming is subscribed before the start command is written, so notifications
                // sent right after the command already have a handler.
                if (!await StartListenStreamingServiceAsync())
                {
                    return false;
                }

                // Command 0x08 with the workout id and action 0x01 (start); WorkoutStopAsync sends
                // the same bytes with 0x02.
                var data = new byte[]
                {
                    0x08, workoutId, 0x01
                };

                var charct = await GetBackendMessageCharacteristic();
                return await WriteDataAsync(charct, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                Measuring = false;

                return false;
            }
        }

        public async override Task<bool> WorkoutStopAsync(byte workoutId = 0)
        {
            // Measuring is cleared first, whatever the outcome of the write.
            Measuring = false;

            try
            {
                var data = new byte[]
                {
                    0x08, workoutId, 0x02
                };

                var charct = await GetBackendMessageCharacteristic();
                // The stop command is written before the streaming listener is removed; the write
                // result is returned only when unsubscribing succeeded, otherwise false.
                var writeRseult = await WriteDataAsync(charct, data);

                if (!await StopListenStreamingServiceAsync())
                {
                    return false;
                }

                return writeRseult;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                return false;
            }
        }

        public async override Task<bool> ResetDeviceAsync()
        {
            try
            {
                // Returns false while another BLE operation holds the link.
                if (IsBleBusy) return false;

                if (!await ConnectAsync()) return false;

                // 0x70 is the reset command on the backend message characteristic.
                var data = new byte[]
                {
                    0x70
                };

                var charct = await GetBackendMessageCharacteristic();
                if (await WriteDataAsync(charct, data))
                {
                    // Thread.Sleep blocks the calling thread for 200 ms between the successful
                    // write and DisconnectAsync; the same write, pause and disconnect sequence
                    // ends ClearStorageAsync, SetProximityFlagAsync and
                    // SendProgrammedMeasuresAsync.
                    Thread.Sleep(200);
                    await DisconnectAsync();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ResetDeviceAsync");
            }

            // Reached on a busy link, a failed connect, a failed write or an exception.
            return false;
        }



        public async Task<bool> SetTimestampNowAsync()
        {
            // Writes the phone's local time through DataFunctions.DateTime2BytesLE; header dates
            // read back from the band are converted with ToUniversalTime.
            var data = DataFunctions.DateTime2BytesLE(DateTime.Now);

            var charct = await GetBackendTimestampCharacteristic();
            return await WriteDataAsync(charct, data);
        }

        public async override Task<bool> SendNotificationAsync(byte type, string message)
        {
            return false;
        }


        #region DFU
        /// <summary>
        /// Matches only devices advertising exactly the name APDfuDev.
        /// </summary>
        private bool BLEDeviceDfuFilter(IDevice device)
            => device.Name != null && device.Name.Length > 3 && device.Name.Equals("APDfuDev");


        /// <summary>
        /// Logs under the name UpdateDfuAsync and turns the exception into a DfuState.Error event
        /// carrying its message.
        /// </summary>
        private void UpdateDfuException(Exception ex)
        {
            Globals.ManageException(ex, "UpdateDfuAsync");

            SendDfuProgressEvent(new DfuEvent
            {
                Event = Laerdal.Dfu.Enums.DfuState.Error,
                Message = ex.Message
            });
        }

        public async Task ScanForDfuReadyDevices()
        {
            // Returns at once when the shared adapter is already scanning; otherwise scans for
            // 10000 ms through the name filter.
            if (Globals.Ble.Adapter.IsScanning) return;

            Globals.Ble.Adapter.ScanTimeout = 10000;
            await Globals.Ble.Adapter.StartScanningForDevicesAsync(BLEDeviceDfuFilter);
        }

        public async override Task UpdateDfuAsync(string firmwareVersion)
        {
            // First half of an update: download, DFU-mode command, then scan; the install itself
            // starts in DeviceDfuDiscovered. Progress is reported only through
            // SendDfuProgressEvent, and any exception becomes an Error event instead of
            // propagating.
            try
            {
                // Download new firmware

                var repoPath = DirectoryHelper.CreatePrivateDirectory("dfu");
                // The package always lives at dfu/firmware.zip in private storage;
                // DeviceDfuDiscovered rebuilds this same path.
                var firmwareFile = repoPath + "/firmware.zip";

                // The remote name is built from the version string, so "1.2.3" gives
                // firmware/AP_WB_1.2.3.zip under Globals.ReposUrl.
                var firmwareCloudPath = Globals.ReposUrl + "firmware/AP_WB_" + firmwareVersion + ".zip";

                // An earlier package is removed, so the download below runs on every update.
                if (File.Exists(firmwareFile)) File.Delete(firmwareFile);

                if (!File.Exists(firmwareFile))
                {
                    SendDfuProgressEvent(new DfuEvent
                    {
                        Event = Laerdal.Dfu.Enums.DfuState.Downloading,
                        Message = "Download DFU"
                    });

                    await CloudController.DownloadFileAsync(firmwareCloudPath, firmwareFile);
                }

                SendDfuProgressEvent(new DfuEvent
                {
                    Event = Laerdal.Dfu.Enums.DfuState.Disconnected,
                });

                _dfuDeviceUpdating = Device.Id;


                // When the connect fails, no DFU-mode command is sent, but the scan below still
                // starts.
                if (await ConnectAsync())
                {
                    SendDfuProgressEvent(new DfuEvent
                    {
                        Event = Laerdal.Dfu.Enums.DfuState.Connected
                    });

                    await SetDfuMode();

                    SendDfuProgressEvent(new DfuEvent
                    {
                        Event = Laerdal.Dfu.Enums.DfuState.EnablingDfuMode,
                    });
                }

                // The handler removes itself and ends the scan when the DFU-mode device is found.
                Globals.Ble.Adapter.DeviceDiscovered += DeviceDfuDiscovered;
                await ScanForDfuReadyDevices();
            }
            catch (Exception ex)
            {
                UpdateDfuException(ex);
            }
        }

        private void DeviceDfuDiscovered(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            // Unsubscribes first, so later discoveries from the same scan do not start a second
            // installation.
            Globals.Ble.Adapter.DeviceDiscovered -= DeviceDfuDiscovered;
            Globals.Ble.Adapter.StopScanningForDevicesAsync();
            SendDfuProgressEvent(new DfuEvent
            {
                Event = Laerdal.Dfu.Enums.DfuState.Connected,
                Message = "Connected DFU Mode"
            });

            try
            {
                var packagePath = DirectoryHelper.CreatePrivateDirectory("dfu") + "/firmware.zip";
                // Resolves the address from the platform's native device through an optional
                // delegate; when no delegate is set the address is the empty string.
                var address = CynoTix.Services.Bluetooth.NativeDeviceIdHelper.GetIdFromNativeDevice?.Invoke(e.Device.NativeDevice) ?? "";

                // FileInfo.FullName hands Laerdal.Dfu an absolute package path.
                var dfuInstallation = new Laerdal.Dfu.DfuInstallation(address, new FileInfo(packagePath).FullName);
                // State changes and progress both go through DeviceDfuProgressEvent, so completion
                // can trigger re-initialization.
                dfuInstallation.StateChanged += (s, state) => DeviceDfuProgressEvent(s, new DfuEvent { Event = state });
                // Progress is a fraction: 0.42 becomes 42, and the int cast truncates, so 0.999
                // gives 99.
                dfuInstallation.ProgressChanged += (s, progress) => DeviceDfuProgressEvent(s, new DfuEvent
                {
                    Event = Laerdal.Dfu.Enums.DfuState.Uploading,
                    Progress = (int)(100 * progress.Progress)
                });
                dfuInstallation.Start();
            }
            catch (Exception ex)
            {
                UpdateDfuException(ex);
            }
        }

        /// <summary>
        /// Async void event handler. On Completed it first reports Disconnected, clears Initialized
        /// so InitDeviceAsync does not return early, and starts it without awaiting; every event,
        /// Completed included, is then forwarded.
        /// </summary>
        private async void DeviceDfuProgressEvent(object sender, DfuEvent e)
        {
            if (e.Event == Laerdal.Dfu.Enums.DfuState.Completed)
            {
                SendDfuProgressEvent(new DfuEvent
                {
                    Event = Laerdal.Dfu.Enums.DfuState.Disconnected,
                    Message = "Init device"
                });

                Initialized = false;

                InitDeviceAsync();
            }

            SendDfuProgressEvent(e);
        }
        #endregion

        #region Streaming

        /// <summary>
        /// _listeningStreamingService is kept per instance. Once this device is listening, later
        /// calls return true without subscribing again.
        /// </summary>
        private async Task<bool> StartListenStreamingServiceAsync()
        {
            try
            {
                if (_listeningStreamingService) return true;

                // The flag is set before the awaits, so an overlapping call returns true instead
                // of subscribing twice; the catch resets it so a later call can retry.
                _listeningStreamingService = true;

                var streamingDataCharacteristic = await GetStreamingDataCharacteristic();
                // The handler is attached before StartUpdatesAsync enables notifications, so the
                // first notification already has a receiver.
                streamingDataCharacteristic.ValueUpdated += StreamingMessageReceived;
                await streamingDataCharacteristic.StartUpdatesAsync();

                return true;

            }
            catch(Exception ex)
            {
                Globals.ManageException(ex, "StartListenStreamingServiceAsync");

                _listeningStreamingService = false;

                return false;
            }
        }

        private void StreamingMessageReceived(object sender, CharacteristicUpdatedEventArgs args)
        {
            var data = args.Characteristic.Value;

            // With SaveBleMessages on, each packet is appended to BleMessages as R;characteristic
            // id;space-separated decimal bytes.
            if (SaveBleMessages)
            {
                BleMessages += "R;" + args.Characteristic.Id.ToString() + ";" + string.Join(" ", data) + "\r\n";
            }

            ParseStreamingMessages(data);
        }

        public async Task<bool> StopListenStreamingServiceAsync()
        {
            try
            {
                var streamingDataCharacteristic = await GetStreamingDataCharacteristic();
                // Detaches the handler and disables notifications; the flag is cleared on success
                // and on failure, so the next start subscribes again.
                streamingDataCharacteristic.ValueUpdated -= StreamingMessageReceived;
                await streamingDataCharacteristic.StopUpdatesAsync();

                _listeningStreamingService = false;

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "StopListenStreamingServiceAsync");
                _listeningStreamingService = false;

                return false;
            }
        }

        /// <summary>
        /// Splits a notification into frames: a length byte len of at least 2, a type byte, then
        /// len - 2 payload bytes, with the next frame read at c + len + 1. For [4, 0x04, 0, 72, x,
        /// ...] the type is 0x04, the payload [0, 72], and reading resumes at index 5. A len below
        /// 2, or one running past the end, stops parsing and drops the rest.
        /// </summary>
        public void ParseStreamingMessages(byte[] messages)
        {
            // Null is ignored, and an array of 0 or 1 bytes never enters the loop.
            if (messages == null) return;

            int c = 0;
            while(c + 1 < messages.Length)
            {
                byte len = messages[c];
                if (len < 2 || c + len > messages.Length) break;

                byte msgType = messages[c + 1];

                byte[] payloadBytes = DataFunctions.SubArray(messages, c + 2, len - 2);

                ParseStreamingMessage(msgType, payloadBytes);

                c += len + 1;
            }
        }

        /// <summary>
        /// Most types skip payload byte 0 and read little-endian shorts at offsets 1, 3 and 5, or
        /// single bytes. Each reading goes to SendMeasure with the phone's UTC time. Unknown types
        /// are ignored, and a payload too short for its type throws and is only logged.
        /// </summary>
        public void ParseStreamingMessage(byte messageType, byte[] payload)
        {
            try
            {
                switch (messageType)
                {
                    case 0x01:
                        var value = DataFunctions.BytesLE2Short(payload, 1);
                        SendMeasure(1, value, DateTime.UtcNow);
                        break;

                    case 0x02:
                        value = DataFunctions.BytesLE2Short(payload, 1);
                        SendMeasure(2, value, DateTime.UtcNow);
                        break;

                    case 0x03:
                        value = DataFunctions.BytesLE2Short(payload, 1);
                        SendMeasure(3, value, DateTime.UtcNow);
                        break;

                    case 0x04:
                        // Type 0x04 carries a single byte, so payload [x, 72] sends 72 as measure
                        // 4.
                        value = payload[1];
                        SendMeasure(4, value, DateTime.UtcNow);
                        break;

                    case 0x05:
                        // Two shorts, bytes 1-2 and 3-4, are sent together as one measure 5
                        // reading.
                        var value1 = DataFunctions.BytesLE2Short(payload, 1);
                        var value2 = DataFunctions.BytesLE2Short(payload, 3);
                        SendMeasure(5, value1, DateTime.UtcNow, value2);
                        break;

                    case 0x0C:
                        value = DataFunctions.BytesLE2Short(payload, 1);
                        // Tenths rounded to a whole number, then 2.5 added: raw 341 gives 34.1,
                        // rounds to 34 and sends 36.5. Math.Round takes halves to even, so raw 345
                        // also gives 34; the session path keeps one decimal instead.
                        var value12 = Math.Round((double)(value / 10f), 0) + 2.5;
                        SendMeasure(12, value12, DateTime.UtcNow);
                        break;

                    case 0x11:
                        value = DataFunctions.BytesLE2Short(payload, 1);
                        // Raw 973 gives 97.3, sent as 97.
                        var value17 = Math.Round((double)(value / 10f), 0);
                        SendMeasure(17, value17, DateTime.UtcNow);
                        break;

                    case 0x21:
                        // Type 0x21 carries a status byte at index 0; only 0x20 is handled, ending
                        // calibration as a success.
                        var message = payload[0];

                        switch (message)
                        {
                            case 0x20:
                                CalibrationEnd(success: true);
                                break;
                        }
                        break;

                    case 0x23:
                        // One frame with three readings: offsets 1, 3 and 5 feed measures 1, 3 and
                        // 2, in that order.
                        value = DataFunctions.BytesLE2Short(payload, 1);
                        SendMeasure(1, value, DateTime.UtcNow);
                        SendMeasure(3, DataFunctions.BytesLE2Short(payload, 3), DateTime.UtcNow);
                        SendMeasure(2, DataFunctions.BytesLE2Short(payload, 5), DateTime.UtcNow);
                        break;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ParseStreamingMessage");
            }
        }

        /// <summary>
        /// Stops streaming, then raises CalibrationSuccessfull or CalibrationFailed for this
        /// device; ParseStreamingMessage calls it only with success true.
        /// </summary>
        private async Task CalibrationEnd(bool success)
        {
            await StopListenStreamingServiceAsync();
            SendDeviceEvent(new APDeviceEvent
            {
                Type = success ? APDeviceEventType.CalibrationSuccessfull : APDeviceEventType.CalibrationFailed,
                DeviceId = Device.Id
            });
        }

        #endregion

        #region Session

        /// <summary>
        /// Null before any log is collected. The record parsers dereference it, so a record
        /// arriving then throws, and ParseSessionMessages logs the exception.
        /// </summary>
        private WorkoutsLog _currentSession => (_resultWorkoutsLogs != null && _resultWorkoutsLogs.Count > 0) ? _resultWorkoutsLogs.Last() : null;

        /// <summary>
        /// Shared failure path of every sync step. Flags are reset first, then
        /// StopListenSessionServiceAsync and DisconnectAsync run in separate try blocks, so a
        /// failure in one skips neither the other nor the SyncError event.
        /// </summary>
        protected override async Task ManageSyncException(Exception ex)
        {
            Syncing = false;
            _listeningSessionService = false;

            try
            {
                await StopListenSessionServiceAsync();
            }
            catch { }

            try
            {
                await DisconnectAsync();
            }
            catch { }

            SendDeviceEvent(new APDeviceEvent
            {
                Type = APDeviceEventType.SyncError,
                DeviceId = Device.Id,
                Exception = ex
            });

            Globals.ManageException(ex);
        }

        /// <summary>
        /// Phase one step: dequeues the next workout id and writes [0x01, id] to the session record
        /// characteristic. The band answers with 0x01 messages that ParseSessionMessage turns into
        /// headers, ending with 0xff, which calls this again; with the queue empty it moves on to
        /// phase two.
        /// </summary>
        private async Task AskNextWorkoutsLogs()
        {
            try
            {
                if (_queueWorkoutsIds.Count == 0)
                {
                    await AskWorkoutsLogsMeasuresLogs();
                    return;
                }

                byte measureId = _queueWorkoutsIds.Dequeue();

                var data = new byte[2];
                data[0] = 0x01;           // Message Type => Ask for a workouts log
                data[1] = (byte)measureId;      // Parm: Measure Id

                var charct = await GetSessionRecordDataCharacteristic();

                // A failed write throws, so ManageSyncException ends the sync with SyncError.
                if (!await WriteDataAsync(charct, data))
                {
                    throw new Exception(CynoTix.assets.resources.Languages.error_requesting_sessions_to_device);
                }
            }
            catch(Exception ex)
            {
                await ManageSyncException(ex);
            }
        }

        private void SessionMessageReceived(object sender, CharacteristicUpdatedEventArgs args)
        {
            var data = args.Characteristic.Value;

            if (SaveBleMessages)
            {
                BleMessages += "R;" + args.Characteristic.Id.ToString() + ";" + string.Join(" ", data) + "\r\n";
            }

            ParseSessionMessages(data);
        }

        /// <summary>
        /// Between the phases: keeps only headers whose StartDate is on or after the last synced
        /// log's StartDate, or all of them when none exists or SaveBleMessages is on, so the newest
        /// synced log is downloaded again. With the last synced start at 10:00, logs at 09:00,
        /// 10:00 and 11:00 leave two queued.
        /// </summary>
        private async Task AskWorkoutsLogsMeasuresLogs()
        {
            try
            {
                var lastWorkoutsLogSynced = await GetLastWorkoutsLogSyncedAsync();

                // new DateTime(0) equals DateTime.MinValue, so every header passes.
                var dateFrom = lastWorkoutsLogSynced != null ?
                    lastWorkoutsLogSynced.StartDate :
                    new DateTime(0);

                _queueWorkoutsLogs = new Queue<WorkoutsLog>();

                foreach (var workoutsLog in _resultWorkoutsLogs)
                {
                    if (SaveBleMessages || workoutsLog.StartDate >= dateFrom) 
                        _queueWorkoutsLogs.Enqueue(workoutsLog);
                }

                // The count is taken before _resultWorkoutsLogs is cleared for phase two.
                _queueWorkoutsLogsCount = _queueWorkoutsLogs.Count;
                _resultWorkoutsLogs = new List<WorkoutsLog>();

                // Not awaited: the method is async void, and the rest of the sync continues from
                // session notifications.
                AskNextWorkoutsLogMeasureLogs();
            }
            catch (Exception ex)
            {
                await ManageSyncException(ex);
            }
        }

        /// <summary>
        /// Entry point of a sync. It is async void, so callers see the outcome only through
        /// SyncStart, SyncProgress, SyncEnd or SyncError events, and each failed check throws a
        /// localized message that ManageSyncException turns into SyncError.
        /// </summary>
        public async override void AskWorkoutsLogs()
        {
            try
            {
                if (IsBleBusy)
                {
                    throw new Exception(CynoTix.assets.resources.Languages.request_in_progress);
                }

                Syncing = true;

                if (!await ConnectAsync())
                {
                    throw new Exception(CynoTix.assets.resources.Languages.connection_error);
                }

                // The session listener starts only when the flag is false; the flag stays true
                // after a normal sync, so the next sync reuses the listener.
                if (!_listeningSessionService && !await StartListenSessionServiceASync())
                {
                    throw new Exception(CynoTix.assets.resources.Languages.listener_session_not_started);
                }

                _currentTask = "sync";
                _queueWorkoutsIds = new Queue<byte>();

                // Workout ids 0 through 8, so phase one sends nine requests.
                for (byte i = 0; i < 9; i++)
                    _queueWorkoutsIds.Enqueue(i);

                _resultWorkoutsLogs = new List<WorkoutsLog>();

                // The band clock is set to phone time before any log is requested.
                await SetTimestampNowAsync();

                SendDeviceEvent(new APDeviceEvent
                {
                    Type = APDeviceEventType.SyncStart,
                    DeviceId = Device.Id
                });

                // Only the first request is sent here; each 0xff end marker from the band triggers
                // the next one.
                AskNextWorkoutsLogs();
            }
            catch (Exception ex)
            {
                await ManageSyncException(ex);
            }       
        }

        /// <summary>
        /// Phase two step: reports progress, moves the next queued log into _resultWorkoutsLogs so
        /// it becomes _currentSession, then asks the band for its records. When the queue is empty,
        /// it raises SyncEnd with the collected logs and their readings. The method is async void,
        /// so callers cannot await it, and every exception is routed to ManageSyncException.
        /// </summary>
        private async void AskNextWorkoutsLogMeasureLogs()
        {
            try
            {
                if (_queueWorkoutsLogs.Count == 0)
                {
                    await StopListenSessionServiceAsync();

                    Syncing = false;
                    _currentTask = null;

                    // Each reading takes the device id, the log's SubjectslogId2 and the log's Id
                    // before SyncEnd, linking it to its WorkoutsLog.
                    foreach (var workoutsLog in _resultWorkoutsLogs)
                        workoutsLog.MeasuresLogs.ForEach(m => { m.DevicesId = Device.Id; m.SubjectslogId2 = workoutsLog.SubjectslogId2; m.WorkoutsLogId = workoutsLog.Id; });

                    SendDeviceEvent(new APDeviceEvent
                    {
                        Type = APDeviceEventType.SyncEnd,
                        DeviceId = Device.Id,
                        Data = new APDeviceWorkoutsMeasures { WorkoutsLogs = _resultWorkoutsLogs, MeasuresLogs = _resultWorkoutsLogs.SelectMany(w => w.MeasuresLogs).ToList() }
                    });

                    return;
                }

                // Weight is the share already done: with four logs queued it is 0 for the first,
                // 0.25 for the second and 0.75 for the last. The empty-queue branch returns before
                // this, so the count is never 0 here.
                SendDeviceEvent(new APDeviceEvent
                {
                    Type = APDeviceEventType.SyncProgress,
                    Weight = (double)(_queueWorkoutsLogsCount - _queueWorkoutsLogs.Count) / _queueWorkoutsLogsCount,
                    DeviceId = Device.Id
                });

                var measure = _queueWorkoutsLogs.Dequeue();

                _resultWorkoutsLogs.Add(measure);

                var data = new byte[2];
                data[0] = 0x03;           // Message Type => Start Workouts Log
                data[1] = measure.DeviceWorkoutsLogId; // Parm: Workouts log id

                var charct = await GetSessionRecordDataCharacteristic();

                if (!await WriteDataAsync(charct, data))
                {
                    throw new Exception(CynoTix.assets.resources.Languages.error_requesting_measurements_to_device);
                }
            }
            catch (Exception ex)
            {
                await ManageSyncException(ex);
            }
        }

        public async override Task OnConnected()
        {
            // Every connection calls StartListenStreamingServiceAsync, which returns true without
            // subscribing when this instance is already listening.
            await StartListenStreamingServiceAsync();
        }


        public async Task<bool> StopListenSessionServiceAsync()
        {
            return true;
        }

        /// <summary>
        /// Needs an open connection. Like the streaming listener, the flag is set before
        /// subscribing, and the handler goes on the session record characteristic; failures are
        /// logged and give false.
        /// </summary>
        public async Task<bool> StartListenSessionServiceASync()
        {
            try
            {
                if (!IsConnected)
                {
                    throw new Exception(CynoTix.assets.resources.Languages.unable_to_start_session_listen_for_device_not_connected);
                }

                if (_listeningSessionService) return true;
                _listeningSessionService = true;

                var streamDataCharacteristic = await GetSessionRecordDataCharacteristic();
                streamDataCharacteristic.ValueUpdated += SessionMessageReceived;
                await streamDataCharacteristic.StartUpdatesAsync();

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ParseSessionMessages");
            }

            return false;
        }

        /// <summary>
        /// Byte 0 is the message type shared by every record, and records follow as fixed 8-byte
        /// blocks from index 1. A 17-byte message holds two records (bytes 1-8 and 9-16), and in a
        /// 16-byte one the last 7 bytes are not parsed. Null or empty input throws and is only
        /// logged, as are errors in the record parsers.
        /// </summary>
        public void ParseSessionMessages(byte[] messages)
        {
            try
            {
                int index = 1;
                byte singleRecordLength = 8;

                var messageType = messages[0];

                while (index + singleRecordLength <= messages.Length)
                {
                    var recordBytes = DataFunctions.SubArray(messages, index, singleRecordLength);
                    ParseSessionMessage(messageType, recordBytes);

                    index += singleRecordLength;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ParseSessionMessages");
            }
            
        }

        public void ParseSessionMessage(byte messageType, byte[] payload)
        {
            _currentWriteTime = null;

            // Type 0x01 is a header answer from phase one and 0x03 a record answer from phase two;
            // other types are ignored.
            switch (messageType)
            {
                case 0x01:
                    // 0xff in the first payload byte ends the header list for the current workout
                    // id.
                    if (payload[0] == 0xff)
                    {
                        AskNextWorkoutsLogs();
                        break;
                    }

                    // Header record: byte 0 is the band's log id, and the bytes from 1 are a
                    // little-endian date converted to UTC; SubjectslogId2 comes from the device's
                    // entry in Globals.Ble.DevicesLogMap.
                    var workoutsLog = new WorkoutsLog
                    {
                        Id = Guid.NewGuid(),
                        DevicesId = Device.Id,
                        DeviceWorkoutsLogId = payload[0],
                        SubjectslogId2 = Globals.Ble.DevicesLogMap[Device.Id].CurrentSubjectslogId2,
                        StartDate = DataFunctions.BytesLE2DateTime(payload, 1).ToUniversalTime(),
                        MeasuresLogs = new List<MeasuresLog>()
                    };

                    _resultWorkoutsLogs.Add(workoutsLog);

                    break;

                case 0x03:

                    // 0x40 marks the end of the records for the current log and moves on to the
                    // next one.
                    if (payload[0] == 0x40)
                    {
                        AskNextWorkoutsLogMeasureLogs();
                        break;
                    }

                    ParseSessionRecord(payload);

                    break;
            }
        }

        private void ParseSessionRecord(byte[] record)
        {
            // Byte 0 of each record is an AmbRecordType; Start and End records only decode their
            // date, and Start also logs it when SaveBleMessages is on.
            switch (record[0])
            {
                case (byte)AmbRecordType.Start:
                    var dt = DataFunctions.BytesLE2DateTime(record, 2);
                    var dtu = dt.ToUniversalTime();

                    
                    if (SaveBleMessages)
                    {
                        BleMessages += "D;WOSTART;;" + dtu.ToString() + "\r\n";
                    }

                    break;

                case (byte)AmbRecordType.End:
                    var value = DataFunctions.BytesLE2DateTime(record, 2).ToUniversalTime();
                    break;

                case (byte)AmbRecordType.Sample:
                    ParseSessionRecordMeasure(record);
                    break;

                case (byte)AmbRecordType.ProximityTimestamp:
                    ParseSessionRecordProximityTimestamp(record);
                    break;

                case (byte)AmbRecordType.ProximityMac:
                    ParseSessionRecordProximityMac(record);
                    break;
            }
        }

        /// <summary>
        /// Sample record: byte 1 is the measure id and values start at byte 2. Bytes 6-7 hold a
        /// little-endian offset in seconds that _currentSession.GetCurrentTime combines with the
        /// measure id into the reading's time. Out-of-range values are dropped, and unknown measure
        /// ids are ignored.
        /// </summary>
        private void ParseSessionRecordMeasure(byte[] record)
        {
            short value;
            short timeOffsetSeconds = DataFunctions.BytesLE2Short(record, 6);
            var measureTimestamp = _currentSession.GetCurrentTime(record[1], timeOffsetSeconds);

            switch (record[1])
            {
                case 4:
                    // Heart rate is kept only from 41 to 219, and a kept value also becomes the
                    // log's CurrentHR.
                    if (record[2] > 40 && record[2] < 220)
                    {
                        _currentSession.MeasuresLogs.Add(new MeasuresLog
                        {
                            MeasuresId = 4,
                            Value1 = record[2],
                            TimeStampId = measureTimestamp
                        });
                        _currentSession.CurrentHR = record[2];
                    }

                    // The log line is written even when the value was dropped.
                    if (SaveBleMessages)
                    {
                        BleMessages += "D;MEASURE;HR;" + record[2].ToString() +
                            ";" + measureTimestamp.ToString() + ";\r\n";
                    }
                    break;

                case 5:
                    // Blood pressure, as the streaming one: systolic must be between 101 and
                    // 199, and diastolic between 51 and 119.
                    if (
                        record[2] > 100 && record[2] < 200 &&
                        record[3] > 50 && record[3] < 120
                        )
                    {
                        _currentSession.MeasuresLogs.Add(new MeasuresLog
                        {
                            MeasuresId = 5,
                            Value1 = record[2],
                            Value2 = record[3],
                            TimeStampId = measureTimestamp
                        });
                    }

                    if (SaveBleMessages)
                    {
                        BleMessages += "D;MEASURE;BP;" + record[2].ToString() + "/" + record[3].ToString() +
                            ";" + measureTimestamp.ToString() + ";\r\n";
                    }
                    break;

                case 2:
                    value = DataFunctions.BytesLE2Short(record, 2);
                    // Zero and negative values are dropped, here and for measure 1 below.
                    if (value <= 0) break;
                    _currentSession.MeasuresLogs.Add(new MeasuresLog
                    {
                        MeasuresId = 2,
                        Value1 = value,
                        TimeStampId = measureTimestamp
                    });
                    break;

                case 1:
                    value = DataFunctions.BytesLE2Short(record, 2);
                    if (value <= 0) break;
                    _currentSession.MeasuresLogs.Add(new MeasuresLog
                    {
                        MeasuresId = 1,
                        Value1 = value,
                        TimeStampId = measureTimestamp
                    });
                    break;

                case 12:
                    value = DataFunctions.BytesLE2Short(record, 2);
                    // The tenths keep one decimal before 2.5 is added: raw 345 gives 34.5 and then
                    // 37.0, which is kept. Raw 305 gives 33.0 and is dropped, because the range
                    // excludes 33 and 50.
                    var dValue = (float)Math.Round((double)(value / 10f), 1) + 2.5;

                    if (dValue <= 33 || dValue >= 50) break;

                    _currentSession.MeasuresLogs.Add(new MeasuresLog
                    {
                        MeasuresId = 12,
                        Value1 = dValue,
                        TimeStampId = measureTimestamp
                    });
                    break;

                case 17:

                    value = DataFunctions.BytesLE2Short(record, 2);

                    // Raw 973 gives 97 and is kept; raw 605 gives 60.5, which Math.Round takes to
                    // 60, and is dropped, since only 61 to 99 pass.
                    var valueMslRi = Math.Round(value / 10f, 0);

                    if (valueMslRi > 60 && valueMslRi < 100)
                    {
                        _currentSession.MeasuresLogs.Add(new MeasuresLog
                        {
                            MeasuresId = 17,
                            Value1 = valueMslRi,
                            TimeStampId = measureTimestamp
                        });
                    } 
                    break;
            }
        }

        private void ParseSessionRecordProximityTimestamp(byte[] record)
        {
            if (SaveBleMessages)
            {
                Console.WriteLine("D;PROXIMITY TIME;" + string.Join(", ", record) + "\r\n");
                BleMessages += "D;PROXIMITY TIME;" + string.Join(", ", record) + "\r\n";
            }

            // The date is stored on the current log without ToUniversalTime, unlike header dates.
            _currentSession.CurrentProximityTime = DataFunctions.BytesLE2DateTime(record, 2); 
        }

        private void ParseSessionRecordProximityMac(byte[] record)
        {
            if(SaveBleMessages)
            {
                Console.WriteLine("D;PROXIMITY TIME;" + string.Join(", ", record) + "\r\n");
                BleMessages += "D;PROXIMITY MAC;" + string.Join(", ", record) + "\r\n";
            }

            // Bytes 2-7 are a six-byte MAC turned into a Guid by DevicesLog.Mac2Guid; byte 1 goes
            // to AddProximityEvent with it.
            var mac = DevicesLog.Mac2Guid(DataFunctions.SubArray(record, 2, 6));
            _currentSession.AddProximityEvent(record[1], mac);
        }
        #endregion

        public async override Task<bool> ClearStorageAsync(DateTime? fromDate = null)
        {
            try
            {
                if (IsBleBusy) return false;

                if (!await ConnectAsync()) return false;

                // Erasing uses command 0x04, or 0x06 followed by a little-endian date when
                // fromDate is given, written to the session record characteristic rather than the
                // backend one.
                byte[] data;

                if (fromDate != null)
                {
                    data = DataFunctions.ConcatBytes(
                        new byte[]
                        {
                            0x06
                        },
                        DataFunctions.DateTime2BytesLE((DateTime)fromDate)
                    );
                } else
                {
                    data = new byte[]
                    {
                        0x04
                    };
                }

                var charct = await GetSessionRecordDataCharacteristic();
                if (await WriteDataAsync(charct, data))
                {
                    Thread.Sleep(200);
                    await DisconnectAsync();
                    // The session listener goes with the link, so the next sync listens again.
                    _listeningSessionService = false;

                    return true;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ClearStorage");
            }

            return false;
        }

        public async Task<bool> SendMessageAsync(byte iconId, byte vibrationDuration, string message)
        {
            try
            {
                if (message.Length > 49) message = message.Substring(0, 48);

                // Encoding.ASCII writes '?' for characters outside ASCII, and a null message
                // throws into the catch, returning false.
                var messageBytes = Encoding.ASCII.GetBytes(message);

                // Packet: 0x09, icon id, vibration duration, a length byte equal to the text
                // length plus one, the text, then a 0x00 terminator; "Hi" gives 09, icon,
                // duration, 03, 48, 69, 00.
                var data = new byte[]
                {
                    0x09, iconId, vibrationDuration, (byte)(messageBytes.Length + 1)
                };

                data = DataFunctions.ConcatBytes(DataFunctions.ConcatBytes(data, messageBytes), new byte[] { 0x00 });


                var charct = await GetBackendMessageCharacteristic();
                return await WriteDataAsync(charct, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SendMessageAsync");
                return false;
            }          
        }

        public async Task<bool> SendIconAsync(byte[] iconBytes)
        {
            try
            {
                // The icon must be exactly 128 bytes and goes out after a 0x01 prefix as one
                // 129-byte write; any other size is logged and returns false.
                if (iconBytes.Length != 128) throw new Exception(CynoTix.assets.resources.Languages.incorrect_icon_size);

                var data = new byte[]
                {
                    0x01
                };

                data = DataFunctions.ConcatBytes(data, iconBytes);

                var charct = await GetBackendMessageCharacteristic();
                return await WriteDataAsync(charct, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SendMessageAsync");
                return false;
            }
        }

        /// <summary>
        /// Each measure family writes four parameters for the workout, in this order: period,
        /// timeout, retry count (one byte) and retry period. BP uses parameter ids 0x0D-0x10, HR
        /// 0x09-0x0C, BT 0x13-0x16 and SPO2 0x17-0x1A.
        /// </summary>
        public async override Task SendWorkoutParmsBPAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            await SendWorkoutParmsAsync(workoutsId, 0x0D, DataFunctions.Int2BytesLE(period));
            await SendWorkoutParmsAsync(workoutsId, 0x0E, DataFunctions.Int2BytesLE(timeout));
            await SendWorkoutParmsAsync(workoutsId, 0x0F, new byte[1] { retryCount });
            await SendWorkoutParmsAsync(workoutsId, 0x10, DataFunctions.Int2BytesLE(retryPeriod));
        }

        public async override Task SendWorkoutParmsHRAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            await SendWorkoutParmsAsync(workoutsId, 0x09, DataFunctions.Int2BytesLE(period));
            await SendWorkoutParmsAsync(workoutsId, 0x0A, DataFunctions.Int2BytesLE(timeout));
            await SendWorkoutParmsAsync(workoutsId, 0x0B, new byte[1] { retryCount });
            await SendWorkoutParmsAsync(workoutsId, 0x0C, DataFunctions.Int2BytesLE(retryPeriod));
        }

        public async override Task SendWorkoutParmsBTAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            await SendWorkoutParmsAsync(workoutsId, 0x13, DataFunctions.Int2BytesLE(period));
            await SendWorkoutParmsAsync(workoutsId, 0x14, DataFunctions.Int2BytesLE(timeout));
            await SendWorkoutParmsAsync(workoutsId, 0x15, new byte[1] { retryCount });
            await SendWorkoutParmsAsync(workoutsId, 0x16, DataFunctions.Int2BytesLE(retryPeriod));
        }

        public async override Task SendWorkoutParmsSPO2Async(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            await SendWorkoutParmsAsync(workoutsId, 0x17, DataFunctions.Int2BytesLE(period));
            await SendWorkoutParmsAsync(workoutsId, 0x18, DataFunctions.Int2BytesLE(timeout));
            await SendWorkoutParmsAsync(workoutsId, 0x19, new byte[1] { retryCount });
            await SendWorkoutParmsAsync(workoutsId, 0x1A, DataFunctions.Int2BytesLE(retryPeriod));
        }

        public async override Task<bool> SetProximityFlagAsync(bool enabled)
        {
            try
            {
                if (IsBleBusy) return false;

                if (!await ConnectAsync()) return false;

                var workoutId = (byte)0;
                var parmId = (byte)0x04;
                // The fixed bits give 0x0B0D. Enabling sets bit 0x80 for 0x0B8D and disabling
                // leaves 0x0B0D; the value is sent as parameter 0x04 of workout 0 as little-endian
                // uint bytes.
                var flags = (uint)(0x0800 | 0x0200 | 0x0100 | 0x0008 | 0x0004 | 0x0001);

                if (enabled)
                {
                    flags = flags | 0x80;
                }
                else
                {
                    flags = flags & (~(uint)0x80);
                }

                if (await SendWorkoutParmsAsync(workoutId, parmId, DataFunctions.UInt322BytesLE(flags)))
                {
                    Thread.Sleep(200);
                    await DisconnectAsync();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ClearStorage");
            }

            return false;
        }

        /// <summary>
        /// Common parameter packet: 0x02, workout id, parameter id, then the value bytes appended
        /// unchanged.
        /// </summary>
        public async override Task<bool> SendWorkoutParmsAsync(byte workoutsId, byte parmId, byte[] value)
        {
            var data = new byte[]
            {
                0x02, workoutsId, parmId
            };

            data = DataFunctions.ConcatBytes(data, value);

            var charct = await GetBackendMessageCharacteristic();
            return await WriteDataAsync(charct, data);
        }

        public async override Task<bool> SendProgrammedMeasuresAsync(byte workoutsId, List<TaskSchedules> taskSchedules)
        {
            try
            {
                if (IsBleBusy) return false;

                if (!await ConnectAsync()) return false;

                // Packet 0x0E and workout id, followed by exactly three 4-byte slots, 14 bytes in
                // all. Schedules past the third are ignored and missing ones are sent as zeros,
                // while a null list throws and is logged.
                var data = new byte[]
                {
                    0x0E, workoutsId
                };

                for (int i = 0; i < 3; i++)
                {
                    TaskSchedules currentTask = i < taskSchedules.Count ? taskSchedules[i] : null;
                    data = DataFunctions.ConcatBytes(data, GetProgrammedMeasureData(currentTask));
                }

                var charct = await GetBackendMessageCharacteristic();
                if (await WriteDataAsync(charct, data))
                {
                    Thread.Sleep(200);
                    await DisconnectAsync();

                    return true;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SendProgrammedMeasuresAsync");
            }

            return false;
        }

        private byte[] GetProgrammedMeasureData(TaskSchedules programmedMeasure)
        {
            if (programmedMeasure == null)
            {
                return new byte[4];
            }

            var result = new byte[4];

            var startHour = (byte)programmedMeasure.StartDate.Hour;
            var startMinute = (byte)programmedMeasure.StartDate.Minute;            

            // Byte 0 packs the start hour plus 0x40, plus 0x80 when Repeat is set. 08:30:00
            // repeating gives 0xC8, 30, and the end 90 seconds later gives 8, 31; 23:59:00 wraps
            // past midnight and ends at 0, 0.
            result[0] = (byte)(((programmedMeasure.Repeat) ? 0x80 : 0x00) + 0x40 + startHour);
            result[1] = startMinute;


            var endDate = programmedMeasure.StartDate.AddSeconds(90d);

            var endHour = (byte)endDate.Hour;
            var endMinute = (byte)endDate.Minute;

            result[2] = endHour;
            result[3] = endMinute;

            return result;
        }

        public async override Task<bool> SendMeasuresLimitsAsync(byte workoutsId, Dictionary<byte, MeasuresLimits> devicesLogWorkoutsMeasuresSettings)
        {
            try
            {
                // Packet 0x0E and workout id, then min and max as little-endian shorts for each
                // measure id 0 to 19, 82 bytes in all. Ids without settings get Int16.MinValue and
                // Int16.MaxValue. Values are rounded and parsed back into short, so a limit that
                // does not fit throws and the method returns false.
                var data = new byte[]
                {
                    0x0E, workoutsId
                };

                var minNull = DataFunctions.Short2BytesLE(Int16.MinValue);
                var maxNull = DataFunctions.Short2BytesLE(Int16.MaxValue);

                for (byte i = 0; i < 20; i++)
                {
                    byte[] min, max;

                    if (devicesLogWorkoutsMeasuresSettings.ContainsKey(i))
                    {
                        short minValue, maxValue;
                        if (i == 12 || i == 12)
                        {
                            // For example, a limit of 37.5 becomes 375.
                            minValue = Int16.Parse(Math.Round(devicesLogWorkoutsMeasuresSettings[i].MinValue * 10d).ToString()); // il limite è in formato primo decimale
                            maxValue = Int16.Parse(Math.Round(devicesLogWorkoutsMeasuresSettings[i].MaxValue * 10d).ToString());

                        } else
                        {
                            minValue = Int16.Parse(Math.Round(devicesLogWorkoutsMeasuresSettings[i].MinValue).ToString());
                            maxValue = Int16.Parse(Math.Round(devicesLogWorkoutsMeasuresSettings[i].MaxValue).ToString());
                        }

                        
                        min = DataFunctions.Short2BytesLE(minValue);
                        max = DataFunctions.Short2BytesLE(maxValue);
                    }
                    else
                    {
                        min = minNull;
                        max = maxNull;
                    }

                    data = DataFunctions.ConcatBytes(data, min);
                    data = DataFunctions.ConcatBytes(data, max);
                }

                var charct = await GetBackendMessageCharacteristic();
                return await WriteDataAsync(charct, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SendWorkoutParms");
                return false;
            }
        }

        public async override Task<bool> StartCalibratePlethysmographAsync(short systolic, short diastolic)
        {

            try
            {
                // Streaming starts first, so the band's 0x21/0x20 completion message reaches
                // CalibrationEnd, which stops streaming again.
                await StartListenStreamingServiceAsync();

                var systolicBytes = DataFunctions.Short2BytesLE(systolic);
                var diastolicBytes = DataFunctions.Short2BytesLE(diastolic);


                var data = new byte[]
                {
                0x06, systolicBytes[0], systolicBytes[1], diastolicBytes[0], systolicBytes[1]
                };

                var charct = await GetBackendMessageCharacteristic();
                return await WriteDataAsync(charct, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "CalibratePlethysmographAsync");
                return false;
            }
        }

        public async Task<bool> SetDfuMode()
        {
            try
            {
                // 0x7F on the device register characteristic is the command UpdateDfuAsync sends
                // before scanning for a device named APDfuDev.
                var data = new byte[]
                    {
                        0x7F
                    };

                var charct = await GetBackendDeviceRegisterCharacteristic();

                return await WriteDataAsync(charct, data);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "SetDfuMode");
                return false;
            }
        }

        public async override Task<bool> InitDeviceAsync()
        {
            try
            {
                // An initialized device only reposts device-init-end. Otherwise the band clock is
                // set, an optional icon sent, proximity cleared, and firmware and battery state
                // written to the DevicesLogMap entry, which Update persists before
                // DeviceInitialized. device-init-end, with message name "ble", is posted on
                // success and on failure.
                if (Initialized)
                {
                    MessagingCenter.Send<string>("device-init-end", "ble");
                    return true;
                }

                Initializing = true;

                Globals.Ble.SendDeviceEvent(BleEventType.DeviceInitializing, Device.Id);

                await SetTimestampNowAsync();

                var icon = await Globals.AppConfig.GetValue<string>("icon");

                if (icon != null)
                {                   
                    // The "icon" setting is comma-separated hex bytes, so "0a, FF" gives {0x0A,
                    // 0xFF}. A token that is not hex throws into the catch below, and a count
                    // other than 128 makes SendIconAsync refuse the icon.
                    var tokens = icon.Split(',');
                    var bytes = new byte[tokens.Length];

                    for (int i = 0; i < tokens.Length; i++)
                    {
                        bytes[i] = Convert.ToByte(tokens[i].Trim(), 16);
                    }

                    await SendIconAsync(bytes);
                }

                // Proximity is switched off on every initialization.
                await SetProximityFlagAsync(false);

                // Firmware

                var fwVersion = await GetFirmwareVersionAsync();

                // Without a readable version the entry gets FirmwareId "" and major 255, which
                // GuessDeviceIdByFirmware maps to 0.
                if (fwVersion != null)
                {
                    Globals.Ble.DevicesLogMap[Device.Id].FirmwareId = fwVersion.ToString();
                    Globals.Ble.DevicesLogMap[Device.Id].FirmwareMajorVersion = (byte)fwVersion.Major;
                } else
                {
                    Globals.Ble.DevicesLogMap[Device.Id].FirmwareId = "";
                    Globals.Ble.DevicesLogMap[Device.Id].FirmwareMajorVersion = 255;
                }

                // Battery

                var batteryLevel = await GetBatteryLevelAsync();
                // The sentinels 254 and 255 from GetBatteryLevelAsync count as not low.
                Globals.Ble.DevicesLogMap[Device.Id].BatteryLow = batteryLevel < 25;

                // Device type

                if(Globals.Ble.DevicesLogMap[Device.Id].DevicesId == 0)
                {
                    Globals.Ble.DevicesLogMap[Device.Id].DevicesId = 
                        GuessDeviceIdByFirmware(Globals.Ble.DevicesLogMap[Device.Id].FirmwareMajorVersion);
                }

                await Globals.Ble.DevicesLogMap[Device.Id].Update();

                Initialized = true;
                Initializing = false;

                Globals.Ble.SendDeviceEvent(BleEventType.DeviceInitialized, Device.Id);

                MessagingCenter.Send<string>("device-init-end", "ble");

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "InitDeviceAsync");
            }

            MessagingCenter.Send<string>("device-init-end", "ble");
            return false;
        }

        public byte GuessDeviceIdByFirmware(byte firmwareMajorVersion)
        {
            // Major version 0 gives type 10 and 1 gives type 11; anything else, including 255 for
            // an unreadable firmware, returns 0.
            if (firmwareMajorVersion == 0x00) return 10;
            if (firmwareMajorVersion == 0x01) return 11;
            
            return 0;
        }

        public async override Task<WorkoutsLog> GetLastWorkoutsLogSyncedAsync()
        {
            // Reads the newest stored log for this device; AskWorkoutsLogsMeasuresLogs uses its
            // StartDate as the lower bound of phase two.
            return await WorkoutsLog.GetLast((Guid)Device.Id);
        }

        public override bool HasProgrammedMeasures() => true;
    }
}
