/*
 * Collects manually typed vital signs as strings and saves them as one manual workout record, with
 * a measure row for each value. Only measures enabled in the app config whose text parses as a
 * number are stored, so blank fields save nothing. Measures that have a basal range are checked
 * and sent over SignalR before their local save, and a remote sync follows. The view learns the
 * outcome through the Saved and NavigateBack property-change names.
 */
using System;
using System.Collections.Generic;

using Acr.UserDialogs;

using CynoTix.Views;
using BelriTro.Services.Messaging;
using CynoTix.Models.BelriTro;

using BelriTro.ViewModels;

using IxreLio.Models;

using System.Windows.Input;
using Xamarin.Forms;
using BelriTro.Helpers;
using BelriTro.Models;

namespace CynoTix.ViewModels
{
    class ManualMeasureViewModel : BaseViewModel
    {
        /// <summary>
        /// These are signal names, not properties: Saved is raised after a successful save and
        /// NavigateBack when saving fails.
        /// </summary>
        public const string Saved = nameof(Saved);
        public const string NavigateBack = nameof(NavigateBack);

        static string[] _measures;

        /// <summary>
        /// Basal ranges keyed by measure id, loaded in SaveMeasures before any measure is created;
        /// CreateMeasure relies on it being set.
        /// </summary>
        private Dictionary<short, double[]> _rangeValues;

        private string _heartRate;
        private string _systolicPressure;
        private string _diastolicPressure;
        private string _temperature;
        private string _saturation;
        private string _calories;
        private string _hydration;

        

        /// <summary>
        /// Must be set before saving: its Id2 tags every row, and its Id and doctor go with the
        /// SignalR notifications.
        /// </summary>
        public Subjectslog Subjectslog { get; internal set; }

        /// <summary>
        /// Clears every input for a fresh entry; empty strings fail to parse, so they would save
        /// nothing.
        /// </summary>
        internal void NewMeasure()
        {
            HeartRate = "";
            SystolicPressure = "";
            DiastolicPressure = "";
            Temperature = "";
            Saturation = "";
            Hydration = "";
            Calories = "";
        }

        public string HeartRate { get => _heartRate; set => SetProperty(ref _heartRate, value); }
        public string SystolicPressure { get => _systolicPressure; set => SetProperty(ref _systolicPressure, value); }
        public string DiastolicPressure { get => _diastolicPressure; set => SetProperty(ref _diastolicPressure, value); }
        public string Temperature { get => _temperature; set => SetProperty(ref _temperature, value); }
        public string Saturation { get => _saturation; set => SetProperty(ref _saturation, value); }
        public string Calories { get => _calories; set => SetProperty(ref _calories, value); }
        public string Hydration { get => _hydration; set => SetProperty(ref _hydration, value); }

        private async void SaveMeasures()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                var now = DateTime.UtcNow;
                // The workout is created first so its Id can link every measure. Source marks it
                // as manual, and the same UTC time stamps the workout and each measure.
                var workout = new WorkoutsLog { Id = Guid.NewGuid(), Source = (byte)WorkoutSource.Manual, StartDate = now, WorkoutsId = 16, SubjectslogId2 = Subjectslog.Id2 };
                await workout.Create();

                _rangeValues = await MeasuresLimits.GetBasalRangeValues(Subjectslog);

                // Awaited, so the measures are written before the remote sync and the Saved
                // notification.
                await CreateMeasures(workout.Id, now);

                Globals.Ble.SyncRemote(0);

                this.OnPropertyChanged(nameof(Saved));
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                this.OnPropertyChanged(nameof(NavigateBack));
            }
        }

        /// <summary>
        /// Checks the enabled measures in a fixed order, and parsing uses the current culture, so
        /// the decimal separator follows the device locale. Blood pressure is saved only when both
        /// values parse, with systolic in Value1 and diastolic in Value2. Example: heart rate "72"
        /// and systolic "120" with a blank diastolic stores only the heart rate.
        /// </summary>
        private async System.Threading.Tasks.Task CreateMeasures(Guid workoutsLogId, DateTime now)
        {
            byte m;
            double v1, v2;

            if (Globals.AppConfig.Measures.ContainsKey("heartrate"))
            {
                m = (byte)Measure.HeartRate;
                if (double.TryParse(this.HeartRate, out v1))
                {
                    await this.CreateMeasure(workoutsLogId, m, v1, null, now);
                }
            }

            if (Globals.AppConfig.Measures.ContainsKey("bloodpressure"))
            {
                m = (byte)Measure.BloodPressure;
                if (double.TryParse(this.SystolicPressure, out v1) && double.TryParse(this.DiastolicPressure, out v2))
                {
                    await this.CreateMeasure(workoutsLogId, m, v1, v2, now);
                }
            }

            if (Globals.AppConfig.Measures.ContainsKey("temperature"))
            {
                m = (byte)Measure.Temperature;
                if (double.TryParse(this.Temperature, out v1))
                {
                    await this.CreateMeasure(workoutsLogId, m, v1, null, now);
                }
            }

            if (Globals.AppConfig.Measures.ContainsKey("saturation"))
            {
                m = (byte)Measure.SaturationO2;
                if (double.TryParse(this.Saturation, out v1))
                {
                    await this.CreateMeasure(workoutsLogId, m, v1, null, now);
                }
            }

            if (Globals.AppConfig.Measures.ContainsKey("hydration"))
            {
                m = (byte)Measure.Hydration;
                if (double.TryParse(this.Hydration, out v1))
                {
                    await this.CreateMeasure(workoutsLogId, m, v1, null, now);
                }
            }

            if (Globals.AppConfig.Measures.ContainsKey("calories"))
            {
                m = (byte)Measure.Calories;
                if (double.TryParse(this.Calories, out v1))
                {
                    await this.CreateMeasure(workoutsLogId, m, v1, null, now);
                }
            }
        }

        private async System.Threading.Tasks.Task CreateMeasure(Guid workoutsLogId, byte measureId, double value1, double? value2, DateTime dateTimeNow)
        {
            var measuresLog = new MeasuresLog { WorkoutsLogId = workoutsLogId, MeasuresId = measureId, Value1 = value1, TimeStampId = dateTimeNow, SubjectslogId2 = Subjectslog.Id2 };
            
            if (value2.HasValue)
            {
                measuresLog.Value2 = value2.Value;
            }

            // Only measures that have a basal range are checked and notified; the rest are just
            // stored.
            if (_rangeValues.ContainsKey(measuresLog.MeasuresId))
            {
                measuresLog.CheckOverRange(_rangeValues);
                await Globals.SignalR.NotificateMeasureRead(measuresLog, Subjectslog.Id, Subjectslog.GetDoctor(), SignalREventType.MeasureRead);
            }

            // The local save happens after the notification. If SignalR throws, the measure is not
            // stored, and SaveMeasures catches the error.
            await measuresLog.Create();
        }

        public ICommand SaveManualMeasureCommand
        {
            get
            {
                return new Command<string>((arg) =>
                {
                    SaveMeasures();
                });
            }
        }
    }
}
