/*
 * Draws a synthesized ECG trace and records heart-rate variability from a Bluetooth sensor's
 * advertisements. StartCommand resets the collections, starts a 10 ms drawing timer and checks the
 * first associated device. If the device qualifies, the measuring flags are set, the device is
 * disconnected and an advertisement scan begins. Each matching advertisement updates HR, HRV and
 * the beat interval RR, and the timer uses RR to add a pulse to the trace and a beat entry to
 * HrvData. StopCommand ends the scan, reconnects the device and saves the beats as one workout
 * with one measure per beat.
 */
using BelriTro.ViewModels;
using System;
using System.Collections.Generic;
using IxreLio.Models;
using System.Threading.Tasks;
using BelriTro.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Linq;
using Xamarin.Forms.PlatformConfiguration;
using Acr.UserDialogs;
using System.Windows.Input;
using System.Threading;
using BelriTro.Services.Bluetooth.Devices;
using Plugin.BLE.Abstractions;
using System.Collections.ObjectModel;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// One record type serves two roles. Trace samples use Index and carry the waveform amplitude
    /// in HR. Beat entries in HrvData use Count, Timestamp and the HR and HRV readings at that
    /// moment.
    /// </summary>
    class BeatData
    {
        public int Index { get; set; }
        public int Count { get; set; }
        public DateTime Timestamp { get; set; }
        public double HR { get; set; }
        public double HRV { get; set; }
    }

    class HRVViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Samples per sweep: the timer wraps its position back to 0 on reaching this value. At one
        /// tick per 10 ms, each sweep spans about 2 seconds.
        /// </summary>
        private int _ecgMaximum = 200;

        DevicesLog _devicesLog;

        /// <summary>
        /// A value of 1 means EcgData1 is being filled and EcgData2 trimmed, and 2 means the
        /// reverse. It changes only at a wrap in the timer.
        /// </summary>
        private int _currentECGDataIndex = 1;

        Dictionary<short, double[]> _rangeValues;
        private bool _hrvMeasuring;

        public bool HrvMeasuring { get { return _hrvMeasuring; } set { SetProperty(ref _hrvMeasuring, value); } }

        /// <summary>
        /// Queue of waveform values still to draw. A beat fills it, and each tick takes one value
        /// from the front.
        /// </summary>
        List<int> _nextValues = new List<int>();



        private Subjectslog _subjectslog;
        public Subjectslog Subjectslog { get { return _subjectslog; } set { SetProperty(ref _subjectslog, value); } }

        private int _ecgMinimum;
        private int _hr;
        private int _hrv;
        private int _rr;
        private int _beats;

        public BeatData BeatData { get; set; }

        private int _currentECGIndex;
        /// <summary>
        /// _leftECGData receives new samples and _rightECGData loses its oldest one each tick, so
        /// together the two collections show a trace being redrawn over the old one.
        /// </summary>
        private ObservableCollection<BeatData> _leftECGData, _rightECGData;

        public ObservableCollection<BeatData> EcgData1 { get; set; }
        public ObservableCollection<BeatData> EcgData2 { get; set; }

        public ObservableCollection<BeatData> HrvData { get; set; }

        public int EcgMinimum { get { return _ecgMinimum; } set { SetProperty(ref _ecgMinimum, value); } }
        public int EcgMaximum { get { return _ecgMaximum; } set { SetProperty(ref _ecgMaximum, value); } }
        public int HR { get { return _hr; } set { SetProperty(ref _hr, value); } }
        public int HRV { get { return _hrv; } set { SetProperty(ref _hrv, value); } }
        public int RR { get { return _rr; } set { SetProperty(ref _rr, value); } }
        public int Beats { get { return _beats; } set { SetProperty(ref _beats, value); } }

        /// <summary>
        /// Starts measuring only when the first device is an APDeviceS7, found in range and not
        /// busy. Each failed check shows an alert and returns with HrvMeasuring still false.
        /// </summary>
        private async Task StartTest()
        {
            try
            {
                if ((Globals.Ble.DevicesLogMap == null) || (Globals.Ble.DevicesLogMap.Count == 0))
                {
                    await UserDialogs.Instance.AlertAsync(CynoTix.assets.resources.Languages.no_associated_device_to_take_the_measurement);
                    return;
                }
                // Takes the first value the map enumerates; when several devices are associated,
                // only that one is used.
                _devicesLog = System.Linq.Enumerable.ToList(Globals.Ble.DevicesLogMap.Values)[0];

                if (!(_devicesLog.APDevice is APDeviceS7))
                {
                    await UserDialogs.Instance.AlertAsync(CynoTix.assets.resources.Languages.device_type_not_supported);
                    return;
                }
                if (!_devicesLog.IsFoundInRange)
                {
                    await UserDialogs.Instance.AlertAsync(CynoTix.assets.resources.Languages.device_not_detected);
                    return;
                }
                if (_devicesLog.APDevice.IsBleBusy)
                {
                    await UserDialogs.Instance.AlertAsync(CynoTix.assets.resources.Languages.device_engaged_in_another_operation);
                    return;
                }

                _ = await MeasureStartAsync();

                
            }
            catch (Exception exception)
            {
                Globals.ManageException(exception);
            }
        }

        /// <summary>
        /// Both measuring flags are set before anything else, because the advertisement handler
        /// ignores data while APDevice.Measuring is false and the timer runs only while
        /// HrvMeasuring is true. A connected device is disconnected first, and the thread then
        /// sleeps for 200 ms. On an exception both flags are cleared again and false is returned.
        /// </summary>
        public async Task<bool> MeasureStartAsync()
        {
            try
            {
                HrvMeasuring = true;
                _devicesLog.APDevice.Measuring = true;
                DateTime dateTime = DateTime.UtcNow;
                if (_devicesLog.APDevice.IsConnected)
                {
                    await _devicesLog.APDevice.DisconnectAsync();
                    Thread.Sleep(200);
                }
                Globals.Ble.Adapter.DeviceAdvertised += Adapter_DeviceAdvertised;
                Globals.Ble.StartScanForAdvertise();
                return true;
            }
            catch (Exception exception)
            {
                Globals.ManageException(exception);
                HrvMeasuring = false;
                _devicesLog.APDevice.Measuring = false;
                return false;
            }
        }

        /// <summary>
        /// TransformData runs before the flags are cleared. Clearing HrvMeasuring stops the timer
        /// at its next tick; the handler is then removed, scanning stopped and the device
        /// reconnected.
        /// </summary>
        public async Task MeasureStopAsync()
        {
            if (!_hrvMeasuring)
                return;

            TransformData();

            HrvMeasuring = false;
            _devicesLog.APDevice.Measuring = false;
            try
            {
                Globals.Ble.Adapter.DeviceAdvertised -= Adapter_DeviceAdvertised;
                await Globals.Ble.StopScan();
                await _devicesLog.APDevice.ConnectAsync();
            }
            catch (Exception exception)
            {
                Globals.ManageException(exception);
            }
        }

        /// <summary>
        /// Runs every 10 ms for as long as the callback returns true, that is, while HrvMeasuring
        /// holds. StartCommand starts the timer before StartTest, so when a device check fails, the
        /// first tick draws one sample and then stops the timer.
        /// </summary>
        private void StartTimerMeasuring()
        {
            Device.StartTimer(TimeSpan.FromSeconds(0.01), () =>
            {
                _currentECGIndex++;
                // At a wrap the two collections swap roles, and the one that becomes the trimmed
                // collection loses one extra point on top of the removal below.
                if (_currentECGIndex == _ecgMaximum)
                {
                    _currentECGIndex = 0;
                    if (_currentECGDataIndex == 1)
                    {
                        _leftECGData = EcgData2;
                        _rightECGData = EcgData1;
                        _currentECGDataIndex = 2;
                    }
                    else
                    {
                        _leftECGData = EcgData1;
                        _rightECGData = EcgData2;
                        _currentECGDataIndex = 1;
                    }

                    if (_rightECGData.Count > 0)
                        _rightECGData.RemoveAt(0);
                }

                var now = DateTime.Now;
                // No beat is drawn until an advertisement has set _lastHeartBeat and a positive
                // RR. With RR at 800 ms, a beat fires on the first tick after 800 ms have passed,
                // roughly every 80 ticks, and the next interval is timed from that tick.
                if (_lastHeartBeat != null && RR > 0)
                {
                    if (now > _lastHeartBeat.Value.AddMilliseconds(RR))
                    {
                        _beatCount++;
                        // Queues a three-point pulse that is drawn on this tick and the next two,
                        // after which samples fall back to 0.
                        _nextValues = new List<int> { 8, -4, 0 };


                        // Records the current readings with the running count. TransformData
                        // prints these entries and SaveMeasures stores them.
                        BeatData = new BeatData { Index = _currentECGIndex, Count = _beatCount, Timestamp = now, HR = HR, HRV = HRV };

                        HrvData.Add(BeatData);
                        OnPropertyChanged("HrvData");
                        _lastHeartBeat = now;
                    }
                }


                if (_rightECGData.Count > 0)
                    _rightECGData.RemoveAt(0);

                if (_nextValues.Count > 0)
                {
                    var ecg = _nextValues[0];
                    _nextValues.RemoveAt(0);
                    _leftECGData.Add(new BeatData { Index = _currentECGIndex, HR = ecg });
                }
                else
                    _leftECGData.Add(new BeatData { Index = _currentECGIndex, HR = 0 });

                OnPropertyChanged("EcgData1");
                OnPropertyChanged("EcgData2");

                // Returning false ends the timer after this tick.
                return _hrvMeasuring;
            });
        }

        /// <summary>
        /// Accepts only advertisements from the measured device while measuring, and only
        /// manufacturer-specific records exactly 22 bytes long. Records for which ParseAdvertise
        /// returns null are ignored.
        /// </summary>
        private void Adapter_DeviceAdvertised(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceEventArgs e)
        {
            if (!_devicesLog.APDevice.Measuring)
                return;
            if (e.Device.Id != _devicesLog.Id)
                return;
            foreach (AdvertisementRecord advertisementRecord in e.Device.AdvertisementRecords)
                if ((advertisementRecord.Type == AdvertisementRecordType.ManufacturerSpecificData) && (advertisementRecord.Data.Length == 22))
                {
                    AdvertiseLog advertiseLogs = _devicesLog.APDevice.ParseAdvertise(advertisementRecord.Data);
                    if (advertiseLogs != null)
                    {
                        HR = advertiseLogs.HeartRate;
                        HRV = advertiseLogs.HeartRateVariability;
                        // Beat interval in ms derived from beats per minute: HR 75 gives
                        // 60/75*1000 = 800.
                        RR = (int)((60.0 / HR) * 1000.0);

                        // Set only on the first valid reading, so beat timing starts from then;
                        // later readings change only HR, HRV and RR.
                        if (_lastHeartBeat == null)
                            _lastHeartBeat = DateTime.Now;
                    }
                }
        }

        DateTime? _lastHeartBeat = null;
        int _beatCount = 0;


        /// <summary>
        /// Clears the trace and beat collections and makes EcgData1 the filled collection again. It
        /// must run before StartTimerMeasuring, whose first tick reads these fields.
        /// </summary>
        private void LoadData()
        {
            _currentECGIndex = 0;
            Beats = 0;
            _lastHeartBeat = null;
            HRV = 0;
            EcgData1 = new ObservableCollection<BeatData>();
            EcgData2 = new ObservableCollection<BeatData>();
            HrvData = new ObservableCollection<BeatData>();

            _leftECGData = EcgData1;
            _rightECGData = EcgData2;
            _currentECGDataIndex = 1;
        }

        /// <summary>
        /// Prints each beat to the console as Count;HR;HRV, for example 3;75;42, and copies the HRV
        /// values into a local array.
        /// </summary>
        private void TransformData()
        {
            foreach (BeatData b in HrvData)
                Console.WriteLine(b.Count.ToString() + ";" + b.HR.ToString() + ";" + b.HRV.ToString());

            double[] ecg = new double[HrvData.Count];
            for (int c = 0; c < ecg.Length; c++)
                ecg[c] = HrvData[c].HRV;
        }

        /// <summary>
        /// Stores one WorkoutsLog for the session and one MeasuresLog per recorded beat, linked by
        /// the workout's Id and carrying the beat's HRV and its local timestamp, then triggers a
        /// remote sync. An empty HrvData still creates the workout. The loading dialog is hidden in
        /// finally, on success or failure.
        /// </summary>
        private async Task SaveMeasures ()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // Loads the logged-in subject once; its Id2 goes on every record below.
                if (Subjectslog == null)
                    Subjectslog = await Subjectslog.FindLoggedUser();

                DateTime dateTime = DateTime.UtcNow;

                WorkoutsLog workoutsLog = new WorkoutsLog
                {
                    Id = Guid.NewGuid(),
                    Source = (byte)Source.Remote,
                    StartDate = dateTime,
                    WorkoutsId = 11,
                    SubjectslogId2 = Subjectslog.Id2,
                };
                await workoutsLog.Create();

                foreach (BeatData b in HrvData)
                {
                    MeasuresLog measuresLog = new MeasuresLog
                    {
                        WorkoutsLogId = workoutsLog.Id,
                        MeasuresId = 62,
                        Value1 = b.HRV,
                        TimeStampId = b.Timestamp,
                        SubjectslogId2 = Subjectslog.Id2
                    };
                    await measuresLog.Create();
                }
                Globals.Ble.SyncRemote();

            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion Properties

        /// <summary>
        /// Each command is rebuilt on every read. StartCommand does nothing while measuring, and
        /// StopCommand does nothing while idle. Neither awaits the async work it starts, so
        /// SaveMeasures begins as soon as MeasureStopAsync first yields.
        /// </summary>
        public ICommand StartCommand => new Command(() => { if (_hrvMeasuring) return; LoadData(); StartTimerMeasuring(); StartTest(); });
        public ICommand StopCommand => new Command(() => { if (!_hrvMeasuring) return; MeasureStopAsync(); SaveMeasures(); });
        public ICommand TransformCommand => new Command(() => TransformData());
    }
}
