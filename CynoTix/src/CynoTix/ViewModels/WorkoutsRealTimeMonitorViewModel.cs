/*
 * Runs a live workout screen that combines measures from a paired BLE device with GPS distance.
 * StartCommand opens a WorkoutsLog and a one-second elapsed timer. If the device is in range and
 * not busy, it also subscribes to MeasureRead and asks the device to start the workout. Each
 * measure updates its displayed value and is kept in the log at most once a minute per measure id.
 * StopWorkout stops the device, ends the timer and saves the log with its measures. OnDisappearing
 * stops the workout and then the GPS listener.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BelriTro.ViewModels;
using Xamarin.Forms;
using BelriTro.Models;
using CynoTix.Services.Bluetooth;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Position = Xamarin.Forms.Maps.Position;

namespace CynoTix.ViewModels
{
    public class WorkoutsRealTimeMonitorViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised by StartWorkout as a change signal once the workout has begun.
        /// </summary>
        public const string Started = nameof(Started);

        
        private bool _syncing;
        public bool Syncing
        {
            get => _syncing;
            set => SetProperty(ref _syncing, value);
        }


        private DevicesLog _devicesLog;
        private Guid _subjectslogId2;

        private double _syncProgress;
        public double SyncProgress
        {
            get => _syncProgress;
            set => SetProperty(ref _syncProgress, value);
        }


        private bool _workoutRunning;
        public bool WorkoutRunning
        {
            get => _workoutRunning;
            set => SetProperty(ref _workoutRunning, value);
        }

        private byte _workoutId;
        public byte WorkoutId
        {
            get => _workoutId;
            set
            {
                SetProperty(ref _workoutId, value);
                // Setting the id also refreshes the name and icon from WorkoutsActivities, looked
                // up by this id.
                WorkoutName = BelriTro.Models.Workouts.WorkoutsActivities[WorkoutId].Name1;
                WorkoutIcon = BelriTro.Models.Workouts.WorkoutsActivities[WorkoutId].Icon;
            }
        }

        private string _workoutName;
        public string WorkoutName
        {
            get => _workoutName;
            set => SetProperty(ref _workoutName, value);
        }

        private string _workoutIcon;
        public string WorkoutIcon
        {
            get => _workoutIcon;
            set => SetProperty(ref _workoutIcon, value);
        }

        private DateTime _startTime;
        
        private WorkoutsLog _currentWorkoutsLog;
        /// <summary>
        /// The TimeStampId of the last measure kept per MeasuresId. StartWorkout creates a fresh
        /// dictionary for each workout.
        /// </summary>
        private Dictionary<byte, DateTime> _lastMeasureTimestamps;

        private TimeSpan _totalTime;
        public TimeSpan TotalTime
        {
            get => _totalTime;
            set => SetProperty(ref _totalTime, value);
        }

        private double _distance;
        public double Distance
        {
            get => _distance;
            set => SetProperty(ref _distance, value);
        }

        private double _hrValue;
        public double HRValue
        {
            get => _hrValue;
            set => SetProperty(ref _hrValue, value);
        }

        private double _satValue;
        public double SatValue
        {
            get => _satValue;
            set => SetProperty(ref _satValue, value);
        }

        private double _tempValue;
        public double TempValue
        {
            get => _tempValue;
            set => SetProperty(ref _tempValue, value);
        }

        private double _calValue;
        public double CalValue
        {
            get => _calValue;
            set => SetProperty(ref _calValue, value);
        }

        /// <summary>
        /// (0,0) means no fix yet; PositionChanged treats a zero latitude that way.
        /// </summary>
        public Position LastPosition;
        /// <summary>
        /// The first calorie reading of the workout, used as a baseline; zero means not yet taken.
        /// </summary>
        public double StartCalories;


        public WorkoutsRealTimeMonitorViewModel()
        {
        }


        public override async void OnAppearing() 
        {
            // The logged user, whose workout it is, and their first paired device, if any; StartWorkout and StopWorkout attach and detach its listeners.
            _subjectslogId2 = (await IxreLio.Models.Subjectslog.FindLoggedUser()).Id2;
            _devicesLog = System.Linq.Enumerable.FirstOrDefault(Globals.Ble.GetUserDevicesLogs(_subjectslogId2));
            await StartListeningGps();
        }

        public override async void OnDisappearing()
        {
            await StopWorkout();
            await StopListeningGps();
        }


        private bool StartWorkout()
        {
            // A repeated start reports success without opening a second log or timer.
            if (_workoutRunning) return true;

            try
            {
                WorkoutRunning = true;

                _currentWorkoutsLog = new WorkoutsLog
                {
                    Id = Guid.NewGuid(),
                    SubjectslogId2 = _subjectslogId2,
                    WorkoutsId = WorkoutId,
                    StartDate = DateTime.UtcNow,
                    Source = BelriTro.Services.Bluetooth.DevicesConstants.WORKOUT_USER_FLAG,
                    MeasuresLogs = new List<MeasuresLog>()                    
                };
                _lastMeasureTimestamps = new Dictionary<byte, DateTime>();
                _startTime = DateTime.Now;
                // Keeps ticking while WorkoutRunning is true and stops on the first tick after
                // StopWorkout clears it.
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    TotalTime = DateTime.Now - _startTime;
                    return WorkoutRunning;
                });

                // Without a reachable, idle device, only the timer runs. The log then gets no
                // measures, and SaveCurrentWorkoutsLogMeasure writes nothing.
                if (_devicesLog != null && _devicesLog.IsFoundInRange && !_devicesLog.APDevice.IsBleBusy)
                {
                    // Reset so that the first calorie reading of this workout becomes the
                    // baseline.
                    StartCalories = 0;
                    AttachBLEListeners();
                    _devicesLog.APDevice.WorkoutStartAsync(WorkoutId);
                }

                OnPropertyChanged(nameof(Started));

                return true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }

            return false;
        }

        public async Task StopWorkout()
        {
            if (!_workoutRunning ) return;

            try
            {
                // The device is stopped and the listener removed only while the device still
                // reports Measuring.
                if (_devicesLog != null && _devicesLog.IsFoundInRange && _devicesLog.APDevice.Measuring)
                {
                    await _devicesLog.APDevice.WorkoutStopAsync(WorkoutId);
                    DetachBLEListeners();
                }

                // Cleared before the save, so the elapsed timer stops even if saving takes time.
                WorkoutRunning = false;

                await SaveCurrentWorkoutsLogMeasure();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                // Clearing the flag here too means a failed stop still leaves the workout stopped.
                WorkoutRunning = false;
            }
        }

     
   
        private void AddCurrentMeasureEvent(MeasuresLog measure)
        {
            // Measures that arrive with no open log, for example after a save, are ignored.
            if (_currentWorkoutsLog != null)
            {
                // Gaps are measured on TimeStampId, not on arrival time. For example, readings of
                // one id at 10:00:00, 10:00:30 and 10:01:00 keep the first and third.
                int interval = 60;

                if (!_lastMeasureTimestamps.ContainsKey(measure.MeasuresId) || (measure.TimeStampId - _lastMeasureTimestamps[measure.MeasuresId]).TotalSeconds >= interval)
                {
                    _currentWorkoutsLog.MeasuresLogs.Add(measure);
                    _lastMeasureTimestamps[measure.MeasuresId] = measure.TimeStampId;
                }
            }
        }

        private async Task SaveCurrentWorkoutsLogMeasure()
        {
            // A log with no measures is not saved and is not cleared; the next StartWorkout
            // replaces it.
            if (_currentWorkoutsLog != null && _currentWorkoutsLog.MeasuresLogs.Count > 0)
            {
                _currentWorkoutsLog.StopDate = DateTime.UtcNow;
                await _currentWorkoutsLog.Create();
              
                
                // Create measures log manual
                await _currentWorkoutsLog.CreateManualMeasuresLogs();

                // Cleared so that late measures are dropped by AddCurrentMeasureEvent.
                _currentWorkoutsLog = null;
            }
        }




        private void OnDeviceMeasure(object sender, MeasuresLog measure)
        {
            // Only four measure ids change a displayed value. Every measure, shown or not, goes on
            // to AddCurrentMeasureEvent.
            if (measure.MeasuresId == 4)
                 HRValue = measure.Value1;
            else if (measure.MeasuresId == 2)
            {
                // Calories are shown relative to the first reading. A baseline of 120 followed by
                // 150 shows 30, and a reading below the baseline shows 0. A first reading of 0
                // leaves the baseline unset, so the next reading becomes it.
                if(StartCalories > 0)
                    CalValue = measure.Value1 > StartCalories ? measure.Value1 - StartCalories : 0;
                else
                    StartCalories = measure.Value1;
            }
            else if (measure.MeasuresId == 17)
                SatValue = measure.Value1;
            else if (measure.MeasuresId == 12)
                TempValue = measure.Value1;

            AddCurrentMeasureEvent(measure);
        }
     
        private void AttachBLEListeners()
        {
            _devicesLog.APDevice.MeasureRead += OnDeviceMeasure;
        }

        private void DetachBLEListeners()
        {
            _devicesLog.APDevice.MeasureRead -= OnDeviceMeasure;
        }




        private async Task StartListeningGps()
        {
            // If already listening, returns without adding the handlers again.
            if(CrossGeolocator.Current.IsListening) return;

            // The arguments are the minimum time between updates, the minimum distance and whether
            // heading is included.
            await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(5), 10, true);
            // Reset so that the first fix after listening starts sets Distance to 0.
            LastPosition = new Position(0, 0);
            CrossGeolocator.Current.PositionChanged += PositionChanged;
            CrossGeolocator.Current.PositionError += PositionError;
        }

        private void PositionChanged(object sender, PositionEventArgs e)
        {
            Position position = new Position(e.Position.Latitude, e.Position.Longitude);
            // The first fix only records the position. Each later fix adds the distance in
            // kilometres between positions; for example, fixes 0.5 km apart give 0 and then 0.5.
            // Distance is not reset when a workout starts.
            if (LastPosition.Latitude == 0)
                Distance = 0;
            else
                Distance += Xamarin.Forms.Maps.Distance.BetweenPositions(LastPosition, position).Kilometers;
            LastPosition = position;
            OnPropertyChanged(nameof(Position));
        }

        private void PositionError(object sender, PositionErrorEventArgs e)
        {
        }

        private async Task StopListeningGps()
        {
            // If not listening, returns and leaves the handlers as they are.
            if (!CrossGeolocator.Current.IsListening) return;

            await CrossGeolocator.Current.StopListeningAsync();
            CrossGeolocator.Current.PositionChanged -= PositionChanged;
            CrossGeolocator.Current.PositionError -= PositionError;
        }


        public ICommand StartCommand
        {
            get => new Command(() =>
            {
                StartWorkout();
            });
        }

        public ICommand StopCommand
        {
            get => new Command(() =>
            {
                // StopWorkout is started without awaiting, so the command returns before the
                // device stop and the save finish.
                StopWorkout();
            });
        }

    }
}
