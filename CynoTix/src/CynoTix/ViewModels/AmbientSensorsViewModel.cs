/*
 * Listens for Bluetooth LE advertisements from devices named "ThermoBeacon" while the page is
 * visible. It parses their manufacturer-data records into temperature and humidity readings, which
 * are raised through AmbientSensorChanged. A scan restarts each time its timeout elapses, so
 * readings keep arriving until OnDisappearing stops the adapter. SyncCommand can start a scan
 * manually when none is running.
 */
using BelriTro.Helpers;
using BelriTro.ViewModels;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Plugin.SimpleAudioPlayer;
namespace CynoTix.ViewModels
{
    /// <summary>
    /// Temperature stays 0 when a parser does not set it.
    /// </summary>
    public class AmbientSensorEvent : EventArgs
    {
        public string SensorId { get; set; }
        public double Temperature { get; set; }
        public double Humidity { get; set; }
    }

    class AmbientSensorsViewModel : BaseViewModel
    {
        private String _statusText;

        public event EventHandler AmbientSensorChanged;

        public String StatusText
        {
            get => _statusText;
            set => SetProperty(ref _statusText, value);
        }

        private bool _scanning;

        public bool Scanning
        {
            get => _scanning;
            set => SetProperty(ref _scanning, value);
        }

        public AmbientSensorsViewModel()
        {
            StatusText = "INIZIALIZZAZIONE";
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            ReadAdvertiseSensorsData();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            try
            {
                // The stop task is not awaited, so only exceptions thrown synchronously by the
                // call are swallowed here.
                Globals.Ble.Adapter.StopScanningForDevicesAsync();
            }
            catch { }

        }

        private async Task ReadAdvertiseSensorsData()
        {
            try
            {
                int tryouts = 0;
                // The post-increment lets the loop run at most 20 times, about 20 seconds, showing
                // 1/20 up to 20/20. After that the scan starts even if the adapter is still busy.
                while (Globals.Ble.Adapter.IsScanning && tryouts++ < 20)
                {
                    StatusText = "BLE BUSY (" + tryouts + "/20)";
                    await Task.Delay(1000);
                }

                // After 60000 ms the timeout handler starts a new scan, so scanning continues
                // until the page disappears.
                Globals.Ble.Adapter.ScanTimeout = 60000;
                StatusText = "AGGIORNAMENTO";
                Scanning = true;
                // Removing each handler before adding it keeps a single subscription when this
                // runs again from OnAppearing or SyncCommand. Removing a handler that is not
                // attached does nothing.
                Globals.Ble.Adapter.DeviceAdvertised -= Adapter_DeviceAdvertised;
                Globals.Ble.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
                Globals.Ble.Adapter.DeviceAdvertised += Adapter_DeviceAdvertised;
                Globals.Ble.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                await Globals.Ble.Adapter.StartScanningForDevicesAsync();
            }
            catch (Exception)
            {
                StatusText = "ERRORE";
                Scanning = false;
            }
        }

        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            Globals.Ble.Adapter.StartScanningForDevicesAsync();
        }

        /// <summary>
        /// Temperature is the little-endian short at offset 12 divided by 16, so a raw 400 gives
        /// 25.0. Humidity is the short at offset 14 divided by 10, minus 21.1, capped at 99.9, so a
        /// raw 800 gives 58.9.
        /// </summary>
        private AmbientSensorEvent ParseAdvertise1(byte[] data)
        {
            string[] output = new string[data.Length];
            for (int i = 0; i < output.Length; i++)
            {
                output[i] = data[i].ToString("X2");
            }

            return new AmbientSensorEvent
            {
                SensorId = DataFunctions.BytesLE2DevicesLogId(data, 4),
                Temperature = DataFunctions.BytesLE2Short(data, 12) / 16.0,
                Humidity = Math.Min(99.9, (DataFunctions.BytesLE2Short(data, 14) / 10.0) - 21.1),
            };
        }

        private AmbientSensorEvent ParseAdvertise2(byte[] data)
        {
            return new AmbientSensorEvent
            {
                SensorId = DataFunctions.BytesLE2DevicesLogId(data, 4),
                Humidity = DataFunctions.BytesLE2Short(data, 16) / 10.0,
            };
        }

        private AmbientSensorEvent ParseAdvertise(byte[] data)
        {

            // Only 20-byte payloads are parsed. A 22-byte payload or any other length returns null
            // and raises no event.
            if (data.Length == 22)
            {

            }
            else if (data.Length == 20)
                return ParseAdvertise1(data);
            return null;
        }

        private void Adapter_DeviceAdvertised(object sender, DeviceEventArgs e)
        {
            if (e.Device is null)
                return;
            if (e.Device.Name is null)
                return;

            // The name must match exactly, including case.
            if (!e.Device.Name.Equals("ThermoBeacon"))
                return;

            foreach (var item in e.Device.AdvertisementRecords)
            {
                // Only records of type 0xff are parsed. One advertisement can raise several events
                // if it carries several such records.
                if ((int)item.Type == 0xff)
                {
                    AmbientSensorEvent ev = ParseAdvertise(item.Data);
                    if(ev != null)
                        AmbientSensorChanged?.Invoke(this, ev);
                }
            }
        }

        public ICommand SyncCommand
        {
            get
            {
                return new Xamarin.Forms.Command(() => {
                    // Does nothing while Scanning is true.
                    if (!Scanning)
                        ReadAdvertiseSensorsData();
                });
            }
        }
    }
}
