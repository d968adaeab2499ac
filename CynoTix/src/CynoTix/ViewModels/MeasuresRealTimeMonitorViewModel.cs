/*
 * Plots a live signal as a sweeping trace across two alternating collections after starting one
 * measure on the first registered device. StartCommand awaits StartMonitor, which runs the device
 * checks, resets the sweep state and starts the device, and then starts a 10 ms timer. On each
 * tick one point is removed from the collection being drained and one is added to the collection
 * being filled, using the next queued value or 0. The two roles swap each time the index reaches
 * MeasureMaximum. StopMonitor only clears Measuring, which ends the timer on its next tick.
 */
using CynoTix.assets.resources;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using BelriTro.ViewModels;
using Acr.UserDialogs;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    class MeasuresRealTimeMonitorViewModel : BaseViewModel
    {
        DevicesLog _devicesLog;

        byte _measureId;
        bool _hasHRRealTime;

        bool _measuring;
        public bool Measuring
        {
            get => _measuring;
            set => SetProperty(ref _measuring, value);
        }

        Subjectslog _subjectslog;
        public Subjectslog Subjectslog
        {
            get => _subjectslog;
            set => SetProperty(ref _subjectslog, value);
        }

        public MeasureMonitorData MonitorData { get; set; }

        /// <summary>
        /// Sweep width in points, 200 unless MeasureMaximum is set; the timer compares its index
        /// against this field.
        /// </summary>
        int _measureMaximum = 200;

        int _measureMinimum;
        public int MeasureMinimum
        {
            get => _measureMinimum;
            set => SetProperty(ref _measureMinimum, value);
        }

        public int MeasureMaximum
        {
            get => _measureMaximum;
            set => SetProperty(ref _measureMaximum, value);
        }

        string _currentValue;
        public string CurrentValue
        {
            get => _currentValue;
            set => SetProperty(ref _currentValue, value);
        }

        string _currentValueUnit;
        public string CurrentValueUnit
        {
            get => _currentValueUnit;
            set => SetProperty(ref _currentValueUnit, value);
        }

        int _currentMeasureIndex;
        /// <summary>
        /// Set to 1 while RealTimeData1 is the collection being filled and 2 while RealTimeData2
        /// is; it flips on each wrap.
        /// </summary>
        int _currentMeasureDataIndex = 1;

        /// <summary>
        /// The left alias receives new points and the right alias is drained; each one points at
        /// one of the two public collections.
        /// </summary>
        ObservableCollection<MeasureMonitorData> _leftRealTimeData;
        public ObservableCollection<MeasureMonitorData> RealTimeData1 { get; set; }

        ObservableCollection<MeasureMonitorData> _rightRealTimeData;
        public ObservableCollection<MeasureMonitorData> RealTimeData2 { get; set; }

        public ObservableCollection<MeasureMonitorData> HistoricData { get; set; }

        /// <summary>
        /// Pending samples, taken first-in first-out at one per timer tick.
        /// </summary>
        List<int> _nextValues = new List<int>();

        /// <summary>
        /// Time of the first matching advertisement after a start; null until one arrives.
        /// </summary>
        DateTime? _lastMeasureTime;

        int _measureCount;

        /// <summary>
        /// hasHRRealTime decides whether StartMonitor creates the two sweep collections; without
        /// both of them the timer ticks draw nothing.
        /// </summary>
        public MeasuresRealTimeMonitorViewModel(byte measureId, bool hasHRRealTime)
        {
            _measureId = measureId;
            _hasHRRealTime = hasHRRealTime;
        }

        async Task StartMonitor()
        {
            try
            {
                if (Globals.Ble.DevicesLogMap == null || Globals.Ble.DevicesLogMap.Count == 0)
                {
                    await UserDialogs.Instance.AlertAsync(Languages.no_associated_device_to_take_the_measurement);
                    return;
                }

                _devicesLog = Globals.Ble.DevicesLogMap.Values.ToList()[0];

                if (!(_devicesLog.APDevice is BelriTro.Services.Bluetooth.Devices.APDeviceS7))
                {
                    await UserDialogs.Instance.AlertAsync(Languages.device_type_not_supported);
                    return;
                }

                if (!_devicesLog.IsFoundInRange)
                {
                    await UserDialogs.Instance.AlertAsync(Languages.device_not_detected);
                    return;
                }

                if (_devicesLog.APDevice.IsBleBusy)
                {
                    await UserDialogs.Instance.AlertAsync(Languages.device_engaged_in_another_operation);
                    return;
                }

                // Reset before the device starts, so a new session begins at the left edge of the
                // sweep with no advertisement time recorded.
                _currentMeasureIndex = 0;
                _lastMeasureTime = null;

                if (_hasHRRealTime)
                {
                    RealTimeData1 = new ObservableCollection<MeasureMonitorData>();
                    RealTimeData2 = new ObservableCollection<MeasureMonitorData>();
                }

                HistoricData = new ObservableCollection<MeasureMonitorData>();

                // Reset to the normal order on each start, together with _currentMeasureDataIndex.
                _leftRealTimeData = RealTimeData1;
                _rightRealTimeData = RealTimeData2;
                _currentMeasureDataIndex = 1;

                // A false result is turned into an exception so the catch block reports it and
                // leaves Measuring false.
                if (!await _devicesLog.APDevice.MeasureMonitorStartAsync(_measureId))
                {
                    UserDialogs.Instance.Alert(Languages.unable_to_start_the_measurement + Globals.Ble.GetBusyMessage(true));
                    throw new Exception(Languages.unable_to_start_the_measurement);
                }

                Measuring = true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                Measuring = false;
            }
        }

        public async Task StopMonitor()
        {
            if (!_measuring)
            {
                return;
            }

            // Clearing Measuring makes the timer callback return false on its next tick, which
            // ends the timer.
            Measuring = false;
        }

        void StartTimerMeasuring()
        {
            Device.StartTimer(TimeSpan.FromSeconds(0.01), () =>
            {
                // Without both collections the tick changes nothing but keeps the timer alive
                // while Measuring is true.
                if (RealTimeData1 == null || RealTimeData2 == null)
                {
                    return Measuring;
                }

                // The index is raised before it is used, so the first sweep starts at 1 and later
                // sweeps start at 0.
                _currentMeasureIndex++;
                // On a wrap the roles swap, and the collection just filled loses one extra point.
                // With the default of 200, a full collection holds indices 0 to 199, loses two
                // points on the wrap tick and one on each later tick, so it is empty before the
                // next wrap.
                if (_currentMeasureIndex == _measureMaximum)
                {
                    _currentMeasureIndex = 0;

                    if (_currentMeasureDataIndex == 1)
                    {
                        _leftRealTimeData = RealTimeData2;
                        _rightRealTimeData = RealTimeData1;
                        _currentMeasureDataIndex = 2;
                    }
                    else
                    {
                        _leftRealTimeData = RealTimeData1;
                        _rightRealTimeData = RealTimeData2;
                        _currentMeasureDataIndex = 1;
                    }

                    if (_rightRealTimeData.Count > 0)
                    {
                        _rightRealTimeData.RemoveAt(0);
                    }
                }

                if (_rightRealTimeData.Count > 0)
                {
                    _rightRealTimeData.RemoveAt(0);
                }

                // Each tick adds exactly one point to the side being filled, and a 0 is plotted
                // when no sample is waiting.
                if (_nextValues.Count > 0)
                {
                    int x = _nextValues[0];
                    _nextValues.RemoveAt(0);
                    _leftRealTimeData.Add(new MeasureMonitorData() { Index = _currentMeasureIndex, Value = x });
                }
                else
                {
                    _leftRealTimeData.Add(new MeasureMonitorData() { Index = _currentMeasureIndex, Value = 0 });
                }

                OnPropertyChanged("RealTimeData1");
                OnPropertyChanged("RealTimeData2");

                return Measuring;   // True = Repeat again
            });
        }

        void Adapter_DeviceAdvertised(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            // Only advertisements from the monitored device count, and only while that device is
            // measuring.
            if (!_devicesLog.APDevice.Measuring || e.Device.Id != _devicesLog.Id)
            {
                return;
            }

            foreach (var record in e.Device.AdvertisementRecords)
            {
                // A 22-byte manufacturer record that ParseAdvertise accepts marks a measurement,
                // and only the first one after StartMonitor is timed.
                if (record.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.ManufacturerSpecificData
                    && record.Data.Length == 22
                    && _devicesLog.APDevice.ParseAdvertise(record.Data) != null
                    && !_lastMeasureTime.HasValue)
                {
                    _lastMeasureTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Start Monitor Measure Command
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Awaited, so the timer starts after the device checks finish and Measuring
                    // is set.
                    await StartMonitor();
                    // If StartMonitor left Measuring false, the timer ends after its first tick.
                    StartTimerMeasuring();
                });
            }

        }

        /// <summary>
        /// Stop Monitor Measure Command
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new Command(() =>
                {
                    StopMonitor();
                });
            }

        }
    }
}
