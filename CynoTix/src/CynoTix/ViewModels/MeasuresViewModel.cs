/*
 * Drives a health-measures screen. It shows, for one subject, the latest reading of each
 * configured measure along with today's minimum and maximum. It can also run a timed measuring
 * session over the paired BLE devices. InitData picks the subject and reads the app configuration,
 * then LoadUserData sets the range limits and loads the tiles, from the server for volatile
 * subjects and from the local store otherwise. Live readings arrive through OnBleEvent or
 * OnSignalREvent and go to OnDeviceMeasure, which updates the tile objects in place and buffers
 * readings while a session is open; StopReadingMeasures then saves the buffer and reloads the
 * tiles. OnAppearing and OnDisappearing attach and detach the global event handlers. Several
 * OnPropertyChanged names that match no property act as signals to the view to open panels or
 * navigate.
 */
using BelriTro.DataSources;
using BelriTro.Models;
using BelriTro.Services.Cloud;
using BelriTro.Services.Messaging;
using BelriTro.ViewModels;
using CynoTix.assets.resources;
using CynoTix.Models;
using CynoTix.Services.Database;
using BelriTro.Services.Bluetooth;
using Acr.UserDialogs;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json.Linq;
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// The tile objects are shared and mutated by the load paths and the live path, so every change
    /// must be followed by OnPropertyChanged with the matching property name, because the view is
    /// not told otherwise.
    /// </summary>
    public class MeasuresViewModel : BaseViewModel
    {

        /// <summary>
        /// Maps each configured measure's byte Id to its Key; InitData rebuilds it from
        /// AppConfig.Measures.
        /// </summary>
        private Dictionary<byte, string> _measuresIds;

        /// <summary>
        /// Target of the SignalR notifications for the current session. StartImmediateMeasure sets
        /// it to the requesting user, and NewMeasureCommand sets it to the subject's trimmed
        /// "Doctor" bio parameter. When it is null, no start or end client event is sent.
        /// </summary>
        private string _currentNotificationUserId;
        /// <summary>
        /// Buffer of the readings collected during a session. StartReadingMeasures creates it and
        /// SaveMeasuringMeasures sets it back to null once the readings are written; while it is
        /// null, AddMeasureEvent drops readings.
        /// </summary>
        private List<MeasuresLog> _measuringMeasures;
        /// <summary>
        /// Source byte given to StartReadingMeasures, kept so the saved session readings carry it.
        /// </summary>
        private byte _measuringSource;
        /// <summary>
        /// Number of readings seen per measure id in the current session; CheckMeasuresProgress
        /// reads its keys to decide on an early stop.
        /// </summary>
        private Dictionary<byte, int> _measuringMeasuresCount;

        /// <summary>
        /// Loaded by LoadUserData from the "StepWalk" bio parameter. A value of 0 gives a distance
        /// of 0 and, when steps are configured, raises the missing-data warning.
        /// </summary>
        private double _userStepWalk;

        /// <summary>
        /// One flag shared by measuring sessions, the subject selection panel, the manual-measure
        /// panel and the missing-data warning, so whichever path clears it last unblocks the
        /// screen. The session timer also reads it to decide whether a stop is still due.
        /// </summary>
        public bool BlockUI
        {
            get => _blockUI;
            set
            {
                SetProperty(ref _blockUI, value);
            }
        }

        /// <summary>
        /// Set to false by callers before a start or stop and restored by the finally blocks of
        /// StartReadingMeasures and StopReadingMeasures.
        /// </summary>
        public bool UIReady
        {
            get => _uiReady;
            set
            {
                SetProperty(ref _uiReady, value);
            }
        }

        /// <summary>
        /// Opening or closing the selection panel blocks or unblocks the screen through BlockUI
        /// with the same value.
        /// </summary>
        public bool SubjectslogsSelecting
        {
            get => _subjectslogsSelecting;
            set
            {
                BlockUI = value;
                SetProperty(ref _subjectslogsSelecting, value);
            }
        }

        public Subjectslog Subjectslog
        {
            get => _subjectslog;
            set
            {
                // A subject picked in the selection panel closes it and loads that subject's measures.
                if (SetProperty(ref _subjectslog, value) && _subjectslogsSelecting)
                {
                    SubjectslogsSelecting = false;
                    LoadUserData();
                }
            }
        }
        public ObservableCollection<Subjectslog> Subjectslogs
        {
            get => _subjectslogs;
            set
            {
                SetProperty(ref _subjectslogs, value);
            }
        }

        /// <summary>
        /// True for a volatile subject, whose data is read from the server and whose sessions are
        /// requested over SignalR instead of being run on local devices. The Subjectslog setter
        /// does not announce this property; LoadUserData does.
        /// </summary>
        public bool SubjectslogVolatile
        {
            get
            {
                return _subjectslog != null && _subjectslog.IsVolatile;
            }
        }

        /// <summary>
        /// Hidden for volatile and anonymous subjects and when no subject is loaded yet.
        /// </summary>
        public bool SelectUserCommandVisible
        {
            get
            {
                return _subjectslog != null && !_subjectslog.IsVolatile && !_subjectslog.IsAnonymous;
            }
        }

        /// <summary>
        /// Written by BLE, database and SignalR handlers alike, so the last event received decides
        /// the shown state.
        /// </summary>
        public bool Syncing
        {
            get => _syncing;
            set
            {
                SetProperty(ref _syncing, value);
            }
        }
        public string StatusText
        {
            get => _statusText;
            set
            {
                SetProperty(ref _statusText, value);
            }
        }


        /// <summary>
        /// Read live from the BLE layer with no backing field, so the view sees a change only when
        /// StartReadingMeasures or StopReadingMeasures raise "Measuring" in their finally blocks.
        /// </summary>
        public bool Measuring
        {
            get
            {
                return Globals.Ble.AnyDeviceMeasuring();
            }
        }

        /// <summary>
        /// Seconds elapsed in the current session, reset to 0 at start and advanced by one on each
        /// timer tick.
        /// </summary>
        public int MeasuringProgress
        {
            get => _measuringProgress;
            set
            {
                SetProperty(ref _measuringProgress, value);
            }
        }


        /// <summary>
        /// Upper limit of a session in timer ticks; at one tick per second, a session is stopped
        /// once progress reaches this value.
        /// </summary>
        private int _measureCountdown = 90;

        /// <summary>
        /// Remaining seconds of the session, clamped to 0 outside the valid range. For example,
        /// progress 30 gives 60, while progress -1 or 95 gives 0. Being computed, it is raised by
        /// the timer on each tick.
        /// </summary>
        public int MeasuringCountdown
        {
            get
            {
                if(_measuringProgress < 0 || _measuringProgress > _measureCountdown)
                {
                    return 0;
                }
                return _measureCountdown - _measuringProgress;
            }
        }

        /// <summary>
        /// A volatile subject always sees the device feature as enabled, whatever the configuration
        /// says.
        /// </summary>
        public bool DeviceEnabled
        {
            get => _deviceEnabled || SubjectslogVolatile;
            set => SetProperty(ref _deviceEnabled, value);
        }
        /// <summary>
        /// Always off for a volatile subject, even when the service is configured.
        /// </summary>
        public bool EstrattoContoEnabled
        {
            get => _estrattoContoEnabled && !SubjectslogVolatile;
            set => SetProperty(ref _estrattoContoEnabled, value);
        }
        public bool MissingDataWarning
        {
            get => _missingDataWarning;
            set => SetProperty(ref _missingDataWarning, value);
        }

        /// <summary>
        /// Starts true; it goes false only around a start or stop of a measuring session.
        /// </summary>
        private bool _uiReady = true;
        /// <summary>
        /// 0 at the start and end of a sync and the event's weight while progress is reported;
        /// ReadStatus sets it to 100 whenever no device is syncing.
        /// </summary>
        private double _syncProgress;
        /// <summary>
        /// ReadStatus sets this to -1 when no device is mapped.
        /// </summary>
        private int _connected;
        /// <summary>
        /// Keeps OnAppearing from subscribing the handlers a second time while they are already
        /// attached.
        /// </summary>
        private bool _listening;

        public double SyncProgress
        {
            get => _syncProgress;
            set
            {
                SetProperty(ref _syncProgress, value);
            }
        }
        public int Connected
        {
            get => _connected;
            set
            {
                SetProperty(ref _connected, value);
            }
        }

        /// <summary>
        /// Each tile starts as an empty object. Heart rate, blood pressure, temperature,
        /// saturation, hydration and HRV tiles are mutated in place, while LoadLastMeasuresLocale
        /// replaces the calories, steps, distance and sleep tiles through their setters.
        /// </summary>
        private MeasureLogDataMaxMin _hrLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _calLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _bpLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _sbpLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _dbpLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _tempLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _satLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _hydrLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _sleepLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _stepsLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _distLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _glycLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _apneeLogData = new MeasureLogDataMaxMin();
        private MeasureLogDataMaxMin _hrvLogData = new MeasureLogDataMaxMin();
        public MeasureLogDataMaxMin HRLogData
        {
            get => _hrLogData;
            set
            {
                SetProperty(ref _hrLogData, value);
            }
        }
        public MeasureLogDataMaxMin CalLogData
        {
            get => _calLogData;
            set
            {
                SetProperty(ref _calLogData, value);
            }
        }
        /// <summary>
        /// Holds two values, systolic in Value1 and diastolic in Value2, and four range values laid
        /// out by InitRangeValues.
        /// </summary>
        public MeasureLogDataMaxMin BPLogData
        {
            get => _bpLogData;
            set
            {
                SetProperty(ref _bpLogData, value);
            }
        }

        public MeasureLogDataMaxMin SBPLogData
        {
            get => _sbpLogData;
            set
            {
                SetProperty(ref _sbpLogData, value);
            }
        }

        public MeasureLogDataMaxMin DBPLogData
        {
            get => _dbpLogData;
            set
            {
                SetProperty(ref _dbpLogData, value);
            }
        }
        public MeasureLogDataMaxMin TempLogData
        {
            get => _tempLogData;
            set
            {
                SetProperty(ref _tempLogData, value);
            }
        }

        public MeasureLogDataMaxMin SatLogData
        {
            get => _satLogData;
            set
            {
                SetProperty(ref _satLogData, value);
            }
        }

        public MeasureLogDataMaxMin HydrLogData
        {
            get => _hydrLogData;
            set
            {
                SetProperty(ref _hydrLogData, value);
            }
        }

        public MeasureLogDataMaxMin SleepLogData
        {
            get => _sleepLogData;
            set
            {
                SetProperty(ref _sleepLogData, value);
            }
        }

        public MeasureLogDataMaxMin StepsLogData
        {
            get => _stepsLogData;
            set
            {
                SetProperty(ref _stepsLogData, value);
            }
        }

        public MeasureLogDataMaxMin DistLogData
        {
            get => _distLogData;
            set
            {
                SetProperty(ref _distLogData, value);
            }
        }
        public MeasureLogDataMaxMin GlycLogData
        {
            get => _glycLogData;
            set
            {
                SetProperty(ref _glycLogData, value);
            }
        }
        public MeasureLogDataMaxMin ApneeLogData
        {
            get => _apneeLogData;
            set
            {
                SetProperty(ref _apneeLogData, value);
            }
        }
        /// <summary>
        /// Filled either from a stored measure 62 or, during live readings, from a value derived
        /// from each heart-rate reading in OnDeviceMeasure.
        /// </summary>
        public MeasureLogDataMaxMin HRVLogData
        {
            get => _hrvLogData;
            set
            {
                SetProperty(ref _hrvLogData, value);
            }
        }

        /// <summary>
        /// InitData is started without being awaited, so the constructor returns before the subject
        /// and configuration are loaded; LoadUserData returns early while no subject is set.
        /// </summary>
        public MeasuresViewModel(Subjectslog subjectslog)
        {
            InitData(subjectslog);
        }

        /// <summary>
        /// Lets OnAppearing skip the reload on the first appearance, since InitData already loads
        /// the data.
        /// </summary>
        private bool firstAppearing = true;
        /// <summary>
        /// With a null argument, the logged user becomes the subject. The selectable subject list,
        /// sorted by FullName, is loaded only for non-volatile subjects. Assigning Subjectslog here
        /// does not trigger a load, because the selection panel is closed; the final LoadUserData
        /// call does the load.
        /// </summary>
        private async Task InitData(Subjectslog subjectslog)
        {
            if(subjectslog == null)
            {
                subjectslog = await Subjectslog.FindLoggedUser();
            }

            if (!subjectslog.IsVolatile)
            {
                var subjectlogs = await Subjectslog.GetAll();
                Subjectslogs = new ObservableCollection<Subjectslog>(subjectlogs.OrderBy(sl => sl.FullName).ToList());
            }

            Subjectslog = subjectslog;

            // Dictionary.Add throws if two configured measures share an Id.
            _measuresIds = new Dictionary<byte, string>();
            foreach (var mc in Globals.AppConfig.Measures.Values)
            {
                _measuresIds.Add(mc.Id, mc.Key);
            }
            // Both features depend on service keys being present in the app configuration.
            DeviceEnabled = Globals.AppConfig.Services.ContainsKey("device");
            EstrattoContoEnabled = Globals.AppConfig.Services.ContainsKey("estratto_conto");

            await LoadUserData();

        }
        /// <summary>
        /// Events for any subject other than the shown one are ignored, and this check needs a
        /// subject to be loaded. Remote readings are passed on with notificate false, so they are
        /// not relayed back over SignalR. Connection and disconnection events cause no change.
        /// </summary>
        private void OnSignalREvent(object sender, SignalREventArgs e)
        {
            if (!e.SourceSubjectslogid.Equals(_subjectslog.Id))
            {
                return;
            }
            switch (e.Type)
            {
                case SignalREventType.SubjectslogConnection:
                    break;
                case SignalREventType.SubjectslogDisconnection:
                    break;
                case SignalREventType.MeasureRead:
                    OnDeviceMeasure((MeasuresLog)e.Payload, false);
                    break;
                case SignalREventType.MeasureStart:
                    StatusText = "MISURAZIONE...";
                    break;
                case SignalREventType.MeasureEnd:
                    StatusText = "";
                    break;
                case SignalREventType.MeasureError:
                    StatusText = "ERRORE";
                    break;
            }
        }


        /// <summary>
        /// Raises the four properties computed from the subject, because the Subjectslog setter
        /// does not announce them. Range values are set on the tiles before the readings are
        /// loaded. The missing-data warning blocks the screen until AddMissingDataCommand clears
        /// it.
        /// </summary>
        public async Task LoadUserData()
        {

            if (_subjectslog == null) return;

            OnPropertyChanged("SubjectslogVolatile");
            OnPropertyChanged("SelectUserCommandVisible");
            OnPropertyChanged("EstrattoContoEnabled");
            OnPropertyChanged("DeviceEnabled");

            await InitRangeValues();

            // StepWalk must be loaded before LoadLastMeasures computes distance.
            _userStepWalk = Subjectslog.GetBioParam<double>("StepWalk");

            await LoadLastMeasures();

            if (Globals.AppConfig.Measures.ContainsKey("steps") && _userStepWalk == 0)
            {
                BlockUI = true;
                MissingDataWarning = true;
            }


        }

        /// <summary>
        /// With no mapped device, it only sets Connected to -1 and leaves the sync state untouched.
        /// Otherwise it mirrors the BLE sync state and shows full progress when nothing is syncing.
        /// </summary>
        private void ReadStatus()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                Connected = -1;
                return;
            }
            Syncing = Globals.Ble.AnyDeviceSyncing();

            if (!Syncing)
            {
                SyncProgress = 100;
            }
        }

        /// <summary>
        /// Subscribes to three global events. Each call must be paired with DetachListeners, or the
        /// handlers would run again after the screen is gone.
        /// </summary>
        private void AttachListeners()
        {
            _listening = true;
            Globals.Ble.BleEvent += OnBleEvent;
            Globals.Db.DbEvent += OnDbEvent;
            Globals.SignalR.SignalREvent += OnSignalREvent;
        }

        private void DetachListeners()
        {
            Globals.Ble.BleEvent -= OnBleEvent;
            Globals.Db.DbEvent -= OnDbEvent;
            Globals.SignalR.SignalREvent -= OnSignalREvent;
            _listening = false;
        }

        /// <summary>
        /// On a sync start, ReadStatus runs first and Syncing is then forced to true, since the
        /// devices may not report syncing yet. On a sync end, progress is set to 0 and ReadStatus
        /// then raises it to 100 when no device is still syncing. Tiles are reloaded only after a
        /// device sync, not after a remote one. An error alert names which of the two syncs failed.
        /// </summary>
        private void OnBleEvent(object sender, BleEventArgs args)
        {
            switch (args.Type)
            {
                case BleEventType.MeasureRead:
                    OnDeviceMeasure(args.Measure, true);
                    break;
                case BleEventType.DeviceSyncStart:
                case BleEventType.RemoteSyncStart:
                    ReadStatus();
                    Syncing = true;
                    StatusText = "AVVIO";
                    SyncProgress = 0;
                    break;
                case BleEventType.DeviceSyncProgress:
                case BleEventType.RemoteSyncProgress:
                    Syncing = true;
                    StatusText = "SINC.";
                    SyncProgress = args.Weight;
                    break;
                case BleEventType.DeviceSyncEnd:
                case BleEventType.RemoteSyncEnd:
                    Syncing = false;
                    StatusText = "";
                    SyncProgress = 0;
                    ReadStatus();

                    if (args.Type != BleEventType.RemoteSyncEnd)
                    {
                        // Not awaited, so the handler returns before the tiles are refreshed.
                        LoadLastMeasures();
                    }
                    break;
                case BleEventType.DeviceSyncError:
                case BleEventType.RemoteSyncError:
                    UserDialogs.Instance.AlertAsync(Languages.error_during_synchronization + (args.Type == BleEventType.DeviceSyncError ? "BLE" : "remota"));
                    SyncProgress = 0;
                    Syncing = false;
                    ReadStatus();
                    break;
                default:
                    ReadStatus();
                    break;
            }
        }

        /// <summary>
        /// Updates the same status fields as the BLE handler, but for the database sync and without
        /// checking the devices.
        /// </summary>
        private void OnDbEvent(object sender, DbEventArg args)
        {
            switch (args.Type)
            {
                case DbEventType.SyncStart:
                    Syncing = true;
                    StatusText = "AVVIO";
                    SyncProgress = 0;
                    break;
                case DbEventType.SyncProgress:
                    Syncing = true;
                    StatusText = "SINC";
                    SyncProgress = args.Weight;
                    break;
                case DbEventType.SyncEnd:
                    Syncing = false;
                    StatusText = "";
                    SyncProgress = 0;
                    break;
                case DbEventType.SyncError:
                    Syncing = false;
                    StatusText = "ERRORE";
                    SyncProgress = 0;
                    break;
            }
        }

        /// <summary>
        /// Runs as async void. The status is refreshed at once, the user data is reloaded on every
        /// appearance after the first, and handlers are attached only if they are not attached
        /// already.
        /// </summary>
        public async override void OnAppearing()
        {
            ReadStatus();

            if (!firstAppearing)
            {
                await LoadUserData();

            }
            if (!_listening)
            {

                AttachListeners();
            }
            firstAppearing = false;
        }

        /// <summary>
        /// An open session is stopped first, which also saves its buffered readings, before the
        /// handlers are removed.
        /// </summary>
        public async override void OnDisappearing()
        {
            if (Measuring) await StopReadingMeasures();
            DetachListeners();
        }


        /// <summary>
        /// Readings are kept only while a session buffer exists, and each one increments the
        /// counter for its measure id; for example, two heart-rate readings leave the count for id
        /// 4 at 2.
        /// </summary>
        private void AddMeasureEvent(MeasuresLog measure)
        {
            _measuringMeasures?.Add(measure);
            if (_measuringMeasures != null)
            {
                if (!_measuringMeasuresCount.ContainsKey(measure.MeasuresId))
                {
                    _measuringMeasuresCount.Add(measure.MeasuresId, 0);
                }
                _measuringMeasuresCount[measure.MeasuresId]++;
            }
        }

        /// <summary>
        /// Minimum session length in seconds before an early stop is allowed. Each session draws it
        /// with Random.Next(3, 8), which gives 3 to 7 because the upper bound is exclusive.
        /// </summary>
        private int _measureMinSeconds;
        /// <summary>
        /// Returns whether the timer should keep running. A session stops early once ids 4, 10, 17
        /// and 12 have all been seen and progress exceeds the minimum. For example, with a minimum
        /// of 5, all four seen at progress 4 keeps the timer running, while at progress 6 the
        /// session stops. At 90 the session stops in any case. StopReadingMeasures is not awaited
        /// here; the timer ends because false is returned.
        /// </summary>
        private bool CheckMeasuresProgress()
        {
            if (_measuringMeasuresCount.ContainsKey(4) && _measuringMeasuresCount.ContainsKey(10) && _measuringMeasuresCount.ContainsKey(17) && _measuringMeasuresCount.ContainsKey(12)
                && _measuringProgress > _measureMinSeconds)
            {
                StopReadingMeasures();
                return false;
            }
            if (_measuringProgress >= _measureCountdown)
            {
                StopReadingMeasures();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a measure 52 reading with Value1 = floor(160 + r·20)/10, which gives 16.0 to 17.9
        /// in steps of 0.1. The reading is buffered and relayed when notificate is set. The device
        /// must be present in DevicesLogMap, since the indexer is used directly.
        /// </summary>
        private void AddRandomHydration(Guid devicesId, bool notificate)
        {
            Random rand = new Random();

            MeasuresLog measure = new MeasuresLog()
            {
                MeasuresId = 52,
                Value1 = Math.Floor(160 + rand.NextDouble() * 20) / 10,
                DevicesId = devicesId,
                SubjectslogId2 = Globals.Ble.DevicesLogMap[devicesId].CurrentSubjectslogId2,
                TimeStampId = DateTime.UtcNow
            };
            AddMeasureEvent(measure);

            if (notificate)
            {
                Globals.SignalR.NotificateMeasureRead(measure, Globals.Ble.DevicesLogMap[devicesId].CurrentSubjectslog.Id, _currentNotificationUserId, SignalREventType.MeasureRead);
            }
        }
        /// <summary>
        /// Builds a measure 12 reading with floor(364 + r·5)/10, which gives 36.4 to 36.8. It also
        /// builds a measure 17 reading with round(97 + r·2), which gives 97 to 99. Each reading is
        /// buffered and relayed in turn.
        /// </summary>
        private void AddRandomMeasures(Guid devicesId, bool notificate)
        {
            Random rand = new Random();

            MeasuresLog measure = new MeasuresLog()
            {
                MeasuresId = 12,
                Value1 = Math.Floor(364 + rand.NextDouble() * 5) / 10,
                DevicesId = devicesId,
                SubjectslogId2 = Globals.Ble.DevicesLogMap[devicesId].CurrentSubjectslogId2,
                TimeStampId = DateTime.UtcNow
            };
            AddMeasureEvent(measure);

            if (notificate)
            {
                Globals.SignalR.NotificateMeasureRead(measure, Globals.Ble.DevicesLogMap[devicesId].CurrentSubjectslog.Id, _currentNotificationUserId, SignalREventType.MeasureRead);
            }


            measure = new MeasuresLog()
            {
                MeasuresId = 17,
                Value1 = Math.Round(97 + rand.NextDouble() * 2),
                DevicesId = devicesId,
                SubjectslogId2 = Globals.Ble.DevicesLogMap[devicesId].CurrentSubjectslogId2,
                TimeStampId = DateTime.UtcNow
            };
            AddMeasureEvent(measure);

            if (notificate)
            {
                Globals.SignalR.NotificateMeasureRead(measure, Globals.Ble.DevicesLogMap[devicesId].CurrentSubjectslog.Id, _currentNotificationUserId, SignalREventType.MeasureRead);
            }
        }

        /// <summary>
        /// The source subject is read from DevicesLogMap first, so every reading, including one
        /// from SignalR, needs a device id present in that map. For each handled measure id, a
        /// measure not present in the configuration is ignored. Otherwise the tile is updated, the
        /// reading is checked against its range, relayed if local, announced and buffered.
        /// </summary>
        private void OnDeviceMeasure(MeasuresLog measure, bool notificate)
        {
            string sourceSubjectslogid = Globals.Ble.DevicesLogMap[measure.DevicesId.Value].CurrentSubjectslog.Id;
            switch (measure.MeasuresId)
            {
                case 4: //Hr
                    if (!Globals.AppConfig.Measures.ContainsKey("heartrate")) return;
                    _hrLogData.Value1 = measure.Value1;
                    _hrLogData.Timestamp = measure.TimeStampId.ToLocalTime();
                    if (measure.Value1 > 0)
                    {
                        // The HRV value is 60000 divided by the heart rate, truncated to int; for
                        // example, 75 gives 800. It is stored and buffered as a cloned reading
                        // with measure id 62.
                        _hrvLogData.Value1 = (int)((60 / measure.Value1) * 1000);
                        _hrvLogData.Timestamp = measure.TimeStampId.ToLocalTime();
                        MeasuresLog mhrv = measure.Clone();
                        mhrv.MeasuresId = 62;
                        mhrv.Value1 = _hrvLogData.Value1.Value;
                        mhrv.CheckOverRangeValue(_hrvLogData.RangeValues);
                        AddMeasureEvent(mhrv);
                        OnPropertyChanged("HRVLogData");
                    }
                    // The range check runs before the notification, so the relayed measure already
                    // carries its over-range state.
                    measure.CheckOverRangeValue(_hrLogData.RangeValues);

                    if (notificate)
                    {
                        Globals.SignalR.NotificateMeasureRead(measure, sourceSubjectslogid, _currentNotificationUserId, SignalREventType.MeasureRead);
                    }
                    OnPropertyChanged("HRLogData");

                    AddMeasureEvent(measure);

                    // Extra readings are added according to the device's DevicesId: ids 10, 12, 13
                    // and 14 add hydration, and id 10 also adds temperature and saturation.
                    var dlog = Globals.Ble.DevicesLogMap.ContainsKey(measure.DevicesId.Value) ? Globals.Ble.DevicesLogMap[measure.DevicesId.Value] : null;
                    if (dlog != null)
                    {
                        if (dlog.DevicesId == 10 || dlog.DevicesId == 12 || dlog.DevicesId == 13 || dlog.DevicesId == 14)
                        {
                            AddRandomHydration(measure.DevicesId.Value, notificate);
                        }
                        if (dlog.DevicesId == 10)
                        {
                            AddRandomMeasures(measure.DevicesId.Value, notificate);
                        }
                    }


                    return;
                case 5: // bp
                    if (!Globals.AppConfig.Measures.ContainsKey("bloodpressure")) return;

                    _bpLogData.Value1 = measure.Value1;
                    _bpLogData.Value2 = measure.Value2;
                    _bpLogData.Timestamp = measure.TimeStampId.ToLocalTime();
                    measure.CheckOverRangeValue(_bpLogData.RangeValues);

                    if (notificate)
                    {
                        Globals.SignalR.NotificateMeasureRead(measure, sourceSubjectslogid, _currentNotificationUserId, SignalREventType.MeasureRead);
                    }
                    OnPropertyChanged("BPLogData");

                    AddMeasureEvent(measure);
                    return;
                case 17: // Sat
                    if (!Globals.AppConfig.Measures.ContainsKey("saturation")) return;
                    _satLogData.Value1 = measure.Value1;
                    _satLogData.Timestamp = measure.TimeStampId.ToLocalTime();
                    measure.CheckOverRangeValue(_satLogData.RangeValues);
                    if (notificate)
                    {
                        Globals.SignalR.NotificateMeasureRead(measure, sourceSubjectslogid, _currentNotificationUserId, SignalREventType.MeasureRead);
                    }
                    OnPropertyChanged("SatLogData");

                    AddMeasureEvent(measure);
                    return;
                case 12: // temp
                    if (!Globals.AppConfig.Measures.ContainsKey("temperature")) return;

                    _tempLogData.Value1 = measure.Value1;
                    _tempLogData.Timestamp = measure.TimeStampId.ToLocalTime();
                    measure.CheckOverRangeValue(_tempLogData.RangeValues);
                    if (notificate)
                    {
                        Globals.SignalR.NotificateMeasureRead(measure, sourceSubjectslogid, _currentNotificationUserId, SignalREventType.MeasureRead);
                    }
                    OnPropertyChanged("TempLogData");

                    AddMeasureEvent(measure);
                    return;
                // Measure 6 falls through to the trailing relay: it is passed on over SignalR but
                // neither shown nor buffered. Any other id is ignored.
                case 6:
                    break;
                default:
                    return;
            }
            if (notificate)
            {
                Globals.SignalR.NotificateMeasureRead(measure, sourceSubjectslogid, _currentNotificationUserId, SignalREventType.MeasureRead);
            }
        }

        /// <summary>
        /// Writes the buffer as manual readings under the subject's Id2 with the given source and
        /// then drops it, so a repeated stop saves nothing twice. An empty buffer is neither saved
        /// nor cleared.
        /// </summary>
        private async Task SaveMeasuringMeasures(byte measuringSource)
        {
            if (_measuringMeasures != null && _measuringMeasures.Count > 0)
            {
                await MeasuresLog.CreateManual(Subjectslog.Id2, _measuringMeasures, measuringSource);


                _measuringMeasures = null;
            }
        }
        /// <summary>
        /// Entry point for a session started by a remote user. Nothing happens when no device is
        /// mapped; otherwise the screen is kept on and that user becomes the recipient of the
        /// session's notifications.
        /// </summary>
        public async Task StartImmediateMeasure(string notificationUserId)
        {
            if (Globals.Ble.DevicesLogMap.Count == 0) return;

            DeviceDisplay.KeepScreenOn = true;
            _currentNotificationUserId = notificationUserId;

            UIReady = false;
            await StartReadingMeasures((byte)Source.Remote);
        }

        /// <summary>
        /// Only the user who started the session can stop it this way. string.Equals treats two
        /// nulls as equal, so a null id stops a session that has no recipient.
        /// </summary>
        public async Task StopImmediateScheduledMeasure(string sourceUserId)
        {
            if (string.Equals(_currentNotificationUserId, sourceUserId))
            {
                await StopReadingMeasures();
            }
        }

        /// <summary>
        /// Ticks once per second and draws a fresh early-stop minimum for each session.
        /// </summary>
        private void StartTimerMeasuring()
        {
            int sec = 1;
            Random rand = new Random();
            _measureMinSeconds = rand.Next(3, 8);
            Device.StartTimer(TimeSpan.FromSeconds(sec), () => {
                MeasuringProgress += sec;
                OnPropertyChanged("MeasuringCountdown");
                // Returning false ends Device.StartTimer. Once no device reports that it is
                // measuring, the timer stops the session if it is still open, and ends.
                if (!Measuring)
                {
                    if (BlockUI) StopReadingMeasures();
                    return false;
                }
                return CheckMeasuresProgress(); // True = Repeat again, False = Stop
            });
        }
        /// <summary>
        /// Notifies the recipient, blocks the screen, and resets the progress, the counters and the
        /// buffer before the devices start, so readings that arrive right away are buffered. It
        /// returns true even when the devices refuse to start. On an exception it unblocks the
        /// screen and returns false.
        /// </summary>
        public async Task<bool> StartReadingMeasures(byte source)
        {
            try
            {


                if (_currentNotificationUserId != null)
                {
                    await Globals.SignalR.NotificateClientEvent(new SignalREventArgs()
                    {
                        Payload = new MeasureMessagePayload()
                        {
                            Background = false,
                            Monitor = false
                        },
                        SourceSubjectslogid = _subjectslog.Id,
                        DestSubjectslogid = _currentNotificationUserId,
                        Type = SignalREventType.MeasureStart
                    });
                }

                BlockUI = true;
                MeasuringProgress = 0;

                _measuringSource = source;
                _measuringMeasuresCount = new Dictionary<byte, int>();
                _measuringMeasures = new List<MeasuresLog>();
                // If the devices fail to start, an alert is shown, and the timer stops the
                // session on its first tick.
                if (!await Globals.Ble.MeasureStartAsync())
                {
                    UserDialogs.Instance.Alert("Impossibile avviare la misurazione: " + Globals.Ble.GetBusyMessage(true));
                }
                StartTimerMeasuring();
                return true;
            }
            catch (Exception ex)
            {
                BlockUI = false;
                Globals.ManageException(ex, "");
                return false;
            }
            finally
            {
                OnPropertyChanged("Measuring");
                UIReady = true;
            }

        }
        /// <summary>
        /// The order is: stop the devices, unblock the screen, release keep-screen-on, notify the
        /// recipient, save the buffer, reload the tiles and start a device sync. Saving comes
        /// before the reload so the tiles read the newly stored readings. Exceptions unblock the
        /// screen and return false.
        /// </summary>
        public async Task<bool> StopReadingMeasures()
        {
            try
            {

                await Globals.Ble.MeasureStopAsync();

                BlockUI = false;

                DeviceDisplay.KeepScreenOn = false;

                if (_currentNotificationUserId != null)
                {
                    await Globals.SignalR.NotificateClientEvent(new SignalREventArgs()
                    {
                        Payload = new MeasureMessagePayload() { Background = false, Monitor = false },
                        SourceSubjectslogid = _subjectslog.Id,
                        DestSubjectslogid = _currentNotificationUserId,
                        Type = SignalREventType.MeasureEnd
                    });
                }


                await SaveMeasuringMeasures(_measuringSource);
                await LoadLastMeasures();
                Globals.Ble.SyncDevices();
                return true;
            }
            catch (Exception ex)
            {
                BlockUI = false;

                Globals.ManageException(ex, "");
                return false;
            }
            finally
            {
                OnPropertyChanged("Measuring");
                UIReady = true;
            }

        }

        /// <summary>
        /// Per-measure limits for workout id 0, loaded by InitRangeValues; GetRangeValues needs
        /// this list to be loaded first.
        /// </summary>
        private List<MeasuresLimits> _workoutsMeasuresSettingsList;
        private bool _blockUI;
        private bool _subjectslogsSelecting;
        private Subjectslog _subjectslog;
        private ObservableCollection<Subjectslog> _subjectslogs;
        private bool _syncing;
        private string _statusText;
        private int _measuringProgress;
        private bool _deviceEnabled;
        private bool _estrattoContoEnabled;
        private bool _missingDataWarning;


        /// <summary>
        /// Returns [min, max] from the matching limit, or [0, 0] when the measure has no limit.
        /// </summary>
        private double[] GetRangeValues(byte measureId)
        {
            double[] ret = new double[2];
            MeasuresLimits limits = _workoutsMeasuresSettingsList.FirstOrDefault(item => item.MeasuresId == measureId);
            if (limits != null)
            {
                ret[0] = limits.MinValue;
                ret[1] = limits.MaxValue;
            }
            return ret;
        }

        /// <summary>
        /// Does nothing for a measure missing from the configuration. Otherwise it stores an
        /// OverRangeReset record for that measure's Id with a UTC timestamp, then clears the flag
        /// on the matching tile. A configured key with no case below, such as "hrv", gets the
        /// record but no tile change.
        /// </summary>
        internal async Task ResetOverRange(string key)
        {
            if (!Globals.AppConfig.Measures.ContainsKey(key)) return;

            await new OverRangeReset()
            {
                MeasuresId = Globals.AppConfig.Measures[key].Id,
                Timestamp = DateTime.Now.ToUniversalTime()
            }.Create();
            switch (key)
            {
                case "heartrate":
                    _hrLogData.OverRange = false;
                    OnPropertyChanged("HRLogData");
                    break;
                case "saturation":
                    _satLogData.OverRange = false;
                    OnPropertyChanged("SatLogData");
                    break;
                case "temperature":
                    _tempLogData.OverRange = false;
                    OnPropertyChanged("TempLogData");
                    break;
                case "systolicpressure":
                    _sbpLogData.OverRange = false;
                    OnPropertyChanged("SBPLogData");
                    break;
                case "diastolicpressure":
                    _dbpLogData.OverRange = false;
                    OnPropertyChanged("DBPLogData");
                    break;
                case "bloodpressure":
                    _bpLogData.OverRange = false;
                    OnPropertyChanged("BPLogData");
                    break;
                case "hydration":
                    _hydrLogData.OverRange = false;
                    OnPropertyChanged("HydrLogData");
                    break;
                case "calories":
                    _calLogData.OverRange = false;
                    OnPropertyChanged("CalLogData");
                    break;
            }
        }

        /// <summary>
        /// Needs the subject to be loaded. The blood-pressure range joins the systolic and
        /// diastolic pairs, so systolic [90, 140] and diastolic [60, 90] give [90, 140, 60, 90].
        /// </summary>
        private async Task InitRangeValues()
        {
            _workoutsMeasuresSettingsList = await MeasuresLimits.GetAllByWorkoutId(0, _subjectslog);
            _hrLogData.RangeValues = GetRangeValues(4);
            _hydrLogData.RangeValues = GetRangeValues(52);
            _satLogData.RangeValues = GetRangeValues(17);
            _tempLogData.RangeValues = GetRangeValues(12);
            _sbpLogData.RangeValues = GetRangeValues(10);
            _dbpLogData.RangeValues = GetRangeValues(11);
            _bpLogData.RangeValues = new double[4] { _sbpLogData.RangeValues[0], _sbpLogData.RangeValues[1], _dbpLogData.RangeValues[0], _dbpLogData.RangeValues[1] };
        }
        /// <summary>
        /// The window ends at 23:59:59 local time today, converted to UTC, and starts one day minus
        /// one second earlier, which is 00:00:00 local today, so it covers the local calendar day.
        /// A subject must be loaded.
        /// </summary>
        public async Task LoadLastMeasures()
        {
            DateTime n = DateTime.Now;
            DateTime et = new DateTime(n.Year, n.Month, n.Day, 23, 59, 59).ToUniversalTime();
            DateTime st = et.AddDays(-1).AddSeconds(1);

            if (_subjectslog.IsVolatile)
            {
                await LoadLastMeasuresRemote(st, et);
            }
            else
            {
                await LoadLastMeasuresLocale(st, et);
            }
        }

        /// <summary>
        /// Shows a loading overlay, fetches the aggregated values keyed by measure id, and copies
        /// each one into the matching tile. Ids with no tile here are skipped, and tiles absent
        /// from the response keep their old values. Errors are handled and the overlay is always
        /// hidden.
        /// </summary>
        public async Task LoadLastMeasuresRemote(DateTime startTime, DateTime endTime)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                var values = await MeasureLogDataMaxMin.GetBySubjectsLogIdRemote(_subjectslog.Id2, startTime, endTime);
                // Built on each call, so it points to the tile objects current at that moment,
                // including any tiles replaced by the local loader.
                var valuesByMeasures = new Dictionary<byte, MeasureLogDataMaxMin>
                    {
                        { 4, _hrLogData },
                        { 5, _bpLogData },
                        { 12, _tempLogData },
                        { 17, _satLogData },
                        { 52, _hydrLogData },
                        { 2, _calLogData },
                        { 1, _stepsLogData },
                        { 54, _sleepLogData},
                        { 62, _hrvLogData }
                    };
                var propByMeasures = new Dictionary<byte, string>
                    {
                        { 4, "HRLogData" },
                        { 5, "BPLogData" },
                        { 12, "TempLogData" },
                        { 17, "SatLogData" },
                        { 52, "HydrLogData" },
                        { 2, "CalLogData" },
                        { 1, "StepsLogData" },
                        { 54, "SleepLogData" },
                        { 62, "HRVLogData" }
                    };

                foreach (var key in values.Keys)
                {
                    if (valuesByMeasures.ContainsKey(key))
                    {
                        valuesByMeasures[key].Timestamp = values[key].Timestamp;
                        valuesByMeasures[key].Value1 = values[key].Value1;
                        valuesByMeasures[key].Value2 = values[key].Value2;
                        valuesByMeasures[key].OverRangeValue1 = values[key].OverRangeValue1;
                        valuesByMeasures[key].OverRangeValue2 = values[key].OverRangeValue2;

                        valuesByMeasures[key].MaxMeasure1 = values[key].MaxMeasure1;
                        valuesByMeasures[key].MinMeasure1 = values[key].MinMeasure1;

                        valuesByMeasures[key].MaxMeasure2 = values[key].MaxMeasure2;
                        valuesByMeasures[key].MinMeasure2 = values[key].MinMeasure2;

                        OnPropertyChanged(propByMeasures[key]);
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Only configured measures are loaded. Heart rate, blood pressure, temperature,
        /// saturation, hydration and HRV use the latest reading plus the day's minimum and maximum.
        /// Calories, steps and sleep use the day's SUM, with a minimum of 0 and the sum as the
        /// maximum, and a null sum resets the tile to an empty object.
        /// </summary>
        public async Task LoadLastMeasuresLocale(DateTime startTime, DateTime endTime)
        {
            if (Globals.AppConfig.Measures.ContainsKey("heartrate"))
            {
                await LoadLastMeasureLogDataMinMax(4, startTime, endTime, _hrLogData, "HRLogData");
            }
            if (Globals.AppConfig.Measures.ContainsKey("bloodpressure"))
            {
                await LoadLastMeasureLogDataMinMax(5, startTime, endTime, _bpLogData, "BPLogData");
            }
            if (Globals.AppConfig.Measures.ContainsKey("temperature"))
            {
                await LoadLastMeasureLogDataMinMax(12, startTime, endTime, _tempLogData, "TempLogData");
            }

            if (Globals.AppConfig.Measures.ContainsKey("saturation"))
            {
                await LoadLastMeasureLogDataMinMax(17, startTime, endTime, _satLogData, "SatLogData");
            }
            if (Globals.AppConfig.Measures.ContainsKey("hydration"))
            {
                await LoadLastMeasureLogDataMinMax(52, startTime, endTime, _hydrLogData, "HydrLogData");
            }

            if (Globals.AppConfig.Measures.ContainsKey("calories"))
            {
                // Casting to int truncates, so a sum of 1234.7 is shown as 1234.
                var funcValue = await MeasuresLog.GetFunctValue(_subjectslog.Id2, 2, "SUM", startTime, endTime);
                if (funcValue != null)
                {
                    CalLogData = new MeasureLogDataMaxMin()
                    {
                        MinMeasure1 = new MeasuresLog()
                        {
                            Value1 = 0
                        },
                        MaxMeasure1 = new MeasuresLog()
                        {
                            Value1 = (int)funcValue
                        },
                        Value1 = (int)funcValue,
                        Timestamp = DateTime.Now
                    };
                }
                else CalLogData = new MeasureLogDataMaxMin();
            }

            if (Globals.AppConfig.Measures.ContainsKey("steps"))
            {

                var stepsValue = await MeasuresLog.GetFunctValue(_subjectslog.Id2, 1, "SUM", startTime, endTime);
                if (stepsValue != null)
                {
                    StepsLogData = new MeasureLogDataMaxMin()
                    {
                        MinMeasure1 = new MeasuresLog()
                        {
                            Value1 = 0
                        },
                        MaxMeasure1 = new MeasuresLog()
                        {
                            Value1 = (double)stepsValue
                        },
                        Value1 = stepsValue,
                        Timestamp = DateTime.Now
                    };


                    // Distance is round(stepWalk × steps / 1000) / 100. For example, 75 and 8123
                    // give 609225 / 1000 = 609.225, which rounds to 609, so 6.09; a StepWalk of 0
                    // gives 0.
                    double? distValue = Math.Round((_userStepWalk * stepsValue.Value) / 1000) / 100;

                    DistLogData = new MeasureLogDataMaxMin()
                    {
                        MinMeasure1 = new MeasuresLog()
                        {
                            Value1 = 0
                        },
                        MaxMeasure1 = new MeasuresLog()
                        {
                            Value1 = (double)distValue
                        },
                        Value1 = distValue,
                        Timestamp = DateTime.Now
                    };
                }
                else
                {
                    StepsLogData = new MeasureLogDataMaxMin();
                    DistLogData = new MeasureLogDataMaxMin();
                }
            }


            if (Globals.AppConfig.Measures.ContainsKey("sleep"))
            {
                var sleepValue = await MeasuresLog.GetFunctValue(_subjectslog.Id2, 54, "SUM", startTime, endTime);
                if (sleepValue != null)
                {
                    // Value1 is truncated to int while MaxMeasure1 keeps the full sum, so a sum of
                    // 7.5 shows 7 with a maximum of 7.5.
                    SleepLogData = new MeasureLogDataMaxMin()
                    {
                        MinMeasure1 = new MeasuresLog()
                        {
                            Value1 = 0
                        },
                        MaxMeasure1 = new MeasuresLog()
                        {
                            Value1 = (double)sleepValue
                        },
                        Value1 = (int)sleepValue,
                        Timestamp = DateTime.Now
                    };
                }
                else SleepLogData = new MeasureLogDataMaxMin();
            }

            if (Globals.AppConfig.Measures.ContainsKey("hrv"))
            {
                await LoadLastMeasureLogDataMinMax(62, startTime, endTime, _hrvLogData, "HRVLogData");
            }

        }

        /// <summary>
        /// The latest reading is taken with no time limit, while the minimum and maximum come from
        /// the given window. Second-value bounds are loaded and checked only when the latest
        /// reading has a positive Value2.
        /// </summary>
        private async Task LoadLastMeasureLogDataMinMax(byte measureId, DateTime startTime, DateTime endTime, MeasureLogDataMaxMin measureLogDataMaxMin, string propertyName)
        {
            var lastMeasureLog = await MeasuresLog.GetLast(_subjectslog.Id2, null, measureId);
            if (lastMeasureLog == null)
            {
                // No reading: the tile is emptied, so it keeps no other subject's values.
                measureLogDataMaxMin.Value1 = measureLogDataMaxMin.Value2 = null;
                measureLogDataMaxMin.Timestamp = default;
                measureLogDataMaxMin.MinMeasure1 = measureLogDataMaxMin.MaxMeasure1 = measureLogDataMaxMin.MinMeasure2 = measureLogDataMaxMin.MaxMeasure2 = null;
                measureLogDataMaxMin.OverRange = false;
                OnPropertyChanged(propertyName);
                return;
            }

            measureLogDataMaxMin.Value1 = lastMeasureLog.Value1;
            measureLogDataMaxMin.Value2 = lastMeasureLog.Value2;
            measureLogDataMaxMin.Timestamp = lastMeasureLog.TimeStampId.ToLocalTime();

            measureLogDataMaxMin.MinMeasure1 = await MeasuresLog.GetMeasureLogFunctValue(_subjectslog.Id2, measureId, "MIN", startTime, endTime);
            measureLogDataMaxMin.MaxMeasure1 = await MeasuresLog.GetMeasureLogFunctValue(_subjectslog.Id2, measureId, "MAX", startTime, endTime);
            measureLogDataMaxMin.CheckOverRange();

            if (lastMeasureLog.Value2 > 0)
            {
                measureLogDataMaxMin.MinMeasure2 = await MeasuresLog.GetMeasureLogFunctValue(_subjectslog.Id2, measureId, "MIN", startTime, endTime, 2);
                measureLogDataMaxMin.MaxMeasure2 = await MeasuresLog.GetMeasureLogFunctValue(_subjectslog.Id2, measureId, "MAX", startTime, endTime, 2);
                measureLogDataMaxMin.CheckOverRange2();
            }

            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// With no mapped device, only the database sync is started. With mapped devices but none
        /// found, a scan is started and nothing else. Otherwise the global sync runs.
        /// </summary>
        private async Task SyncTask()
        {
            if (Globals.Ble.DevicesLogMap.Count == 0)
            {
                Globals.Db.SyncRemote();
                return;
            }
            if (!Globals.Ble.AnyDeviceFound())
            {
                Globals.Ble.ScanForExistingDevices();
                return;
            }
            Globals.SyncRemote();
        }
        /// <summary>
        /// Success requires the response to contain "result" equal to "success". Anything else
        /// throws into the catch, which shows the error alert. The finally hides the overlay that
        /// EmailReportCommand showed.
        /// </summary>
        private async Task SendEmailReport()
        {
            try
            {
                JObject res = await CloudController.CloudRequest<JObject>("http://repos.example/api/v2/CynoTix/report?send=1&subjectsLogId=" + _subjectslog.Id, HttpMethod.Get, null, null);
                if (!res.ContainsKey("result") || !res.Value<string>("result").Equals("success"))
                {
                    throw new Exception(Languages.remote_error);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Languages.health_statement_sent_correctly);
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(Languages.error_while_sending_health_statement);
                Globals.ManageException(ex, "");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// For a volatile subject, it asks that subject over SignalR to start a session, with the
        /// logged user's trimmed id as the source. Otherwise it alerts when no device is mapped, or
        /// toggles between stopping and starting a local session. The UIReady set to false here is
        /// restored by the start or stop it calls.
        /// </summary>
        public ICommand NewMeasureCommand
        {
            get
            {
                return new Command<string>(async (arg) =>
                {
                    if (_subjectslog.IsVolatile)
                    {
                        Subjectslog sl = await Subjectslog.FindLoggedUser();

                        await Globals.SignalR.RequestActionEvent(new SignalREventArgs()
                        {
                            DestSubjectslogid = _subjectslog.Id,
                            SourceSubjectslogid = sl.Id.Trim(),
                            Type = SignalREventType.MeasureStart
                        });

                    }
                    else
                    {
                        if (Globals.Ble.DevicesLogMap.Count == 0)
                        {
                            UserDialogs.Instance.Alert("Nessun dispositivo associato per effettuare la misurazione");
                            return;
                        }

                        UIReady = false;
                        if (Measuring)
                        {
                            await StopReadingMeasures();
                        }
                        else
                        {
                            _currentNotificationUserId = _subjectslog.GetBioParam<string>("Doctor");
                            if (_currentNotificationUserId != null) _currentNotificationUserId = _currentNotificationUserId.Trim();
                            await StartReadingMeasures(DevicesConstants.WORKOUT_USER_FLAG);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// When the detail service is configured, this raises "MeasureDetail_" plus the argument as
        /// a signal for the view.
        /// </summary>
        public ICommand MeasureDetailCommand
        {
            get
            {
                return new Command<string>((arg) =>
                {
                    if (!Globals.AppConfig.Services.ContainsKey("measures_detail")) return;
                    OnPropertyChanged("MeasureDetail_" + arg);
                });
            }
        }
        /// <summary>
        /// The command parameter is ignored, and SyncTask is not awaited.
        /// </summary>
        public ICommand SyncCommand
        {
            get
            {
                return new Command<string>((url) =>
                {
                    SyncTask();
                });
            }
        }
        /// <summary>
        /// The argument must be a PropertyChangedEventArgs, since it is cast directly. When it is
        /// named "Saved", the tiles are reloaded and a "sync-start" message is sent through
        /// MessagingCenter.
        /// </summary>
        public void HideNewManualMeasure(EventArgs e)
        {
            BlockUI = false;
            OnPropertyChanged("HideNewManualMeasure");
            if (((PropertyChangedEventArgs)e).PropertyName.Equals("Saved"))

            {
                LoadLastMeasures();
                MessagingCenter.Send<string>("sync-start", "db");
            }
        }
        /// <summary>
        /// Asks the view to show the manual-measure panel and blocks the screen until
        /// HideNewManualMeasure unblocks it.
        /// </summary>
        public ICommand NewManualMeasureCommand
        {
            get
            {
                return new Command<string>((arg) =>
                {
                    OnPropertyChanged("ShowNewManualMeasure");
                    BlockUI = true;
                });
            }
        }

        /// <summary>
        /// The overlay is shown here and hidden in SendEmailReport's finally block; SendEmailReport
        /// is not awaited.
        /// </summary>
        public ICommand EmailReportCommand
        {
            get
            {
                return new Command(() =>
                {
                    UserDialogs.Instance.ShowLoading();
                    SendEmailReport();
                });
            }
        }

        /// <summary>
        /// Uses the normal stop path, so the buffered readings are saved rather than discarded.
        /// </summary>
        public ICommand UndoMeasureCommand
        {
            get
            {
                return new Command<string>((arg) =>
                {
                    StopReadingMeasures();
                });
            }
        }

        /// <summary>
        /// Clears the warning and the block set by LoadUserData, then asks the view to open the
        /// settings.
        /// </summary>
        public ICommand AddMissingDataCommand
        {
            get
            {
                return new Command(() =>
                {
                    MissingDataWarning = false;
                    BlockUI = false;
                    OnPropertyChanged("NavigateSettings");


                });
            }
        }

        /// <summary>
        /// Closes the selection panel without changing the subject, which also unblocks the screen.
        /// </summary>
        public ICommand UndoSelectSubjectslogCommand
        {
            get
            {
                return new Command((item) =>
                {
                    SubjectslogsSelecting = false;
                });
            }
        }

        /// <summary>
        /// Opens the selection panel, after which picking a subject reloads the data through the
        /// Subjectslog setter.
        /// </summary>
        public ICommand SelectUserCommand
        {
            get
            {
                return new Command(() =>
                {
                    SubjectslogsSelecting = true;
                });
            }
        }


        /// <summary>
        /// Only raises a signal for the view to navigate.
        /// </summary>
        public ICommand TeamUserConfigCommand
        {
            get
            {
                return new Command(() =>
                {
                    OnPropertyChanged("NavigateTeamUserConfig");
                });
            }
        }

    }
}
