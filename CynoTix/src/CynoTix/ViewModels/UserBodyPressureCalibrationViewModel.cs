/*
 * Runs blood-pressure calibration of a subject's associated device from manually entered systolic
 * and diastolic values. OnAppearing loads past calibration records and the subject's devices,
 * selecting the first device. Calibrate validates the input, connects, subscribes to device events
 * and starts calibration together with a one-second watchdog timer. A device result or the timeout
 * ends in CalibrationEnd, which releases the device and, on success, saves a manual record and
 * reloads the history. Outcomes reach the view as change notifications for the names DeviceError,
 * CalibrationError and CalibrationSuccess, which are not properties here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTro.ViewModels;
using IxreLio.Models;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using CynoTix.assets.resources;
using Xamarin.Forms;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    class UserBodyPressureCalibrationViewModel : BaseViewModel
    {
        public Subjectslog Subjectslog { get; internal set; }

        DevicesLog _devicesLog;
        public DevicesLog DevicesLog
        {
            get => _devicesLog;
            set => SetProperty(ref _devicesLog, value);
        }

        string _systolic;
        public string Systolic
        {
            get => _systolic;
            set => SetProperty(ref _systolic, value);
        }

        string _diastolic;
        public string Diastolic
        {
            get => _diastolic;
            set => SetProperty(ref _diastolic, value);
        }

        public string _systolicError;
        public string _diastolicError;
        public string SystolicError
        {
            get => _systolicError;
            set => SetProperty(ref _systolicError, value);
        }
        public string DiastolicError
        {
            get => _diastolicError;
            set => SetProperty(ref _diastolicError, value);
        }

        public int _calibrationProgress;
        public int CalibrationProgress
        {
            get => _calibrationProgress;
            set => SetProperty(ref _calibrationProgress, value);
        }

        public bool _calibrating;
        public bool Calibrating
        {
            get => _calibrating;
            set => SetProperty(ref _calibrating, value);
        }

        ObservableCollection<DevicesLog> _devicesLogs;

        private List<MeasuresLog> _calibrationHistory = new List<MeasuresLog>();

        public List<MeasuresLog> CalibrationHistory
        {
            get => _calibrationHistory;
            set => SetProperty(ref _calibrationHistory, value);
        }

        public override async void OnAppearing()
        {
            await LoadHistoryList();
            await LoadUserDevices();
        }

        public ObservableCollection<DevicesLog> DevicesLogs
        {
            get => _devicesLogs;
            set => SetProperty(ref _devicesLogs, value);
        }

        private async Task LoadUserDevices()
        {
            // An empty list shows an alert and leaves DevicesLog null, so a later Calibrate
            // reaches its catch and raises CalibrationError.
            List<DevicesLog> _userDevices = Globals.Ble.GetUserDevicesLogs(Subjectslog.Id2);
            DevicesLogs = new ObservableCollection<DevicesLog>(_userDevices);
            if (_userDevices.Count == 0)
            {
                UserDialogs.Instance.Alert(Languages.no_associated_device_to_perform_calibration, null, null);
                DevicesLog = null;
            }
            else
            {
                DevicesLog = _userDevices[0];
            }
        }

        public async Task LoadHistoryList()
        {
            // Reads every record with measure id 105, the id SaveCalibration writes, from a fixed
            // early start up to now in UTC.
            DateTime from = new DateTime(2015, 1, 1);
            DateTime to = DateTime.Now.ToUniversalTime();
            CalibrationHistory = await MeasuresLog.GetByMeasureDate(105, Subjectslog, from, to);
        }


        public async Task SaveCalibration()
        {
            // int.Parse relies on ValidateForm having accepted both strings first.
            DateTime timestamp = DateTime.Now.ToUniversalTime();
            var calibrationRecord = new MeasuresLog
            {
                DevicesId = _devicesLog.Id,
                SubjectslogId2 = Subjectslog.Id2,
                MeasuresId = 105,
                Source = MeasuresLog.SourceType.Manual,
                TimeStampId = timestamp,
                Value1 = int.Parse(Systolic),
                Value2 = int.Parse(Diastolic),
                AlgorithmsId = 1
            };

            await calibrationRecord.Create();
        }

        /// <summary>
        /// A systolic value below 100 or a diastolic value above 120 is flagged, so "95" sets
        /// SystolicError. Non-numeric text throws in int.Parse and returns false without setting
        /// either error text.
        /// </summary>
        public bool ValidateForm()
        {
            bool result = true;
            try
            {
                SystolicError = null;
                DiastolicError = null;

                if (String.IsNullOrEmpty(Systolic) || int.Parse(Systolic) < 100)
                {
                    SystolicError = "empty";
                    result = false;
                }

                if (String.IsNullOrEmpty(Diastolic) || int.Parse(Diastolic) > 120)
                {
                    DiastolicError = "empty";
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        private void StartTimerCalibration()
        {
            // Counts seconds and ends calibration as a failure on the 61st tick. Returning
            // Calibrating stops the timer on the first tick after CalibrationEnd has cleared it.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                CalibrationProgress++;
                if (CalibrationProgress > 60)
                {
                    CalibrationEnd(false);
                    return false;
                }
                return Calibrating;
            });
        }

        /// <summary>
        /// Unsubscribes first so late device events cannot call this again; disconnect errors are
        /// swallowed so the save still runs.
        /// </summary>
        private async Task CalibrationEnd(bool success)
        {
            Calibrating = false;
            _devicesLog.APDevice.Communicating = false;
            _devicesLog.APDevice.DeviceEvent -= APDevice_DeviceEvent;

            try{
                await _devicesLog.APDevice.DisconnectAsync();
            }catch{}

            if(success)
            {
                await SaveCalibration();
                await LoadHistoryList();
                OnPropertyChanged("CalibrationSuccess");
            } 
            else 
            {
                OnPropertyChanged("CalibrationError");
            }
        }

        private async Task Calibrate()
        {
            try {
                if (ValidateForm())
                {
                    UserDialogs.Instance.ShowLoading();
                    CalibrationProgress = 0;
                    Calibrating = true;
                    // A device that is out of range or busy with another BLE exchange is rejected
                    // before connecting.
                    if (!_devicesLog.IsFoundInRange || _devicesLog.APDevice.IsBleBusy)
                    {
                        OnPropertyChanged("DeviceError");
                        Calibrating = false;
                        return;
                    } 
                    if (!await _devicesLog.APDevice.ConnectAsync())
                    {
                        OnPropertyChanged("DeviceError");
                        Calibrating = false;
                        return;
                    }
                    // CalibrationEnd removes the handler again.
                    _devicesLog.APDevice.DeviceEvent += APDevice_DeviceEvent;
                    _devicesLog.APDevice.Communicating = true;
                    // byte.Parse throws for values above 255, and the catch turns that into
                    // CalibrationError.
                    if (!await _devicesLog.APDevice.StartCalibratePlethysmographAsync(byte.Parse(Systolic), byte.Parse(Diastolic)))
                    {
                        OnPropertyChanged("CalibrationError");
                        Calibrating = false;
                        return;
                    }
                    StartTimerCalibration();
                }
            }
            catch (Exception)
            {
                OnPropertyChanged("CalibrationError");
            }
        }

        /// <summary>
        /// Calibrate's task is discarded, and its own catch handles failures.
        /// </summary>
        public ICommand CalibrateCommand => new Command(() => Calibrate());

        /// <summary>
        /// Error and failure events end the calibration as a failure and the two success events as
        /// a success; other event types are ignored.
        /// </summary>
        private void APDevice_DeviceEvent(object sender, APDeviceEvent e)
        {
            if (e.Type == APDeviceEventType.CalibrationBPError || e.Type == APDeviceEventType.CalibrationFailed)
            {
                CalibrationEnd(false);
            } 
            else if(e.Type == APDeviceEventType.CalibrationBPSuccess || e.Type == APDeviceEventType.CalibrationSuccessfull)
            {
                CalibrationEnd(true);
            }
        }
    }
}
