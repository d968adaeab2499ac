/*
 * Runs a live measurement session for one subject and one configured measure, keeping the latest
 * reading, the per-session extremes and the list of readings for binding. Init sets the subject
 * and measure. StartMonitor then loads per-measure limit ranges, checks the first registered
 * device, starts monitoring on it and subscribes OnBleEvent to the global BLE event. Each
 * MeasureRead reading passes through UpdateMeasureData and, when a notification user id was given,
 * is also sent over SignalR together with the start and end events. StopMonitor clears Measuring,
 * which also ends the progress timer, then unsubscribes and stops the device.
 */
using CynoTix.assets.resources;
using CynoTix.Services.AppConfig;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Messaging;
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
    /// <summary>
    /// Data point for the real-time sweep charts: Index is the x position within the current sweep
    /// and Value is the plotted sample.
    /// </summary>
    class MeasureMonitorData
    {
        public int Index { get; set; }
        public int Count { get; set; }
        public DateTime Timestamp { get; set; }
        public double Value { get; set; }
    }

    public class MeasuresMonitorViewModel : BaseViewModel
    {
        DevicesLog _devicesLog;

        /// <summary>
        /// Maps a measure key to a two-element array of minimum and maximum limits, rebuilt by
        /// InitRangeValues; blood pressure is stored under two keys, systolicpressure and
        /// diastolicpressure.
        /// </summary>
        public Dictionary<String, double[]> RangeValues;

        /// <summary>
        /// When non-null, readings and the start and end events are sent over SignalR to this id;
        /// each start overwrites it, so a later start without an id stops the forwarding.
        /// </summary>
        string _currentNotificationUserId;

        bool _measuring;
        public bool Measuring
        {
            get => _measuring;
            set => SetProperty(ref _measuring, value);
        }

        bool _chart2Visible;
        public bool Chart2Visible
        {
            get => _chart2Visible;
            set => SetProperty(ref _chart2Visible, value);
        }

        double _measuringProgress;
        public double MeasuringProgress
        {
            get => _measuringProgress;
            set => SetProperty(ref _measuringProgress, value);
        }

        Subjectslog _subjectslog;
        public Subjectslog Subjectslog
        {
            get => _subjectslog;
            set => SetProperty(ref _subjectslog, value);
        }

        MeasureConfig _measureConfig;
        public MeasureConfig MeasureConfig
        {
            get => _measureConfig;
            set => SetProperty(ref _measureConfig, value);
        }

        public ObservableCollection<MeasuresLog> MeasureData { get; set; }

        MeasuresLog _measureMinimum;
        public MeasuresLog MeasureMinimum
        {
            get => _measureMinimum;
            set => SetProperty(ref _measureMinimum, value);
        }

        MeasuresLog _measureMaximum;
        public MeasuresLog MeasureMaximum
        {
            get => _measureMaximum;
            set => SetProperty(ref _measureMaximum, value);
        }


        MeasuresLog _measure2Minimum;
        public MeasuresLog Measure2Minimum
        {
            get => _measure2Minimum;
            set => SetProperty(ref _measure2Minimum, value);
        }

        MeasuresLog _measure2Maximum;
        public MeasuresLog Measure2Maximum
        {
            get => _measure2Maximum;
            set => SetProperty(ref _measure2Maximum, value);
        }

        int _currentIndex;

        MeasuresLog _currentValue;
        public MeasuresLog CurrentValue
        {
            get => _currentValue;
            set => SetProperty(ref _currentValue, value);
        }

        /// <summary>
        /// Must run before StartMonitor, which uses MeasureConfig.Id and the subject for limits,
        /// the device start and the SignalR ids.
        /// </summary>
        public void Init(MeasureConfig measureConfig, Subjectslog subjectslog)
        {
            Subjectslog = subjectslog;
            MeasureConfig = measureConfig;
            Chart2Visible = measureConfig.Key == "bloodpressure";
        }

        void OnBleEvent(object sender, BelriTro.Services.Bluetooth.BleEventArgs e)
        {
            // Readings for other measures are dropped inside UpdateMeasureData but are still
            // forwarded to the notification user below.
            if (e.Type == BleEventType.MeasureRead)
            {
                UpdateMeasureData(e.Measure);

                if (_currentNotificationUserId != null)
                {
                    Globals.SignalR.NotificateMeasureRead(e.Measure, Subjectslog.Id, _currentNotificationUserId, SignalREventType.MeasureRead);
                }
            }
        }


        public async Task InitRangeValues()
        {
            RangeValues = new Dictionary<string, double[]>();

            // Limits stored for workout id 0 take precedence; the template list is the fallback
            // for measures that have no stored entry.
            List<MeasuresLimits> workoutsMeasuresSettingsList = await MeasuresLimits.GetAllByWorkoutId(0, _subjectslog);

            List<MeasuresLimits> baseWorkoutMeasuresSettings = MeasuresLimits.GetWorkoutMeasuresSettingsTemplate(_subjectslog);

            RangeValues = new Dictionary<string, double[]>();

            foreach (var m in Globals.AppConfig.Measures.Values)
            {
                // Blood pressure has no single range, so it is split into measure ids 10 and 11
                // under separate keys.
                if (m.Key.Equals("bloodpressure"))
                {
                    await InitRangeValuesMeasure(workoutsMeasuresSettingsList, baseWorkoutMeasuresSettings, 10, "systolicpressure");
                    await InitRangeValuesMeasure(workoutsMeasuresSettingsList, baseWorkoutMeasuresSettings, 11, "diastolicpressure");
                }
                else
                {
                    await InitRangeValuesMeasure(workoutsMeasuresSettingsList, baseWorkoutMeasuresSettings, m.Id, m.Key);
                }
            }
        }

        /// <summary>
        /// Takes the first limit with the given measure id, searching the workout list and then the
        /// template, and stores its MinValue and MaxValue under measureKey; if neither list has
        /// one, the range stays {0, 0}. Example: no workout entry for id 10 and a template entry of
        /// 90 to 140 gives RangeValues["systolicpressure"] = {90, 140}.
        /// </summary>
        private async Task InitRangeValuesMeasure(List<MeasuresLimits> workoutsMeasuresSettingsList, List<MeasuresLimits> baseWorkoutMeasuresSettings, byte measureId, string measureKey)
        {
            double[] dRanges = new double[2];

            MeasuresLimits m = workoutsMeasuresSettingsList.FirstOrDefault(item => item.MeasuresId == measureId);
            if (m == null)
            {
                m = baseWorkoutMeasuresSettings.FirstOrDefault(item => item.MeasuresId == measureId);
            }
            
            if (m != null)
            {
                dRanges[0] = m.MinValue;
                dRanges[1] = m.MaxValue;
            }

            // Dictionary.Add throws when the key already exists, so each key can be produced only
            // once per InitRangeValues run.
            RangeValues.Add(measureKey, dRanges);
        }

        private async Task UpdateMeasureData(MeasuresLog measure)
        {
            if (_measureConfig.Id != measure.MeasuresId)
            {
                return;
            }
            // The bound properties and collection change inside this main-thread callback because
            // they drive the UI.
            Device.BeginInvokeOnMainThread(() =>
            {

                CurrentValue = measure;

                // Extremes use strict comparisons on Value1, so a tie keeps the earlier reading.
                // Example: Value1 readings of 120, 115 and 130 leave the 115 reading as the
                // minimum and the 130 reading as the maximum.
                if (MeasureMinimum == null || MeasureMinimum.Value1 > CurrentValue.Value1)
                {
                    MeasureMinimum = CurrentValue;
                }

                if (MeasureMaximum == null || MeasureMaximum.Value1 < CurrentValue.Value1)
                {
                    MeasureMaximum = CurrentValue;
                }

                // The second pair is tracked only for readings with a positive Value2, so readings
                // with 0 there never touch it.
                if (CurrentValue.Value2 > 0)
                {
                    if (Measure2Minimum == null || Measure2Minimum.Value2 > CurrentValue.Value2)
                    {
                        Measure2Minimum = CurrentValue;
                    }

                    if (Measure2Maximum == null || Measure2Maximum.Value2 < CurrentValue.Value2)
                    {
                        Measure2Maximum = CurrentValue;
                    }
                }

                // MeasureData is created in StartMonitor before OnBleEvent is subscribed, so it
                // exists whenever this runs.
                MeasureData.Add(CurrentValue);
                OnPropertyChanged("MeasureData");
            });
        }

        public async Task StartMonitor(string notificationUserId = null)
        {
            // Called before the try block, so a failure while loading limits reaches the caller
            // instead of ManageException.
            await InitRangeValues();

            _currentNotificationUserId = notificationUserId;

            try
            {
                // Each failed check shows an alert and returns with Measuring still false and no
                // handler subscribed.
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

                // A fresh collection per session; the earlier readings are dropped, and the
                // minimum and maximum are reset here.
                MeasureData = new ObservableCollection<MeasuresLog>();
                MeasureMinimum = null;
                MeasureMaximum = null;
                Measure2Minimum = null;
                Measure2Maximum = null;

                // A false result is turned into an exception so the catch block reports it;
                // Measuring is still false at that point, so StopMonitor is skipped.
                if (!await _devicesLog.APDevice.MeasureMonitorStartAsync(_measureConfig.Id))
                {
                    UserDialogs.Instance.Alert(Languages.unable_to_start_the_measurement + Globals.Ble.GetBusyMessage(true));
                    throw new Exception(Languages.unable_to_start_the_measurement);
                }

                Measuring = true;
                if (_currentNotificationUserId != null)
                {
                    await Globals.SignalR.NotificateClientEvent(new SignalREventArgs()
                    {
                        Payload = new MeasureMessagePayload() { Background = false, Monitor = true, MeasureId = _measureConfig.Id },
                        SourceSubjectslogid = _subjectslog.Id,
                        DestSubjectslogid = _currentNotificationUserId,
                        Type = SignalREventType.MeasureStart
                    });
                }

                // Started after Measuring is set, because the timer callback keeps repeating only
                // while Measuring is true.
                StartTimerProgress();

                Globals.Ble.BleEvent += OnBleEvent;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                // Only a failure after Measuring was set, such as in the SignalR start
                // notification, needs the device stopped and the handler removed.
                if (Measuring)
                {
                    await StopMonitor();
                }
                Measuring = false;
            }
        }

        void StartTimerProgress()
        {
            // Every 0.1 s the progress grows by 0.005 and returns to 0 once it passes 1, so one
            // cycle takes about 200 ticks, roughly 20 seconds.
            Device.StartTimer(TimeSpan.FromSeconds(0.1), () =>
            {
                MeasuringProgress += 0.005;
                if (MeasuringProgress > 1) MeasuringProgress = 0;
                return Measuring;   // True = Repeat again
            });
        }

        public async Task StopMonitor()
        {
            // A second call, or a call after a failed start, returns at once.
            if (!_measuring)
            {
                return;
            }

            // Measuring is cleared and the handler removed before the device is stopped, so
            // MeasureRead events are no longer handled during the stop.
            Measuring = false;
            Globals.Ble.BleEvent -= OnBleEvent;
            try
            {
                await _devicesLog.APDevice.MeasureMonitorStopAsync();

                if (_currentNotificationUserId != null)
                {
                    await Globals.SignalR.NotificateClientEvent(new SignalREventArgs()
                    {
                        Payload = new MeasureMessagePayload() { Background = false, Monitor = true, MeasureId = _measureConfig.Id },
                        SourceSubjectslogid = _subjectslog.Id,
                        DestSubjectslogid = _currentNotificationUserId,
                        Type = SignalREventType.MeasureEnd
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures while stopping are only reported; Measuring stays false either way.
                Globals.ManageException(ex);
            }
        }

        /// <summary>
        /// Start Monitor Measure Command
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Starts without a notification user id, so nothing is sent over SignalR; the
                    // returned task is not awaited.
                    StartMonitor(null);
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
