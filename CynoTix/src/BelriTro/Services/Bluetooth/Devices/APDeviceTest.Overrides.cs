using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using BelriTro.Helpers;
using BelriTro.Models;
using BelriTro.Services.Nordic;

namespace BelriTro.Services.Bluetooth.Devices
{
    /// <summary>
    /// The commands of the test peripheral ("Galaxy Tab A"). It has one write characteristic and
    /// keeps no history: every command is written there in the band protocol of APDeviceF (same
    /// opcodes), and its replies come back as notifications, which BleMessageReceived shows.
    /// </summary>
    partial class APDeviceTest
    {
        private static Guid SERVICE_BATTERY = new Guid("0000180f-0000-1000-8000-00805f9b34fb");
        private static Guid CHARACTERISTIC_BATTERY_LEVEL = new Guid("00002a19-0000-1000-8000-00805f9b34fb");

        private async Task<bool> WriteCommandAsync(byte[] data)
        {
            if (!await ConnectAsync()) return false;

            return await WriteDataAsync(await GetWriteCharacteristic(), data);
        }

        /// <summary>
        /// Read from the write characteristic as [major, minor, build]; null when the reply is
        /// shorter.
        /// </summary>
        public override async Task<Version> GetFirmwareVersionAsync()
        {
            if (!await ConnectAsync()) return null;

            var value = await ReadDataAsync(await GetWriteCharacteristic());
            if (value == null || value.Length < 3) return null;

            return new Version(value[0], value[1], value[2]);
        }

        public override async Task<WorkoutsLog> GetLastWorkoutsLogSyncedAsync()
        {
            return await WorkoutsLog.GetLast(Device.Id);
        }

        /// <summary>
        /// The standard battery service, as on APDeviceF: 254 when it cannot be read.
        /// </summary>
        public override async Task<byte> GetBatteryLevelAsync()
        {
            try
            {
                var value = await ReadDataAsync(await GetCharacteristicAsync(SERVICE_BATTERY, CHARACTERISTIC_BATTERY_LEVEL));
                if (value != null && value.Length > 0) return value[0];
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "GetBatteryLevelAsync");
            }
            return 254;
        }

        public override async Task<bool> SetVibrationAsync(byte millisec)
        {
            return await WriteCommandAsync(new byte[] { 0x0B, millisec, 0x00 });
        }

        /// <summary>
        /// 0x09, type, text length, then the text in ASCII.
        /// </summary>
        public override async Task<bool> SendNotificationAsync(byte type, string message)
        {
            var text = Encoding.ASCII.GetBytes(message ?? "");
            return await WriteCommandAsync(DataFunctions.ConcatBytes(new byte[] { 0x09, type, (byte)text.Length }, text));
        }

        /// <summary>
        /// The test device stores no workouts, so a sync starts and ends with empty lists.
        /// </summary>
        public override void AskWorkoutsLogs()
        {
            Syncing = true;
            SendDeviceEvent(new APDeviceEvent
            {
                Type = APDeviceEventType.SyncStart,
                DeviceId = Device.Id
            });

            Syncing = false;
            SendDeviceEvent(new APDeviceEvent
            {
                Type = APDeviceEventType.SyncEnd,
                DeviceId = Device.Id,
                Data = new APDeviceWorkoutsMeasures
                {
                    MeasuresLogs = new List<MeasuresLog>(),
                    WorkoutsLogs = new List<WorkoutsLog>()
                }
            });
        }

        public override async Task<bool> MeasureStartAsync()
        {
            return await WorkoutStartAsync(0);
        }

        public override async Task<bool> MeasureStopAsync()
        {
            return await WorkoutStopAsync(0);
        }

        public override async Task<bool> MeasureMonitorStartAsync(byte measureId)
        {
            return await WorkoutStartAsync(0);
        }

        public override async Task<bool> MeasureMonitorStopAsync()
        {
            return await WorkoutStopAsync(0);
        }

        public override async Task<bool> WorkoutStartAsync(byte workoutId)
        {
            Measuring = await WriteCommandAsync(new byte[] { 0x08, workoutId, 0x01 });
            return Measuring;
        }

        public override async Task<bool> WorkoutStopAsync(byte workoutId)
        {
            Measuring = false;
            return await WriteCommandAsync(new byte[] { 0x08, workoutId, 0x02 });
        }

        public override async Task<bool> ResetDeviceAsync()
        {
            return await WriteCommandAsync(new byte[] { 0x70 });
        }

        /// <summary>
        /// 0x06 and the date when given, else 0x04 (everything).
        /// </summary>
        public override async Task<bool> ClearStorageAsync(DateTime? fromDate = null)
        {
            var data = fromDate != null
                ? DataFunctions.ConcatBytes(new byte[] { 0x06 }, DataFunctions.DateTime2BytesLE((DateTime)fromDate))
                : new byte[] { 0x04 };
            return await WriteCommandAsync(data);
        }

        public override async Task<bool> SendWorkoutParmsAsync(byte workoutsId, byte parmId, byte[] value)
        {
            return await WriteCommandAsync(DataFunctions.ConcatBytes(new byte[] { 0x02, workoutsId, parmId }, value));
        }

        /// <summary>A measure's four timing parameters (period, timeout, retry count, retry period) have consecutive ids from firstParmId.</summary>
        private async Task SendTimingParmsAsync(byte workoutsId, byte firstParmId, int period, int timeout, byte retryCount, int retryPeriod)
        {
            await SendWorkoutParmsAsync(workoutsId, firstParmId, DataFunctions.Int2BytesLE(period));
            await SendWorkoutParmsAsync(workoutsId, (byte)(firstParmId + 1), DataFunctions.Int2BytesLE(timeout));
            await SendWorkoutParmsAsync(workoutsId, (byte)(firstParmId + 2), new byte[1] { retryCount });
            await SendWorkoutParmsAsync(workoutsId, (byte)(firstParmId + 3), DataFunctions.Int2BytesLE(retryPeriod));
        }

        public override async Task SendWorkoutParmsBPAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
            => await SendTimingParmsAsync(workoutsId, 0x0D, period, timeout, retryCount, retryPeriod);

        public override async Task SendWorkoutParmsHRAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
            => await SendTimingParmsAsync(workoutsId, 0x09, period, timeout, retryCount, retryPeriod);

        public override async Task SendWorkoutParmsBTAsync(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
            => await SendTimingParmsAsync(workoutsId, 0x13, period, timeout, retryCount, retryPeriod);

        public override async Task SendWorkoutParmsSPO2Async(byte workoutsId, int period, int timeout, byte retryCount, int retryPeriod)
            => await SendTimingParmsAsync(workoutsId, 0x17, period, timeout, retryCount, retryPeriod);

        protected override async Task ManageSyncException(Exception ex)
        {
            Syncing = false;

            SendDeviceEvent(new APDeviceEvent
            {
                Type = APDeviceEventType.SyncError,
                DeviceId = Device.Id,
                Exception = ex
            });

            Globals.ManageException(ex);
        }

        /// <summary>
        /// The test device has no firmware to update; the update ends at once with an error event.
        /// </summary>
        public override async Task UpdateDfuAsync(string firmwareVersion)
        {
            SendDfuProgressEvent(new DfuEvent
            {
                Event = Laerdal.Dfu.Enums.DfuState.Error,
                Message = CynoTix.assets.resources.Languages.device_not_supported
            });
        }

        /// <summary>
        /// 0x06, systolic and diastolic as 16-bit little-endian values.
        /// </summary>
        public override async Task<bool> StartCalibratePlethysmographAsync(short systolic, short diastolic)
        {
            return await WriteCommandAsync(DataFunctions.ConcatBytes(
                DataFunctions.ConcatBytes(new byte[] { 0x06 }, DataFunctions.Short2BytesLE(systolic)),
                DataFunctions.Short2BytesLE(diastolic)));
        }

        /// <summary>
        /// The band advertisement layout (DevicesAdvertiseData, 19 bytes); any other length gives
        /// null.
        /// </summary>
        public override AdvertiseLog ParseAdvertise(byte[] advertiseData) => APDeviceF.ParseBandAdvertise(Device.Id, advertiseData);
    }
}
