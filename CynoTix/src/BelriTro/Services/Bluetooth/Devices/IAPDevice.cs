/*
 * Base for BLE device drivers. It holds the Plugin.BLE device, the flags that together make up the
 * busy state, events for device changes, measure readings and firmware update progress, and the
 * abstract commands each driver implements. Connection handling is shared: ConnectAsync reconnects
 * by id and lets the driver rebind in OnConnected, and both GetCharacteristicAsync and
 * WriteDataAsync reconnect first. Readings go through SendMeasure, which filters them by the
 * MeasuresLog limits before raising MeasureRead. A named current task plus a repeating ten-second
 * timer detects stalled writes and routes timeouts of the sync task to ManageSyncException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BelriTro.Models;
using BelriTro.Services.Nordic;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Forms;
using System.Linq;
using CynoTix.Models.BelriTro;

namespace BelriTro.Services.Bluetooth.Devices
{
    public abstract class IAPDevice
    {
        
        public bool SaveBleMessages = false;
        /// <summary>
        /// When true, DisconnectAsync returns without disconnecting.
        /// </summary>
        public bool KeepConnection = false;
        public string BleMessages;

        public event EventHandler<APDeviceEvent> DeviceEvent;
        public event EventHandler<MeasuresLog> MeasureRead;
        public event EventHandler<DfuEvent> DfuProgressEvent;
        public bool Initialized { get; set; }
        public bool Initializing { get; set; }
        public bool Communicating { get; set; }
        public bool Syncing { get; set; }
        public bool Measuring { get; set; }
        public IDevice Device;
        /// <summary>
        /// False when Device is null, so reading it throws no exception before a device is
        /// assigned.
        /// </summary>
        public bool IsConnected => (Device != null) && (Device.State == Plugin.BLE.Abstractions.DeviceState.Connected);
        /// <summary>
        /// True while any of the four activity flags is set.
        /// </summary>
        public bool IsBleBusy => Communicating || Measuring || Syncing || Initializing;

        /// <summary>
        /// Name of the running task. The value "sync" routes timeouts to ManageSyncException, and
        /// null ends the check timer at its next tick.
        /// </summary>
        protected string _currentTask = null;
        /// <summary>
        /// Set by each WriteDataAsync just before the write; the check timer compares it with the
        /// current time.
        /// </summary>
        protected DateTime? _currentWriteTime = null;

        

        public abstract Task<Version> GetFirmwareVersionAsync();
        public abstract Task<WorkoutsLog> GetLastWorkoutsLogSyncedAsync();
        public abstract Task<byte> GetBatteryLevelAsync();
        public abstract Task<bool> SetVibrationAsync(byte millisec);
        public abstract Task<bool> SendNotificationAsync(byte type, string message);
        public abstract void AskWorkoutsLogs();
        public abstract Task<bool> MeasureStartAsync();
        public abstract Task<bool> MeasureMonitorStartAsync(byte measureId);
        public abstract Task<bool> MeasureMonitorStopAsync();
        public abstract Task<bool> MeasureStopAsync();
        public abstract Task<bool> WorkoutStartAsync(byte workoutId);
        public abstract Task<bool> WorkoutStopAsync(byte workoutId);
        public abstract Task<bool> ResetDeviceAsync();
        public abstract Task<bool> ClearStorageAsync(DateTime? fromDate = null);
        public abstract Task<bool> SendMeasuresLimitsAsync(byte workoutsId, Dictionary<byte, MeasuresLimits> subjectsLogWorkoutsMeasuresSettings);
        public abstract Task<bool> SendWorkoutParmsAsync(byte workoutsId, byte parmId, byte[] value);
        public abstract Task<bool> SendProgrammedMeasuresAsync(byte workoutsId, List<TaskSchedules> taskSchedulesRemote);
        public abstract Task SendWorkoutParmsBPAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod);
        public abstract Task SendWorkoutParmsHRAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod);
        public abstract Task SendWorkoutParmsBTAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod);
        public abstract Task SendWorkoutParmsSPO2Async(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod);
        public abstract Task<bool> SetProximityFlagAsync(bool enabled);

        public abstract Task<bool> PeriodicTask();
        public abstract Task<bool> InitDeviceAsync();
        public abstract bool HasProgrammedMeasures();
        public abstract Task OnConnected();
        protected abstract Task ManageSyncException(Exception ex);
        public abstract Task UpdateDfuAsync(string firmwareVersion);
        public abstract Task<bool> StartCalibratePlethysmographAsync(short systolic, short diastolic);
        public abstract AdvertiseLog ParseAdvertise(byte[] advertiseData);

        /// <summary>
        /// Reconnects by id, with the two ConnectParameters flags set to true, replaces Device
        /// with the instance the adapter returns and runs OnConnected. Failures are logged and give
        /// false, never an exception.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            try
            {
                // Besides skipping work, this return ends the nesting when OnConnected calls
                // GetCharacteristicAsync, which calls ConnectAsync again. By then the link is up,
                // so the inner call returns here.
                if (IsConnected) { return true; }
                
                var connectParameters = new Plugin.BLE.Abstractions.ConnectParameters(true, true);
                // A null Device makes Device.Id throw, which lands in the catch and gives false.
                Device = await Globals.Ble.Adapter.ConnectToKnownDeviceAsync(Device.Id, connectParameters);
                if (Device.State != Plugin.BLE.Abstractions.DeviceState.Connected) { return false; }
                // A new link: the driver takes its characteristics and listens again, as on its first connection.
                await OnConnected();
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex,"");
            }
            return false;
        }
        /// <summary>
        /// Returns false only when DisconnectAsync throws. It also returns true when nothing was
        /// done because KeepConnection is set or the device was not connected.
        /// </summary>
        public async Task<bool> TryDisconnectAsync()
        {
            try
            {
                await DisconnectAsync();
                return true;
            }
            catch { }
            return false;
        }
        public async Task DisconnectAsync()
        {
            if(KeepConnection) { return; }
            if (!IsConnected) { return; }

            await Globals.Ble.Adapter.DisconnectDeviceAsync(Device);
        }

        protected async Task GetServicesAsync()
        {
            await Device.GetServicesAsync();
        }

        public async Task<ICharacteristic> GetCharacteristicAsync(Guid serviceId, Guid characteristicId)
        {
           
            // On iOS, services are discovered before the connection check, and then the lookup
            // runs. Each missing step throws a localized exception, unlike ConnectAsync, which
            // returns false.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                await GetServicesAsync();
            }

            if (!await ConnectAsync()) { throw new Exception(CynoTix.assets.resources.Languages.device_not_connected); }

            var service = await Device.GetServiceAsync(serviceId);
            if(service == null) { throw new Exception(CynoTix.assets.resources.Languages.service_not_found); }

            var characteristic = await service.GetCharacteristicAsync(characteristicId);
            if (characteristic == null) { throw new Exception(CynoTix.assets.resources.Languages.device_not_connected_or_feature_not_found); }

            return characteristic;
        }

        public async Task InspectCharacteristicAsync(Guid serviceId, Guid characteristicId)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                await GetServicesAsync();
            }

            if (!await ConnectAsync()) { throw new Exception(CynoTix.assets.resources.Languages.device_not_connected); }

            var services = await Device.GetServicesAsync();
            foreach (var service in services)
            {
                var characteristics = await service.GetCharacteristicsAsync();
                foreach (var characteristic in characteristics)
                {
                }
            }

        }

        public async Task<bool> WriteDataAsync(ICharacteristic characteristic, byte[] data)
        {
            try
            {
                // If reconnecting fails, the write is dropped and false is returned; ConnectAsync
                // has already logged the cause.
                if (!await ConnectAsync()) { return false; }
                // Bytes go to the "sync" log as two-digit uppercase hex joined by dashes: for
                // example, 10 and 255 give "(0x) 0A-FF".
                var DataHex = new string[data.Length];
                for (int ind = 0; ind < data.Length; ind++)
                {
                    DataHex[ind] = data[ind].ToString("X2");
                }
                Globals.Logger.Log("BLE WRITE ["+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"] (0x) " + String.Join("-", DataHex), "sync");

                // The time is stamped before the write starts, so the check timer measures from
                // the moment the command was issued.
                _currentWriteTime = DateTime.Now;
                await characteristic.WriteAsync(data);
                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "WriteDataAsync");
            }
            return false;
        }

        protected async Task<byte[]> ReadDataAsync(ICharacteristic characteristic)
        {
            try
            {
                System.Threading.Thread.Sleep(1);
                return await characteristic.ReadAsync();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "ReadDataAsync");
            }
            // A failure gives an empty array, so callers see a failed read and an empty value the
            // same way.
            return new byte[] { };
        }

        protected void SendDeviceEvent(APDeviceEvent deviceEvent)
        {
            DeviceEvent?.Invoke(this, deviceEvent);
        }

        protected void SendMeasure(byte measureId, double value1, DateTime timestamp, double value2 = 0)
        {
            // A reading is dropped without an event when value1 is zero or outside the inclusive
            // per-measure limits; value2 is not checked. For example, with limits 30 to 250, the
            // values 0 and 251 are dropped and 250 is sent.
            if (value1 == 0d || value1 < MeasuresLog.MeasureMinLimit(measureId) || value1 > MeasuresLog.MeasureMaxLimit(measureId)) return;

            // The timestamp is stored in UTC, and the subject log id comes from this device's
            // entry in Globals.Ble.DevicesLogMap.
            SendMeasureReadEvent(new MeasuresLog
            {
                DevicesId          = Device.Id,
                MeasuresId         = measureId,
                Value1             = value1,
                Value2             = value2,
                TimeStampId        = timestamp.ToUniversalTime(),
                SubjectslogId2     = Globals.Ble.DevicesLogMap[Device.Id].CurrentSubjectslogId2,
            });
        }

        protected void SendMeasureReadEvent(MeasuresLog measuresLog)
        {
            MeasureRead?.Invoke(this, measuresLog);
        }

        protected void SendDfuProgressEvent(DfuEvent dfuEvent)
        {
            DfuProgressEvent?.Invoke(this, dfuEvent);
        }

        protected void EndCurrentTask()
        {
            _currentTask = null;
        }

        public void TaskWriteTimeout()
        {

            // Only the "sync" task reports the timeout to ManageSyncException; the current task is
            // ended either way.
            if ("sync".Equals(_currentTask))
            {
                ManageSyncException(new Exception("Ble command timeout"));
            }

            EndCurrentTask();
        }
        protected void StartCheckTimer(string task)
        {
            _currentTask = task;
            // The callback runs every 10 seconds and repeats while it returns true. It stops with
            // a timeout when the last write is more than 10 seconds old, and stops silently once
            // _currentTask is cleared. For example, with writes at 0 s and 5 s, the tick at 10 s
            // sees the write as recent and continues, and the tick at 20 s finds it 15 s old and
            // times out. With no write recorded, it only waits for the task to end.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (_currentWriteTime != null && _currentWriteTime < DateTime.Now.AddSeconds(-10))
                {
                    TaskWriteTimeout();
                    return false;
                }
                return  _currentTask != null;
            });
        }
    }
}
