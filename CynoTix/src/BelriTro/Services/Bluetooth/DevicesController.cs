/*
 * Runs Bluetooth LE scans through the Plugin.BLE adapter and reports progress as string-typed
 * ScanEvent notifications. InitBle must run first, because it is the only place Adapter is
 * assigned. A device scan lasts up to 20 seconds and stops early once every id keyed in the static
 * DevicesLogMap is found. Each found device is initialized through its DevicesLog and then
 * announced by DeviceEvent. The shared _scanMode field tells the timeout handler whether to end a
 * device scan or restart an advertise scan.
 */
using BelriTro.Models;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;

namespace BelriTro.Services.Bluetooth
{
    public class BleWriteCommand
    {
        public ICharacteristic Characteristic;
        public byte[] Data;
    }

    /// <summary>
    /// Type holds one of the strings this class raises: scan-start, scan-stop, scan-end,
    /// scan-error, advertise-start, advertise-stop or advertise-error.
    /// </summary>
    public class BleScanEventArgs:EventArgs
    {
        public string Type;
    }

    public class DevicesControllerXXX
    {
        public IAdapter Adapter { get; set; }

        const int SCAN_NONE = 0;
        const int SCAN_TYPE_DEVICES = 1;
        const int SCAN_TYPE_ADVERTISE = 2;

        /// <summary>
        /// Ids found in the current scan that are keys of DevicesLogMap. ScanForDevices replaces
        /// the list, and comparing its count with the map's count decides when to stop.
        /// </summary>
        public List<Guid> _devices = new List<Guid>();
        int _scanMode = 0;

        /// <summary>
        /// Static, so every instance shares the map, and its keys are the devices each scan looks
        /// for.
        /// </summary>
        public static Dictionary<Guid, DevicesLog> DevicesLogMap = new Dictionary<Guid, DevicesLog>();

        /// <summary>
        /// Guards InitBle, because attaching the handlers a second time would run each one twice
        /// per adapter event.
        /// </summary>
        bool _init = false;

        public DevicesControllerXXX()
        {
        }

        public void InitBle()
        {
            if (_init) return;

            Adapter = CrossBluetoothLE.Current.Adapter;
            Adapter.DeviceConnectionLost += OnDeviceDisconnection;
            Adapter.DeviceDisconnected += OnDeviceDisconnection;
            Adapter.DeviceConnected += OnDeviceConnection;
            Adapter.DeviceDiscovered += OnDeviceDiscovered;
            Adapter.ScanTimeoutElapsed += OnScanTimeoutElapsed;
            _init = true;
        }

        #region Ble Events

        void OnDeviceDisconnection(object sender, DeviceEventArgs args)
        {
        }

        void OnDeviceConnection(object sender, DeviceEventArgs args)
        {
        }

        /// <summary>
        /// Ids not in DevicesLogMap, or already found, are ignored. With two mapped ids, the first
        /// find leaves the count at 1 and the scan running. The second makes the count 2, equal to
        /// the map's 2, so the scan stops and the thread pauses 200 ms before that device's
        /// InitAPDeviceAsync.
        /// </summary>
        async void OnDeviceDiscovered(object sender, DeviceEventArgs args)
        {
            if (DevicesLogMap.ContainsKey(args.Device.Id) && !_devices.Contains(args.Device.Id))
            {
                _devices.Add(args.Device.Id);
                if (DevicesLogMap.Count == _devices.Count)
                {
                    await StopScanForDevices();
                    System.Threading.Thread.Sleep(200);
                }

                await DevicesLogMap[args.Device.Id].InitAPDeviceAsync();
                DeviceEvent?.Invoke(this, args);
            }
        }

        #endregion

        #region Ble Service

		/// <summary>
		/// Matching is case-sensitive and a null name gives false. "AP-" needs at least one more
		/// character, so "AP-" alone fails while "AP-12" passes; the other names must match
		/// exactly.
		/// </summary>
		public static bool BLEDeviceAPFilter(IDevice device)
		{
            if(device.Name!=null &&
                (
                    (device.Name.Length>3 && device.Name.Substring(0, 3).Equals("AP-")) ||
                    device.Name.Equals("I7") ||
                    device.Name.Equals("R7") ||
                    device.Name.Equals("S1") ||
                    device.Name.Equals("S7") ||
                    device.Name.Equals("C2") ||
                    device.Name.Equals("S3") ||
                    device.Name.Equals("SH09")
                )
			)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        void OnScanTimeoutElapsed(object sender, EventArgs arg)
        {
            try
            {
                switch (_scanMode)
                {
                    case SCAN_NONE:
                        break;
                    case SCAN_TYPE_DEVICES:
                        _scanMode = SCAN_NONE;
                        ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "scan-end" });

                        break;
                    case SCAN_TYPE_ADVERTISE:
                        // Restarts scanning without awaiting, so only exceptions thrown by the
                        // call itself reach the catch below. From then on only names passing
                        // BLEDeviceAPFilter are reported.
                        _ = Adapter.StartScanningForDevicesAsync(BLEDeviceAPFilter);
                        break;
                }
            }
            catch (Exception er)
            {
                Globals.ManageException(er, "");
                // With _scanMode at SCAN_NONE, the error is reported as advertise-error.
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = _scanMode == SCAN_TYPE_DEVICES ? "scan-error" : "advertise-error" });
            }
        }
        #endregion

        public async Task ScanForDevices()
        {
            try
            {
                if (Adapter.IsScanning)
                {
                    return;
                }
                _devices = new List<Guid>();
                // The value is in milliseconds: 20 * 1000 gives a 20-second scan before
                // OnScanTimeoutElapsed reports scan-end.
                Adapter.ScanTimeout = 20 * 1000;
                _scanMode = SCAN_TYPE_DEVICES;
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "scan-start" });

                await Adapter.StartScanningForDevicesAsync(BLEDeviceAPFilter);
            }
            catch(Exception er)
            {
                Globals.ManageException(er, "");
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "scan-error" });
            }
        }

        public async Task StopScanForDevices()
        {
            try
            {
                await Adapter.StopScanningForDevicesAsync();
                // The mode resets only after the stop succeeds; if the stop throws, _scanMode
                // keeps its value and scan-error is raised.
                _scanMode = SCAN_NONE;
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "scan-stop" });
            }
            catch (Exception er)
            {
                Globals.ManageException(er, "");
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "scan-error" });
            }
        }

        public async Task StartScanForAdvertise()
        {
            try
            {
                if (Adapter.IsScanning)
                {
                    return;
                }

                // ScanTimeout is not set here, so the last value stays in force, for example 20000
                // ms after a ScanForDevices call.
                Adapter.ScanMode = ScanMode.LowPower;
                _scanMode = SCAN_TYPE_ADVERTISE;
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "advertise-start" });

                // The scan is unfiltered, but OnDeviceDiscovered still ignores ids that are not
                // keys of DevicesLogMap.
                await Adapter.StartScanningForDevicesAsync();
            }
            catch (Exception er)
            {
                await Adapter.StopScanningForDevicesAsync();
                Globals.ManageException(er, "");
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "advertise-error" });
            }

        }

        public async Task StopScanForAdvertise()
        {
            try
            {
                await Adapter.StopScanningForDevicesAsync();
                _scanMode = SCAN_NONE;
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "advertise-stop" });
            }
            catch (TaskCanceledException er)
            {
                await Adapter.StopScanningForDevicesAsync();
                Globals.ManageException(er, "");
                ScanEvent?.Invoke(this, new BleScanEventArgs { Type = "advertise-error" });
            }
        }

        public event EventHandler<DeviceEventArgs> DeviceEvent;
        public event EventHandler<BleScanEventArgs> ScanEvent;

        internal void SendDeviceEvent(DeviceEventArgs deviceEventArgs)
        {
            DeviceEvent?.Invoke(this, deviceEventArgs);
        }
    }
}
