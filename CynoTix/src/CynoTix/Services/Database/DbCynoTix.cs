/*
 * Database controller for the app tables and the source of sync progress events. InitDb treats a
 * missing TaskSchedules table as a new database: it resets BLE and the app config, then creates
 * every table, and any failure ends in ResetDb. SyncRemote refreshes subjects, warning and measure
 * schedules, and measure limits in that order. It raises DbEvent at start, progress, end or error
 * and refuses to run while another sync is in progress.
 */
using CynoTix.assets.resources;
using CynoTix.Models;
using CynoTix.Models.BelriTro;
using CynoTix.Services.Bluetooth;
using BelriTro.Models;
using BelriTro.Services.Database;
using IxreLio.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace CynoTix.Services.Database
{
    #region DEFINE

    public enum DbEventType
    {
        SyncStart,
        SyncProgress,
        SyncEnd,
        SyncError,
        MeasuresLimitsUpdated,
        SubjectMeasurementsTaskInserted,
        SubjectAusweisungTaskInserted
    }

    public class DbEventArg : EventArgs
    {
        public DbEventType Type { get; set; }
        /// <summary>
        /// Progress value carried with the event. SyncRemote sends 1 with SyncProgress and 0
        /// otherwise.
        /// </summary>
        public double Weight { get; set; }
    }

    #endregion


    public class DbCynoTix : BaseDbController
    {
        // eventi
        public bool Syncing;
        public event EventHandler<DbEventArg> DbEvent;

        /// <summary>
        /// The name of the SQLite file that this controller opens.
        /// </summary>
        protected override string DbName => "dbcynotix37027.sqlite3";

        protected override async Task InitDb()
        {
            try
            {
                // The presence of TaskSchedules is the marker for an existing database.
                if (!await TableExists("TaskSchedules"))
                {
                    // new db
                    await Globals.Ble.Reset();
                    await Globals.AppConfig.ResetConfig();

                    await _connection.CreateTableAsync<Subjectslog>();
                    await _connection.CreateTableAsync<Config>();
                    await _connection.CreateTableAsync<Documents>();
                    await _connection.CreateTableAsync<DocumentsLog>();
                    await _connection.CreateTableAsync<Prescription>();
                    await _connection.CreateTableAsync<OverRangeReset>();
                    await _connection.CreateTableAsync<TaskSchedules>();
                }

                // An exception here is caught below and leads to ResetDb.
                if (!await TableExists("Config"))
                {
                    throw new Exception(Languages.table_config_not_exists);
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                await ResetDb();
            }
        }

        protected override async Task ResetDb()
        {
            try
            {
                await Truncate("Documents");
                await Truncate("DocumentsLog");
                await Truncate("Subjectslog");
                await Truncate("Config");
                await Truncate("Prescriptions");
                await Truncate("TaskSchedules");
                await Truncate("OverRangeResets");
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }

        /// <summary>
        /// When current is true, only entries with TimestampIn later than lastProximitiesLogTime
        /// are stored, so entries already saved are not inserted again. They go to the Bluetooth
        /// database, where the ProximitiesLogs table is and the proximities page reads them.
        /// </summary>
        internal async Task SaveWorkoutsLogsProximitiesLogs(bool current, List<ProximitiesLog> proximities, DateTime lastProximitiesLogTime)
        {
            if (proximities == null || proximities.Count == 0)
            {
                return;
            }

            List<ProximitiesLog> newProximities = new List<ProximitiesLog>();
            foreach (ProximitiesLog proximitiesLog in proximities)
            {
                if (current && proximitiesLog.TimestampIn <= lastProximitiesLogTime)
                {
                    continue;
                }

                newProximities.Add(proximitiesLog);

            }

            if (newProximities.Count > 0)
            {
                // The sqlite-net InsertAllAsync call with true runs all inserts in one
                // transaction.
                await (await ProximitiesLog.GetConnection()).InsertAllAsync(newProximities, true);
            }
        }

        public async Task<bool> SyncRemote(double startProgress = 0)
        {
            try
            {
                Globals.Logger.Info("Start sycn appdb");
                if (Syncing)
                {
                    Globals.Logger.Info("Already syncing");
                    return false;
                }

                // A non-zero startProgress skips the SyncStart event, but SyncEnd is still raised.
                if (startProgress == 0)
                {
                    NotificateDbEvent(DbEventType.SyncStart);
                }
                // Returns before the Syncing flag is set, so a run without network never blocks
                // later calls.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    NotificateDbEvent(DbEventType.SyncEnd);
                    Globals.Logger.Info("No internet connection");
                    return false;
                }
                Syncing = true;

                // The last sync time is read here only for logging.
                DateTime lastSync = await GetLastSync();
                Globals.Logger.Info("Last sync = " + lastSync.ToString("s"));
                await Subjectslog.SyncRemote();
                await TaskSchedules.SyncRemote(TaskScheduleType.Warning);
                await TaskSchedules.SyncRemote(TaskScheduleType.Measure);
                await MeasuresLimits.SyncRemote();

                NotificateDbEvent(DbEventType.SyncProgress, 1);

                NotificateDbEvent(DbEventType.SyncEnd);

                // The flag is cleared before SetLastSync. If SetLastSync throws, the catch still
                // reports SyncError.
                Syncing = false;
                await SetLastSync();
                Globals.Logger.Info("Fine sync");
                return true;
            }
            catch (Exception e)
            {
                // Clearing the flag here lets later calls run after a failed sync.
                Syncing = false;
                NotificateDbEvent(DbEventType.SyncError);
                Globals.Logger.Info("Eccezione sync " + e.Message);
                Globals.ManageException(e);
                return false;
            }
        }

        public void NotificateDbEvent(DbEventType eventType, double weight = 0)
        {
            DbEvent?.Invoke(this, new DbEventArg { Type = eventType, Weight = weight });
        }
    }
}
