/*
 * Driver for a test device that only listens. On each connection it drops its cached
 * characteristics and subscribes to one notify characteristic, and each notified value is shown as
 * a silent local notification. Initialization just connects and raises the initializing and
 * initialized device events. The measure-limit, programmed-measure and proximity calls report
 * success without writing anything, and the periodic task posts a sync-start message.
 * Characteristics are looked up lazily through the base GetCharacteristicAsync, which reconnects
 * when needed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BelriTro.Models;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.LocalNotification;
using Plugin.BLE.Abstractions.EventArgs;
using Xamarin.Forms;

namespace BelriTro.Services.Bluetooth.Devices
{
    partial class APDeviceTest: IAPDevice
    {
        public static Guid SERVICE  = new Guid("A495FF20-C5B1-4B44-B512-1370F02D74DE");
        public static Guid CHARACTERISTIC_READ_WRITE = new Guid("A495FF21-C5B1-4B44-B512-1370F02D74DE");
        public static Guid CHARACTERISTIC_NOTIFY = new Guid("A495FF22-C5B1-4B44-B512-1370F02D74DE");

        /// <summary>
        /// Static, so it is shared by every instance: the latest StartListenSessionServiceAsync
        /// call on any instance decides which characteristic is held here.
        /// </summary>
        private static ICharacteristic _listeningSessionService = null;

        ICharacteristic _characteristicRW;
        ICharacteristic _characteristicN;

        public APDeviceTest()
        {
        }

        /// <summary>
        /// ConnectAsync calls this after each new link. The cached characteristics came from the
        /// Device instance that ConnectAsync replaced, so they are cleared before listening starts
        /// again.
        /// </summary>
        public override async Task OnConnected()
        {
            _characteristicN = null;
            _characteristicRW = null;
            await StartListenSessionServiceAsync();
        }

        public async Task<ICharacteristic> GetNotifyCharacteristic()
        {
            // Fetched once and reused until OnConnected clears the cache. GetCharacteristicAsync
            // throws if the service or characteristic is missing.
            if (_characteristicN == null)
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

        public override async Task<bool> PeriodicTask()
        {
            // Sends the string "sync-start" as the sender with the message "db", so it reaches
            // subscribers of "db" registered for a string sender. The result is always true.
            MessagingCenter.Send<string>("sync-start", "db");
            return true;
        }

        public async Task<bool> StopListenSessionServiceAsync()
        {
            return false;
        }

        public async Task<bool> StartListenSessionServiceAsync()
        {
            try
            {
                if (!IsConnected)
                {
                    throw new Exception(CynoTix.assets.resources.Languages.unable_to_start_session_listen_for_device_not_connected);
                }

                _listeningSessionService = await GetNotifyCharacteristic();
                // Removing the handler before adding it keeps exactly one handler attached when
                // listening restarts on the same characteristic object, so a single update does
                // not raise two notifications.
                _listeningSessionService.ValueUpdated -= BleMessageReceived;
                _listeningSessionService.ValueUpdated += BleMessageReceived;
                // Any failure here, including a missing characteristic or a disconnected device,
                // is logged and gives false instead of an exception.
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
        /// Initialized is set only when the connection succeeds; after a failed attempt, later
        /// calls try to connect again.
        /// </summary>
        public override async Task<bool> InitDeviceAsync()
        {
            try
            {
                if (Initialized) { return true; }
                // Setting Initializing makes IsBleBusy true while the connection is attempted.
                Initializing = true;

                Globals.Ble.SendDeviceEvent(BleEventType.DeviceInitializing, Device.Id, null);
               
                // ConnectAsync also runs OnConnected on a fresh link, so after a successful
                // connect the device is already listening for notifications.
                if (!await ConnectAsync())  throw new Exception(CynoTix.assets.resources.Languages.connection_error);
                InitDeviceEnd();

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "InitDeviceAsync");
                // Clearing the flag on failure ends the busy state, so a later call can retry.
                Initializing = false;
            }
            return false;
        }
        void InitDeviceEnd()
        {
            Initialized = true;
            Initializing = false;

            Globals.Ble.SendDeviceEvent(BleEventType.DeviceInitialized, Device.Id, null);
        }

        void BleMessageReceived(object sender, CharacteristicUpdatedEventArgs args)
        {
            // Clearing everything first and reusing id 100 leaves only the latest message on
            // screen. The bytes are written in decimal, separated by spaces: for example, 1, 16
            // and 255 become "1 16 255".
            LocalNotificationCenter.Current.ClearAll();
            var obj = new NotificationRequest
            {
                NotificationId = 100,
                Title          = "Messaggio",
                Description    = String.Join <byte>(" ", args.Characteristic.Value),
                Silent         = true,
                CategoryType   = NotificationCategoryType.Alarm
            };

            LocalNotificationCenter.Current.Show(obj);
        }

        public override async Task<bool> SendMeasuresLimitsAsync(byte workoutsId, Dictionary<byte,MeasuresLimits> devicesLogWorkoutsMeasuresSettings) { return true; }
        public override async Task<bool> SendProgrammedMeasuresAsync(byte workoutsId, List<CynoTix.Models.BelriTro.TaskSchedules> taskSchedules) {
            
            return true;
        }

        public override async Task<bool> SetProximityFlagAsync(bool enabled) { return true;}

        public override bool HasProgrammedMeasures()
        {
            return false;
        }
    }
}
