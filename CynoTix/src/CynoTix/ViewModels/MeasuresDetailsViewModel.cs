/*
 * Backs a detail screen that charts one health measure at a time for one subject, over a day, week
 * or month window ending on a chosen date. Navigation commands and property setters change the
 * current measure, range or date, and each change funnels into UpdateDataSource. UpdateDataSource
 * fetches the logs for the window, builds the chart series, colours heart-rate points by zone and
 * reloads the latest, minimum and maximum summaries before raising change notifications. Nothing
 * loads until SetChartsReady has been called. A Bluetooth listener, attached in OnAppearing and
 * detached in OnDisappearing, reloads the data when a device or remote sync finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CynoTix.Models;
using CynoTix.Services.AppConfig;
using BelriTro.DataSources;
using BelriTro.Models;
using BelriTro.Services;
using BelriTro.Services.Bluetooth;
using BelriTro.ViewModels;
using IxreLio.Models;
using Xamarin.Forms;
using static CynoTix.Services.AppConfig.AppConfig;
using SubjectsLog = IxreLio.Models.Subjectslog;
using Acr.UserDialogs;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// The view model for one subject's measure details; the subject is fixed at construction and
    /// all queries use its Id2 or the log object itself.
    /// </summary>
    public class MeasuresDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Position of the current measure inside _measuresIndexes; PrevMeasure and NextMeasure
        /// move it with wrap-around.
        /// </summary>
        public int CurrentMeasureIndex;
        /// <summary>
        /// Maps a measure key to a two-element array holding the lower and upper limit, in that
        /// order; filled by InitRangeValues.
        /// </summary>
        public Dictionary<string, double[]> RangeValues;
        private Dictionary<string, OverRangeReset> _overRangeResets;
        private MeasureConfig _currentMeasure;
        /// <summary>
        /// Static, so every instance shares it; each InitData call rebuilds it from the configured
        /// measures.
        /// </summary>
        private static string[] _measuresIndexes;
        private string _currentRange;
        private bool _isChartVisible = true;
        private bool _uiReady = true;
        private bool _chartsReady;
        private string _currentNotificationUserId;
        private int _gridContainerHeight;
        private SubjectsLog _subjectslog;
        private bool _blockUI;
        private List<int> _deviceLimitsHRValues;

        /// <summary>
        /// Six colours: index 0 marks a missing sample, and indices 0 to 5 match the values
        /// GetHRLimitIndex can return for five heart-rate thresholds.
        /// </summary>
        private Color[] _rangeColors = new Color[]
        {
            Color.FromHex("C5C5C5"),
            Color.FromHex("24A1F3"),
            Color.FromHex("114AAF"),
            Color.FromHex("19D43B"),
            Color.FromHex("FFA300"),
            Color.FromHex("F64C3D")
        };

        public SubjectsLog Subjectslog
        {
            get => _subjectslog; set => SetProperty(ref _subjectslog, value);
        }

        public bool BlockUI
        {
            get => _blockUI; set => SetProperty(ref _blockUI, value);
        }

        public bool IsChartVisible
        {
            get => _isChartVisible;
            set => SetProperty(ref _isChartVisible, value);
        }

        public bool UIReady
        {
            get => _uiReady; set => SetProperty(ref _uiReady, value);
        }

        /// <summary>
        /// Reads through _currentMeasure, so the CurrentMeasure setter raises this name as well.
        /// </summary>
        public string CurrentMeasureIcon => _currentMeasure.Icon;
        public MeasureConfig CurrentMeasure
        {
            get => _currentMeasure;
            set
            {
                // Only a change of Key counts, so assigning another config object with the same
                // key is ignored and causes no reload.
                if (_currentMeasure.Key != value.Key)
                {
                    _currentMeasure = value;
                    base.OnPropertyChanged("CurrentMeasure");
                    base.OnPropertyChanged("CurrentMeasureIcon");
                    // The returned task is not awaited, so the setter returns before the reload
                    // finishes.
                    UpdateDataSource();
                }
            }
        }
        public string CurrentRange
        {
            get => _currentRange;
            set 
            {
                if (_currentRange != value)
                {
                    _currentRange = value;
                    OnPropertyChanged("CurrentRange");
                    // Like CurrentMeasure, a changed range starts a reload without awaiting it.
                    UpdateDataSource();
                }
            }
        }
        /// <summary>
        /// Zero ticks, so the first ChartDateCommand with a real date always passes the equality
        /// check.
        /// </summary>
        private DateTime _currentChartDate = new DateTime(0);
        
        /// <summary>
        /// Holds the date of the last reload triggered by ChartDateCommand, while ChartDate holds
        /// the date the picker currently shows.
        /// </summary>
        public DateTime CurrentChartDate 
        { 
            get => _currentChartDate; set => SetProperty(ref _currentChartDate, value);
        }
        
        private DateTime _chartDate;
        public DateTime ChartDate
        {
            get => _chartDate; set => SetProperty(ref _chartDate, value);
        }

        private MeasuresLogsDataSource _currentDataSource;
        private MeasuresLogsDataSource _currentDataSource2;
        private List<Color> _currentDataSourceColors;

        public MeasuresLogsDataSource CurrentDataSource
        {
            get => _currentDataSource; set => SetProperty(ref _currentDataSource, value);
        }
        public MeasuresLogsDataSource CurrentDataSource2
        {
            get => _currentDataSource2; set => SetProperty(ref _currentDataSource2, value);
        }
        public List<Color> CurrentDataSourceColors
        {
            get => _currentDataSourceColors; 
            set => SetProperty(ref _currentDataSourceColors, value); 
        }

        private MeasuresLogData _lastMeasure = new MeasuresLogData();
        private MeasuresLogData _minMeasure = new MeasuresLogData();
        private MeasuresLogData _maxMeasure = new MeasuresLogData();
        private MeasuresLogData _lastMeasure2 = new MeasuresLogData();
        private MeasuresLogData _minMeasure2 = new MeasuresLogData();
        private MeasuresLogData _maxMeasure2 = new MeasuresLogData();
        public MeasuresLogData LastMeasure
        {
            get => _lastMeasure; set => SetProperty(ref _lastMeasure, value);
        }
        public MeasuresLogData MinMeasure
        {
            get => _minMeasure; set => SetProperty(ref _minMeasure, value);
        }
        public MeasuresLogData MaxMeasure
        {
            get => _maxMeasure; set => SetProperty(ref _maxMeasure, value);
        }
        public MeasuresLogData LastMeasure2
        {
            get => _lastMeasure2;
            set => SetProperty(ref _lastMeasure2, value);
        }
        public MeasuresLogData MinMeasure2
        {
            get => _minMeasure2;
            set => SetProperty(ref _minMeasure2, value);
        }
        public MeasuresLogData MaxMeasure2
        {
            get => _maxMeasure2;
            set => SetProperty(ref _maxMeasure2, value);
        }

        private List<MeasuresLog> _currentRawDataSource;
        private List<MeasuresLog> _currentRawDataSource2;
        public List<MeasuresLog> CurrentRawDataSource
        {
            get => _currentRawDataSource; 
            set 
            { 
                SetProperty(ref _currentRawDataSource, value);
                // Row height arithmetic: 4 rows give 4 * 35 + 10 = 150.
                _gridContainerHeight = _currentRawDataSource.Count * 35 + 10;
                OnPropertyChanged("GridContainerHeight");
            }
        }
        public List<MeasuresLog> CurrentRawDataSource2
        {
            get => _currentRawDataSource2; 
            set 
            { 
                SetProperty(ref _currentRawDataSource2, value); 
                // Both raw setters write the same height field, so whichever list was assigned
                // last decides the height.
                _gridContainerHeight = _currentRawDataSource2.Count * 35 + 10;
                OnPropertyChanged("GridContainerHeight");
            }
        }
        private bool _listening = false;

        public MeasuresDetailsViewModel(string startMeasurePage, SubjectsLog subjectslog)
        {
            Subjectslog = subjectslog;
            InitData(startMeasurePage);
        }

        /// <summary>
        /// Records the measure keys in the order Measures.Values enumerates them, and stores the
        /// index of the start page as CurrentMeasureIndex. If no key matches, the index stays 0.
        /// </summary>
        private void InitData(string startMeasurePage)
        {
            int c = 0;
            _measuresIndexes = new string[Globals.AppConfig.Measures.Count];
            foreach (var measure in Globals.AppConfig.Measures.Values)
            {
                _measuresIndexes[c] = measure.Key;
                if (measure.Key.Equals(startMeasurePage))
                {
                    CurrentMeasureIndex = c;
                }
                c++;
            }
            // Both fields are assigned directly rather than through their setters, so construction
            // raises no notifications and starts no reload.
            _currentRange = "day";
            _currentMeasure = Globals.AppConfig.Measures[startMeasurePage];
        }

        public async override void OnAppearing()
        {
            // Sets the picker to today on every appearance; the data reload only happens once
            // ChartDateCommand or another trigger runs UpdateDataSource.
            ChartDate = DateTime.Now;
            AttachListeners();
        }

        public override void OnDisappearing()
        {
            DetachListeners();
        }

        /// <summary>
        /// Must be balanced with DetachListeners: a second attach without a detach would subscribe
        /// the handler twice and reload twice per sync.
        /// </summary>
        private void AttachListeners()
        {
            _listening = true;
            Globals.Ble.BleEvent += OnBleEvent;
        }

        private void DetachListeners()
        {
            Globals.Ble.BleEvent -= OnBleEvent;
            _listening = false;
        }

        /// <summary>
        /// Only the two sync-end events matter. BeginInvokeOnMainThread queues the reload on the UI
        /// thread, where the bound properties are raised.
        /// </summary>
        private void OnBleEvent(object sender, BleEventArgs args)
        {
            switch (args.Type)
            {
                case BleEventType.DeviceSyncEnd:
                case BleEventType.RemoteSyncEnd:
                    Device.BeginInvokeOnMainThread(() => UpdateDataSource());
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the gate checked at the top of UpdateDataSource, then performs the first load.
        /// Until this runs, every reload request returns early.
        /// </summary>
        public async Task SetChartsReady()
        {
            _chartsReady = true;
            await UpdateDataSource();
        }

        /// <summary>
        /// Loads the subject's limits first (workout id 0) and the template limits second, then
        /// builds one RangeValues entry and one _overRangeResets entry per measure key.
        /// </summary>
        public async Task InitRangeValues()
        {
            RangeValues = new Dictionary<string, double[]>();
            _overRangeResets = new Dictionary<string, OverRangeReset>();

            List<MeasuresLimits> subjectslogWorkoutsMeasuresSettingsList = await MeasuresLimits.GetAllByWorkoutId(0, _subjectslog);
            List<MeasuresLimits> baseWorkoutMeasuresSettings = MeasuresLimits
                .GetWorkoutMeasuresSettingsTemplate(_subjectslog);

            // Replaces the dictionary created above, so entries are always added to an empty
            // dictionary.
            RangeValues = new Dictionary<string, double[]>();
            foreach (var measure in Globals.AppConfig.Measures.Values)
            {
                // Blood pressure is split into two keys with their own ids, so RangeValues never
                // holds a "bloodpressure" entry, only "systolicpressure" and "diastolicpressure".
                if (measure.Key.Equals("bloodpressure"))
                {
                    await InitRangeValuesMeasure(subjectslogWorkoutsMeasuresSettingsList, baseWorkoutMeasuresSettings, 10, "systolicpressure");
                    await InitRangeValuesMeasure(subjectslogWorkoutsMeasuresSettingsList, baseWorkoutMeasuresSettings, 11, "diastolicpressure");
                }
                else
                {
                    // Dictionary.Add throws on a duplicate key, so each key, including the two
                    // expanded blood pressure keys, must occur once across this loop.
                    await InitRangeValuesMeasure(subjectslogWorkoutsMeasuresSettingsList, baseWorkoutMeasuresSettings, measure.Id, measure.Key);
                }
            }
        }
        /// <summary>
        /// Subject-specific limits win over the template. If neither list has the measure id, the
        /// pair stays at [0, 0]. For example, a subject entry of 60 and 100 yields [60, 100]
        /// whatever the template holds.
        /// </summary>
        private async Task InitRangeValuesMeasure(List<MeasuresLimits> workoutsMeasuresSettingsList, List<MeasuresLimits> baseWorkoutMeasuresSettings, byte measureId, string measureKey)
        {
            double[] rv = new double[2] { 0d, 0d };
            // Set Default values
            var mSettings = workoutsMeasuresSettingsList.FirstOrDefault(item => item.MeasuresId == measureId) ?? 
                baseWorkoutMeasuresSettings.FirstOrDefault(item => item.MeasuresId == measureId);
            if (mSettings != null)
            {
                rv[0] = mSettings.MinValue;
                rv[1] = mSettings.MaxValue;
            }
            RangeValues.Add(measureKey, rv);

            // Stores whatever GetLastByMeasureId returns, null included, under the same key as the
            // limits.
            var overRangeReset = await OverRangeReset.GetLastByMeasureId(measureId);
            _overRangeResets.Add(measureKey, overRangeReset);
        }

        /// <summary>
        /// Applies the stored reset record and the limit pair (or both pairs for blood pressure) to
        /// every entry of the list, which CheckOverRangeValues then marks in place. It requires
        /// InitRangeValues to have run first.
        /// </summary>
        private void CheckOverRangeDataSource(string measureKey, List<MeasuresLogData> dataSource)
        {
            var overRangeReset = _overRangeResets[measureKey];
            double[] rangeValues, rangeValues2;
            if (measureKey == "bloodpressure")
            {
                rangeValues = RangeValues["systolicpressure"];
                rangeValues2 = RangeValues["diastolicpressure"];
            }
            else
            {
                rangeValues = RangeValues[measureKey];
                rangeValues2 = null;
            }

            foreach (var md in dataSource)
            {
                md.CheckOverRangeValues(overRangeReset, rangeValues, rangeValues2);
            }
        }

        #region Measure Navigation
        /// <summary>
        /// Steps backwards with wrap-around: at index 0 it jumps to the last measure. Assigning
        /// CurrentMeasure then triggers the reload.
        /// </summary>
        public void PrevMeasure()
        {
            if (CurrentMeasureIndex == 0)
            {
                CurrentMeasureIndex = _measuresIndexes.Length-1;
            }
            else
            {
                CurrentMeasureIndex--;
            }
            CurrentMeasure = Globals.AppConfig.Measures[_measuresIndexes[CurrentMeasureIndex]];
        }

        /// <summary>
        /// Steps forwards with wrap-around: from the last index it returns to 0.
        /// </summary>
        public void NextMeasure()
        {
            if (CurrentMeasureIndex == _measuresIndexes.Length-1)
            {
                CurrentMeasureIndex = 0;
            }
            else
            {
                CurrentMeasureIndex++;
            }
            CurrentMeasure = Globals.AppConfig.Measures[_measuresIndexes[CurrentMeasureIndex]];
        }
        #endregion

        /// <summary>
        /// Volatile subjects read one remote summary that fills only the primary Last, Min and Max
        /// set. Other subjects query the local logs twice, for the primary set and for the
        /// secondary "2" set.
        /// </summary>
        public async Task LoadLastMeasures(byte measureId, DateTime startTime, DateTime endTime)
        {
            if (_subjectslog.IsVolatile)
            {
                await LoadLastMeasuresRemote(measureId, startTime, endTime);
            }
            else
            {
                await LoadLastMeasuresLocale(measureId, startTime, endTime);
                await LoadLastMeasureLogDataMinMax2(measureId, startTime, endTime);
            }
        }

        /// <summary>
        /// The remote call returns summaries keyed by measure id. The loop only acts on the entry
        /// whose key equals measureId, so at most one summary is applied.
        /// </summary>
        public async Task LoadLastMeasuresRemote(byte measureId, DateTime startTime, DateTime endTime)
        {
            var lm = await MeasureLogDataMaxMin.GetBySubjectsLogIdRemote(Subjectslog.Id2, startTime, endTime);
            // Without a summary for this measure, the latest, min and max values are cleared.
            if (!lm.ContainsKey(measureId))
                ClearLastMeasures();

            foreach (var key in lm.Keys)
            {
                if (key == measureId)
                {
                    _lastMeasure.Value1 = lm[measureId].Value1;
                    _lastMeasure.Value2 = lm[measureId].Value2;
                    // The primary values and timestamp are updated on the existing objects, which
                    // is why the change notifications below are raised by hand.
                    _lastMeasure.Timestamp = lm[measureId].Timestamp.ToLocalTime();

                    if (lm[measureId].MinMeasure1 == null)
                        _minMeasure.Value1 = null;
                    else
                    {
                        _minMeasure.Value1 = lm[measureId].MinMeasure1.Value1;
                        _minMeasure.Timestamp = lm[measureId].MinMeasure1.TimeStampId.ToLocalTime();
                    }

                    if (lm[measureId].MaxMeasure1 == null)
                        _maxMeasure.Value1 = null;
                    else
                    {
                        _maxMeasure.Value1 = lm[measureId].MaxMeasure1.Value1;
                        _maxMeasure.Timestamp = lm[measureId].MaxMeasure1.TimeStampId.ToLocalTime();
                    }

                    // A positive Value2 on the latest summary means a second value exists;
                    // otherwise both second-value extremes are cleared.
                    if (lm[measureId].Value2 > 0)
                    {
                        if (lm[measureId].MinMeasure2 == null)
                            _minMeasure.Value2 = null;
                        else
                        {
                            _minMeasure.Value2 = lm[measureId].MinMeasure2.Value2;
                        }

                        if (lm[measureId].MaxMeasure2 == null)
                            _maxMeasure.Value2 = null;
                        else
                        {
                            _maxMeasure.Value2 = lm[measureId].MaxMeasure2.Value2;
                        }
                    }
                    else
                    {
                        _minMeasure.Value2 = null;
                        _maxMeasure.Value2 = null;
                    }

                    OnPropertyChanged("LastMeasure");
                    OnPropertyChanged("MinMeasure");
                    OnPropertyChanged("MaxMeasure");
                }
            }
        }

        /// <summary>
        /// Nulls the values in place but leaves the timestamps as they were. Because the objects
        /// are the same references, SetProperty would see no change, so the notifications are
        /// raised directly.
        /// </summary>
        private void ClearLastMeasures()
        {
            _lastMeasure.Value1 = null;
            _lastMeasure.Value2 = null;
            _minMeasure.Value1 = null;
            _minMeasure.Value2 = null;
            _maxMeasure.Value1 = null;
            _maxMeasure.Value2 = null;
            OnPropertyChanged("LastMeasure");
            OnPropertyChanged("MinMeasure");
            OnPropertyChanged("MaxMeasure");
        }

        /// <summary>
        /// The latest log comes from GetLast with no time bounds, while the minimum and maximum are
        /// limited to the selected window. A latest value can therefore show even when the window
        /// has no min or max.
        /// </summary>
        private async Task LoadLastMeasuresLocale(byte measureId, DateTime startTime, DateTime endTime)
        {
            var lm = await MeasuresLog.GetLast(Subjectslog.Id2, null, measureId);
            // With no local log at all, the latest, min and max values are cleared.
            if (lm == null)
            {
                ClearLastMeasures();
                return;
            }

            _lastMeasure.Value1 = lm.Value1;
            _lastMeasure.Value2 = lm.Value2;
            _lastMeasure.Timestamp = lm.TimeStampId.ToLocalTime();

            // The final argument is 1 for the queries whose Value1 is read here and 2 for the pair
            // whose Value2 is read further down.
            var min = await MeasuresLog.GetMeasureLogFunctValue(Subjectslog.Id2, measureId, "MIN", startTime, endTime, 1);
            var max = await MeasuresLog.GetMeasureLogFunctValue(Subjectslog.Id2, measureId, "MAX", startTime, endTime, 1);
            if (min == null)
                _minMeasure.Value1 = null;
            else
            {
                _minMeasure.Value1 = min.Value1;
                _minMeasure.Timestamp = min.TimeStampId.ToLocalTime();
            }

            if (max == null)
                _maxMeasure.Value1 = null;
            else
            {
                _maxMeasure.Value1 = max.Value1;
                _maxMeasure.Timestamp = max.TimeStampId.ToLocalTime();
            }

            // The second-value extremes are only queried when the latest log carries a positive
            // Value2, which saves two queries for single-value measures.
            if (lm.Value2 > 0)
            {
                var min2 = await MeasuresLog.GetMeasureLogFunctValue(Subjectslog.Id2, measureId, "MIN", startTime, endTime, 2);
                var max2 = await MeasuresLog.GetMeasureLogFunctValue(Subjectslog.Id2, measureId, "MAX", startTime, endTime, 2);
                if (min2 == null)
                    _minMeasure.Value2 = null;
                else
                {
                    _minMeasure.Value2 = min2.Value2;
                }

                if (max2 == null)
                    _maxMeasure.Value2 = null;
                else
                {
                    _maxMeasure.Value2 = max2.Value2;
                }
            }
            else
            {
                _minMeasure.Value2 = null;
                _maxMeasure.Value2 = null;
            }

            OnPropertyChanged("LastMeasure");
            OnPropertyChanged("MinMeasure");
            OnPropertyChanged("MaxMeasure");
        }

        /// <summary>
        /// Fills the "2" set for the same measure id. It stores Value1 of the queries made with
        /// final argument 2 and clears Value2 on all three objects.
        /// </summary>
        private async Task LoadLastMeasureLogDataMinMax2(byte measureId1, DateTime startTime, DateTime endTime)
        {
            var lm1 = await MeasuresLog.GetLast(Subjectslog.Id2, null, measureId1);
            // With no local log at all, the secondary latest, min and max values are cleared.
            if (lm1 == null)
            {
                // On the empty path only Value1 is nulled, so Value2 and the timestamps keep their
                // earlier contents.
                _lastMeasure2.Value1 = null;
                _minMeasure2.Value1 = null;
                _maxMeasure2.Value1 = null;
                OnPropertyChanged("LastMeasure2");
                OnPropertyChanged("MinMeasure2");
                OnPropertyChanged("MaxMeasure2");
                return;
            }

            _lastMeasure2.Value2 = null;
            _lastMeasure2.Value1 = lm1.Value1;
            _lastMeasure2.Timestamp = lm1.TimeStampId.ToLocalTime();

            var min = await MeasuresLog.GetMeasureLogFunctValue(Subjectslog.Id2, measureId1, "MIN", startTime, endTime, 2);
            var max = await MeasuresLog.GetMeasureLogFunctValue(Subjectslog.Id2, measureId1, "MAX", startTime, endTime, 2);
            if (min == null)
                _minMeasure2.Value1 = null;
            else
            {
                _minMeasure2.Value1 = min.Value1;
                _minMeasure2.Timestamp = min.TimeStampId.ToLocalTime();
            }

            if (max == null)
                _maxMeasure2.Value1 = null;
            else
            {
                _maxMeasure2.Value1 = max.Value1;
                _maxMeasure2.Timestamp = max.TimeStampId.ToLocalTime();
            }

            _minMeasure2.Value2 = null;
            _maxMeasure2.Value2 = null;

            OnPropertyChanged("LastMeasure2");
            OnPropertyChanged("MinMeasure2");
            OnPropertyChanged("MaxMeasure2");
        }

        /// <summary>
        /// Blood pressure has no single id of its own here, so it is summarised through the
        /// systolic id; every other key uses its configured Id.
        /// </summary>
        public async Task LoadLastMeasures(DateTime startTime, DateTime endTime)
        {
            if (_currentMeasure.Key == "bloodpressure")
            {
                await LoadLastMeasures(10, startTime, endTime);     // Systolic measures
            }
            else
            {
                await LoadLastMeasures(_currentMeasure.Id, startTime, endTime);
            }
        }

        /// <summary>
        /// Returns [start, end] in UTC. The end is 23:59:59 local time on ChartDate, and the start
        /// is the end minus the range plus one second. For "day" that gives local midnight to
        /// 23:59:59 of the same date, a 24-hour window with no overlap with the previous day.
        /// "month" uses AddMonths, so the length follows the calendar. An unknown range gives start
        /// equal to end.
        /// </summary>
        private DateTime[] GetSelectedDateRange()
        {
            DateTime st, et = new DateTime(_chartDate.Year, _chartDate.Month, _chartDate.Day, 23, 59, 59);
            et = et.ToUniversalTime();
            switch (_currentRange)
            {
                case "day":
                    st = et.AddDays(-1).AddSeconds(1);
                    break;
                case "week":
                    st = et.AddDays(-7).AddSeconds(1);
                    break;
                case "month":
                    st = et.AddMonths(-1).AddSeconds(1);
                    break;
                default:
                    st = et;
                    break;
            }

            return new DateTime[] { st, et };
        }

        // Measure Data Source
        private async Task UpdateDataSource()
        {
            // The reload is skipped until the charts are ready, so setter-driven reloads during
            // setup do nothing.
            if (_currentMeasure == null || _currentRange == null || !_chartsReady)
                return;

            try
            {
                // show loading
                if (_subjectslog.IsVolatile)
                    UserDialogs.Instance.ShowLoading();

                DateTime[] range = GetSelectedDateRange();
                DateTime startTime = range[0];
                DateTime endTime = range[1];

                // Each key is paired with a fixed measure id for GetByMeasureDate. The new series
                // is written straight to the fields, and the notifications after the switch
                // publish everything in one pass.
                switch (_currentMeasure.Key)
                {
                    case "heartrate":
                        List<MeasuresLog> logs = await MeasuresLog.GetByMeasureDate(4, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, true, logs);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                    case "calories":
                        List<MeasuresLog> logs2 = await MeasuresLog.GetByMeasureDate(2, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, true, logs2);
                        // Calories, sleep and steps fill the grid with DataSourceNotZero, while
                        // the other measures use RawDataSource.
                        _currentRawDataSource = CurrentDataSource.DataSourceNotZero;
                        break;
                    case "systolicpressure":
                        List<MeasuresLog> logs4 = await MeasuresLog.GetByMeasureDate(10, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, true, logs4);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                    case "diastolicpressure":
                        List<MeasuresLog> logs5 = await MeasuresLog.GetByMeasureDate(11, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, true, logs5);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                    case "bloodpressure":
                        List<MeasuresLog> logs6 = await MeasuresLog.GetByMeasureDate(5, _subjectslog, startTime, endTime);
                        // One list of blood pressure logs feeds two series built under the
                        // systolic and diastolic keys. The second call passes an extra true flag.
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource("systolicpressure", startTime, endTime, _currentRange, false, logs6);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        _currentDataSource2 = MeasuresLogsDataSource.GetMeasuresLogDataSource("diastolicpressure", startTime, endTime, _currentRange, false, logs6, true);
                        _currentRawDataSource2 = CurrentDataSource2.RawDataSource;
                        break;
                    case "temperature":
                        List<MeasuresLog> logs7 = await MeasuresLog.GetByMeasureDate(12, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, false, logs7);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                    case "saturation":
                        List<MeasuresLog> logs8 = await MeasuresLog.GetByMeasureDate(17, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, false, logs8);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                    case "hydration":
                        List<MeasuresLog> logs9 = await MeasuresLog.GetByMeasureDate(52, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, false, logs9);
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                    case "sleep":
                        List<MeasuresLog> logs10 = await MeasuresLog.GetByMeasureDate(54, _subjectslog, startTime, endTime);
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, true, logs10);
                        _currentRawDataSource = CurrentDataSource.DataSourceNotZero;
                        break;
                    case "steps":
                        List<MeasuresLog> logs11 = await MeasuresLog.GetByMeasureDate(1, _subjectslog, startTime, endTime);
                        // Steps are the only measure built with GetMeasuresSumDataSource instead
                        // of GetMeasuresLogDataSource.
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresSumDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, logs11);
                        _currentRawDataSource = CurrentDataSource.DataSourceNotZero;
                        break;
                    case "apnee":
                    default:
                        // Apnee and unknown keys make no query and build their series from an
                        // empty list.
                        _currentDataSource = MeasuresLogsDataSource.GetMeasuresLogDataSource(_currentMeasure.Key, startTime, endTime, _currentRange, false, new List<MeasuresLog>());
                        _currentRawDataSource = CurrentDataSource.RawDataSource;
                        break;
                }

                // The colours depend on the new CurrentDataSource, so they must be computed after
                // the switch and before the notifications.
                await UpdateDataSourceColors();
                // Called with the current measure's Id directly, not through the key-based
                // LoadLastMeasures overload.
                await LoadLastMeasures(_currentMeasure.Id, startTime, endTime);

                OnPropertyChanged("CurrentDataSource");
                OnPropertyChanged("CurrentRawDataSource");
                if (_currentMeasure.Key == "bloodpressure")
                {
                    OnPropertyChanged("CurrentDataSource2");
                    OnPropertyChanged("CurrentRawDataSource2");
                }
            }
            catch (Exception ex)
            {
                // Any failure in the fetch or the build is handed to Globals.ManageException. The
                // notifications above may not have fired, so bindings keep the previous series.
                Globals.ManageException(ex);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Computed only once per instance, then cached. It uses the subject's heart-rate limit, or
        /// the default heart-rate settings when none is stored. The five thresholds are 50 to 90
        /// percent of MaxValue, truncated by the int cast. For example, MaxValue 185 gives 92, 111,
        /// 129, 148 and 166.
        /// </summary>
        private async Task InitChartsLimits()
        {
            if (_deviceLimitsHRValues == null)
            {
                _deviceLimitsHRValues = new List<int>();

                var wmetricMesure = await BelriTro.Models.MeasuresLimits.FindUnique(_subjectslog.Id2, 0, 4);
                if (wmetricMesure == null)
                    wmetricMesure = BelriTro.Models.MeasuresLimits.GetDefaultHRSubjectsLogWorkoutsMeasuresSettings(_subjectslog);
                _deviceLimitsHRValues.Add((int)(0.5 * wmetricMesure.MaxValue));
                _deviceLimitsHRValues.Add((int)(0.6 * wmetricMesure.MaxValue));
                _deviceLimitsHRValues.Add((int)(0.7 * wmetricMesure.MaxValue));
                _deviceLimitsHRValues.Add((int)(0.8 * wmetricMesure.MaxValue));
                _deviceLimitsHRValues.Add((int)(0.9 * wmetricMesure.MaxValue));
            }
        }

        /// <summary>
        /// Returns the count of thresholds the value has reached, from 0 to 5. With thresholds 100,
        /// 120, 140, 160 and 180, the value 130 returns 2, 185 returns 5 and 90 returns 0. With no
        /// thresholds it returns 0.
        /// </summary>
        private int GetHRLimitIndex(double value)
        {
            if (_deviceLimitsHRValues == null || _deviceLimitsHRValues.Count == 0)
                return 0;

            for (int i = 0; i < _deviceLimitsHRValues.Count; i++)
            {
                if (value < _deviceLimitsHRValues[i])
                    return i;
            }

            return _deviceLimitsHRValues.Count;
        }

        /// <summary>
        /// Builds one colour per CurrentDataSource.DataSource entry, in the same order, so the
        /// chart can pair colours with points by position. For other measures it publishes an empty
        /// list.
        /// </summary>
        private async Task UpdateDataSourceColors()
        {
            if (_currentMeasure.Key != "heartrate")
            {
                CurrentDataSourceColors = new List<Color>();
                return;
            }

            await InitChartsLimits();

            var dsColor = new List<Color>();

            foreach (MeasuresLog md in CurrentDataSource.DataSource)
            {
                // A zero value means no sample and gets colour 0, the same colour used for a
                // measured value below the first threshold.
                if (md.Value1 == 0)
                {
                    dsColor.Add(_rangeColors[0]); // No measure color
                    continue;
                }
                int hrLimit = GetHRLimitIndex(md.Value1);
                dsColor.Add(_rangeColors[hrLimit]);
            }
            CurrentDataSourceColors = dsColor;
        }
        
        #region Bindings
        /// <summary>
        /// Each read of these command properties builds a new Command. Any argument other than
        /// "prev" moves forward, and a null argument would throw in Equals.
        /// </summary>
        public ICommand MeasureCommand
        {
            get
            {
                return new Command<string>((string arg) =>
                {
                    if (arg.Equals("prev"))
                    {
                        PrevMeasure();
                    }
                    else
                    {
                        NextMeasure();
                    }
                });
            }
        }

        public ICommand RangeCommand
        {
            get
            {
                return new Command<string>((string arg) =>
                {
                    CurrentRange = arg;
                });
            }
        }

        /// <summary>
        /// The argument is a signed day count parsed with int.Parse, so "-1" goes back a day and
        /// "1" goes forward. A step past the current moment is refused, and non-numeric text
        /// throws. Only ChartDate changes here; the reload happens through ChartDateCommand.
        /// </summary>
        public ICommand ChartDateNavigateCommand
        {
            get
            {
                return new Command<string>((string arg) =>
                {
                    var range = int.Parse(arg);
                    var newChartDate = ChartDate.AddDays(range);
                    if (newChartDate > DateTime.Now)
                        return;
                    ChartDate = ChartDate.AddDays(range);
                });
            }
        }

        public ICommand ChartDateCommand
        {
            get
            {
                return new Command(async (args) =>
                {
                    // Returns without reloading when the picked date's tick count is at or below
                    // the fixed threshold, or when it equals the date already loaded. This stops
                    // repeated reloads for the same day.
                    if (_chartDate.Ticks <= 599266080000000000 || _chartDate.Ticks == _currentChartDate.Ticks)
                        return;
                    CurrentChartDate = _chartDate;
                    await UpdateDataSource();
                });
            }
        }

        public ICommand NewManualMeasureCommand
        {
            get
            {
                return new Command<string>((string arg) =>
                {
                    // Raises PropertyChanged with a name that no property of this class carries,
                    // so only a listener checking for that name reacts.
                    OnPropertyChanged("NewManualMeasure");
                });
            }
        }

        public ICommand ToggleChartVisibilityCommand
        {
            get
            {
                return new Command<string>((string arg) =>
                {
                    // Only the argument "1" shows the chart; any other value hides it.
                    IsChartVisible = arg.Equals("1");
                });
            }
        }

        public ICommand SyncDateCommand
        {
            get
            {
                return new Command(() =>
                {
                    UserDialogs.Instance.Alert("TODO");
                });
            }
        }

        public ICommand StartMonitorCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Like NewManualMeasureCommand, this raises a change for a name with no
                    // matching property here, so only a listener watching for that name reacts.
                    OnPropertyChanged("NavigateMeasureMonitor");
                });
            }
        }
        #endregion
    }
}
