/*
 * SQLite model for one workout record, with table queries, remote sync and in-memory state for
 * building a workout from device data. The ignored properties and _currentTimes hold session-only
 * state: GetCurrentTime advances a clock per measure id from StartDate, and AddProximityEvent
 * opens and closes proximity entries using CurrentProximityTime, which must be set before each
 * call. The parameterless Create and Update stamp Updatedate with UTC now, and FindToSync selects
 * rows by that stamp, so saves through them are picked up by SyncRemote.
 */
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    [Table("WorkoutsLog")]
    public class WorkoutsLog : BaseModelBle
    {
        /// <summary>
        /// Read by CreateManualMeasuresLogs, which needs it non-null. It is a field, not a
        /// property, so SQLite-net doesn't map it to a column.
        /// </summary>
        public List<MeasuresLog> MeasuresLogs;
        private Dictionary<byte, DateTime> _currentTimes;

        [PrimaryKey]
        public Guid Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? StopDate { get; set; }
        public Guid SubjectslogId2 { get; set; }
        public Guid? DevicesId { get; set; }
        public byte WorkoutsId { get; set; }
        public byte Source { get; set; }
        public string Notes1 { get; set; }
        public DateTime Updatedate { get; set; }

        /// <summary>
        /// The [Ignore][JsonIgnore] properties from here on are neither stored in the table nor
        /// serialized, so they last only as long as this instance.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public byte DeviceWorkoutsLogId { get; set; }

        [Ignore]
        [JsonIgnore]
        public byte CurrentHR { get; set; }

        [Ignore]
        [JsonIgnore]
        public DateTime CurrentProximityTime { get; set; }

        [Ignore]
        [JsonIgnore]
        public Dictionary<Guid, ProximitiesLog> CurrentProximitiesLogs { get; set; }

        #region PROXIMITIES

        /// <summary>
        /// Event type 34 starts a new entry for devicesLogId with TimestampIn set to
        /// CurrentProximityTime. It removes any entry with the same id first, so Add can't throw on
        /// a duplicate key. Event type 35 sets TimestampOut on the existing entry and is ignored
        /// when there is none. Other types do nothing, and nothing here saves the entries.
        /// </summary>
        public void AddProximityEvent(byte EventType, Guid devicesLogId)
        {
            if (CurrentProximitiesLogs == null)
            {
                CurrentProximitiesLogs = new Dictionary<Guid, ProximitiesLog>();
            }

            if (EventType == 34)
            {
                if (CurrentProximitiesLogs.ContainsKey(devicesLogId))
                {
                    CurrentProximitiesLogs.Remove(devicesLogId);
                }

                ProximitiesLog proximity = new ProximitiesLog()
                {
                    DevicesLogId = devicesLogId,
                    TimestampIn = CurrentProximityTime
                };

                CurrentProximitiesLogs.Add(devicesLogId, proximity);
            }
            else if (EventType == 35)
            {
                if (!CurrentProximitiesLogs.ContainsKey(devicesLogId)) { return; } // manage error situations

                CurrentProximitiesLogs[devicesLogId].TimestampOut = CurrentProximityTime;
            }

        }

        #endregion

        /// <summary>
        /// Each call adds deltaSec to the last time returned for that measure, starting from
        /// StartDate, so deltas are relative to the previous sample. Example: StartDate 10:00:00
        /// with deltas 5 and then 3 gives 10:00:05 and then 10:00:08. Changing StartDate later
        /// doesn't reset a measure already started.
        /// </summary>
        public DateTime GetCurrentTime(byte measuresId, short deltaSec)
        {
            if (_currentTimes == null)
            {
                _currentTimes = new Dictionary<byte, DateTime>();
            }

            if (!_currentTimes.ContainsKey(measuresId))
            {
                _currentTimes[measuresId] = StartDate;
            }

            _currentTimes[measuresId] = _currentTimes[measuresId].AddSeconds(deltaSec);

            return _currentTimes[measuresId];
        }

        /// <summary>
        /// Keeps only the top two bits; 0b1010_0101 stores 0b1000_0000, which is 128.
        /// </summary>
        public void SetSourceMasked(byte sourceMasked)
        {
            byte maskSource = 0b1100_0000;
            Source = (byte)(sourceMasked & maskSource);
        }

        #region STANDARD DB

        /// <summary>
        /// Creates the WorkoutsLog table from the mapped properties when needed; it must run before
        /// the queries below.
        /// </summary>
        public static async Task InitData()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await conn.CreateTableAsync<WorkoutsLog>();
        }

        public static async Task<List<WorkoutsLog>> GetAll()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<WorkoutsLog>().OrderByDescending(x => x.StartDate).ToListAsync();
        }

        /// <summary>
        /// The StartDate comparison is inclusive, so a record starting exactly at
        /// lastLocalWorkoutsLogStarDate is returned again. Results are oldest first.
        /// </summary>
        public static async Task<List<WorkoutsLog>> GetFromStartDate(Guid deviceId, DateTime lastLocalWorkoutsLogStarDate)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<WorkoutsLog>().Where(x => x.DevicesId == deviceId && x.StartDate >= lastLocalWorkoutsLogStarDate).OrderBy(x => x.StartDate).ToListAsync();
        }

        public static async Task<List<WorkoutsLog>> GetByDevicesLogId(Guid deviceId)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<WorkoutsLog>().Where(x => x.DevicesId == deviceId).OrderBy(x => x.StartDate).ToListAsync();
        }

        /// <summary>
        /// Returns the device's workouts that have at least one MeasuresLog with TimeStampId after
        /// lastMeasureTimestampId. The WHERE on ML drops workouts with no measures, and DISTINCT on
        /// the whole row collapses repeats caused by several matching measures. Columns are named
        /// so QueryAsync can map them onto properties.
        /// </summary>
        public static async Task<List<WorkoutsLog>> GetFromMeasureTimestampId(Guid deviceId, DateTime lastMeasureTimestampId)
        {
            SQLiteAsyncConnection conn = await GetConnection();

            string SQLString = "SELECT DISTINCT(WL.Id), WL.StartDate, WL.StopDate, WL.SubjectslogId2, WL.DevicesId, WL.WorkoutsId, WL.Source, WL.Notes1, WL.Updatedate " +
                            "FROM WorkoutsLog WL " +
                            " LEFT JOIN MeasuresLog ML ON ML.WorkoutsLogId = WL.Id " +
                            " WHERE WL.DevicesId = ? AND ML.TimeStampId > ?";

            return await conn.QueryAsync<WorkoutsLog>(SQLString, deviceId, lastMeasureTimestampId);
        }

        /// <summary>
        /// Runs a count and then a fetch, and returns null when no row has exactly this DevicesId
        /// and StartDate.
        /// </summary>
        public static async Task<WorkoutsLog> GetByStartTime(Guid? deviceId, DateTime startDate)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            var query = conn.Table<WorkoutsLog>().Where(x => x.DevicesId == deviceId && x.StartDate == startDate);

            if (await query.CountAsync() > 0)
            {
                return await query.FirstAsync();
            }

            return null;
        }

        public static async Task<WorkoutsLog> GetLastIdle(Guid? deviceId = null)
        {
            SQLiteAsyncConnection conn = await GetConnection();

            if (deviceId.HasValue)
            {
                return await conn.Table<WorkoutsLog>().Where(x => x.DevicesId == deviceId && x.Source == (byte)BelriTro.Models.Source.HistoryRead).OrderByDescending(x => x.StartDate).FirstOrDefaultAsync();
            }
            else
            {
                return await conn.Table<WorkoutsLog>().Where(x => x.Source == (byte)BelriTro.Models.Source.HistoryRead).OrderByDescending(x => x.StartDate).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Returns the latest record by StartDate, filtered by whichever of deviceId and workoutsId
        /// are given; with neither, it is the latest overall. Returns null when nothing matches.
        /// </summary>
        public static async Task<WorkoutsLog> GetLast(Guid? deviceId = null, byte? workoutsId = null)
        {
            SQLiteAsyncConnection conn = await GetConnection();

            if (deviceId.HasValue && workoutsId.HasValue)
            {
                return await conn.Table<WorkoutsLog>().Where(x => x.DevicesId == deviceId && x.WorkoutsId == workoutsId).OrderByDescending(x => x.StartDate).FirstOrDefaultAsync();
            }
            else if (deviceId.HasValue)
            {
                return await conn.Table<WorkoutsLog>().Where(x => x.DevicesId == deviceId).OrderByDescending(x => x.StartDate).FirstOrDefaultAsync();
            }
            else if (workoutsId.HasValue)
            {
                return await conn.Table<WorkoutsLog>().Where(x => x.WorkoutsId == workoutsId).OrderByDescending(x => x.StartDate).FirstOrDefaultAsync();
            }
            else
            {
                return await conn.Table<WorkoutsLog>().OrderByDescending(x => x.StartDate).FirstOrDefaultAsync();
            }
        }

        #endregion

        #region CYNOTIX

        /// <summary>
        /// Collects start dates of records whose Source isn't HistoryRead and that start strictly
        /// after lastWorkoutsLogTime, in table order, since no sort is applied.
        /// </summary>
        internal static async Task<List<DateTime>> getNotIdleManualStartTimes(DateTime lastWorkoutsLogTime)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            List<WorkoutsLog> workoutsLogs = await conn.Table<WorkoutsLog>().Where(x => x.Source != (byte)BelriTro.Models.Source.HistoryRead && x.StartDate > lastWorkoutsLogTime).ToListAsync();
            List<DateTime> startDateTimesList = new List<DateTime>();

            foreach (WorkoutsLog workoutsLog in workoutsLogs)
            {
                startDateTimesList.Add(workoutsLog.StartDate);
            }

            return startDateTimesList;
        }

        /// <summary>
        /// Shallow copy: MeasuresLogs, CurrentProximitiesLogs and _currentTimes are shared with the
        /// original, so changes to those collections show in both.
        /// </summary>
        public WorkoutsLog Clone()
        {
            return (WorkoutsLog)this.MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Updatedate is stamped in UTC before saving so FindToSync will see the change. In this
        /// class, only these parameterless overloads set the stamp.
        /// </summary>
        public override Task Create()
        {
            Updatedate = DateTime.UtcNow;
            return base.Create();
        }

        public override Task Update()
        {
            Updatedate = DateTime.UtcNow;
            return base.Update();
        }

        #region SYNC

        /// <summary>
        /// lastSync is sent in the sortable "s" format. The result may be null, and both sync
        /// methods check for that.
        /// </summary>
        public static async Task<List<WorkoutsLog>> GetBySubjectsLogIdRemote(Guid subjectslogId2, DateTime lastSync)
        {
            return await CloudController.CloudRequest<List<WorkoutsLog>>(Globals.ApiUrl + "WorkoutsLogs/Multiple?subjectsLogId2=" + subjectslogId2.ToString() + "&lastSync=" + lastSync.ToString("s"), System.Net.Http.HttpMethod.Get, null);
        }

        /// <summary>
        /// Joins SubjectslogId2, StartDate and WorkoutsId with "~", the same fields FindUnique
        /// matches on. StartDate uses DateTime.ToString(), so the key follows the current culture.
        /// </summary>
        public string getMatchKey()
        {
            return SubjectslogId2.ToString() + "~" + StartDate.ToString() + "~" + WorkoutsId.ToString();
        }

        public static async Task<List<WorkoutsLog>> FindToSync(DateTime lastSync)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<WorkoutsLog>().Where(x => x.Updatedate > lastSync).ToListAsync();
        }

        public static async Task<WorkoutsLog> FindUnique(Guid subjectslogId2, byte workoutsId, DateTime startDate)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<WorkoutsLog>().Where(x => x.SubjectslogId2 == subjectslogId2 && x.WorkoutsId == workoutsId && x.StartDate == startDate).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Steps run in order. First it collects local rows changed since lastSync. Then it pulls
        /// each subject's remote rows and inserts those that are neither changed locally, by match
        /// key, nor already stored. Finally it posts all local changes as one JSON array. Inserted
        /// remote rows get a fresh Updatedate from Create, so the next run's FindToSync posts them
        /// back. Any exception goes to Globals.ManageException and returns false, and rows inserted
        /// before the failure remain.
        /// </summary>
        public static async Task<bool> SyncRemote(DateTime lastSync)
        {
            try
            {
                List<WorkoutsLog> workoutsLogs = await FindToSync(lastSync);
                List<string> modifiedIds = new List<string>();

                foreach (WorkoutsLog modifiedWorkoutsLog in workoutsLogs)
                {
                    modifiedIds.Add(modifiedWorkoutsLog.getMatchKey());
                }

                List<IxreLio.Models.Subjectslog> subjectsLogs = await IxreLio.Models.Subjectslog.GetAll();

                foreach (IxreLio.Models.Subjectslog subjectsLog in subjectsLogs)
                {
                    List<WorkoutsLog> workoutsLogsRemote = await GetBySubjectsLogIdRemote(subjectsLog.Id2, lastSync);

                    if (workoutsLogsRemote != null)
                    {
                        foreach (WorkoutsLog workoutsLogRemote in workoutsLogsRemote)
                        {
                            if (!modifiedIds.Contains(workoutsLogRemote.getMatchKey()) && 
                                (await WorkoutsLog.FindUnique(workoutsLogRemote.SubjectslogId2, workoutsLogRemote.WorkoutsId, workoutsLogRemote.StartDate)) == null
                               )
                            {
                                await workoutsLogRemote.Create();
                            }
                        }
                    }

                }

                // The POST is skipped when nothing changed locally.
                if (workoutsLogs.Count > 0)
                {
                    JArray workoutsLogsJSON = JArray.FromObject(workoutsLogs);
                    await CloudController.CloudRequest<System.Net.HttpStatusCode>(Globals.ApiUrl + "WorkoutsLogs/Multiple", System.Net.Http.HttpMethod.Post, workoutsLogsJSON.ToString());
                }

                return true;

            }
            catch (Exception exc)
            {
                Globals.ManageException(exc);
                return false;
            }
        }

        /// <summary>
        /// Bulk load: inserts every remote row per subject in one transaction per subject, without
        /// SyncRemote's duplicate check or Updatedate stamp. InsertAllAsync throws on an existing
        /// primary key, which ends the loop and returns false.
        /// </summary>
        public static async Task<bool> InitRemote(DateTime lastSync)
        {
            try
            {
                SQLiteAsyncConnection connection = await GetConnection();
                List<IxreLio.Models.Subjectslog> subjectsLogs = await IxreLio.Models.Subjectslog.GetAll();

                foreach (IxreLio.Models.Subjectslog subjectsLog in subjectsLogs)
                {
                    List<WorkoutsLog> workoutsLogsRemote = await GetBySubjectsLogIdRemote(subjectsLog.Id2, lastSync);

                    if (workoutsLogsRemote != null)
                    {
                        await connection.InsertAllAsync(workoutsLogsRemote, true);
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                Globals.ManageException(exc);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Saves one MeasuresLog per measure id, holding the rounded means of its Value1 and Value2
        /// values and stamped with StartDate. Example: values 70, 72, 77 give 73. Throws if
        /// MeasuresLogs is null.
        /// </summary>
        internal async Task CreateManualMeasuresLogs()
        {
            // Groups MeasuresLogs by MeasuresId so each measure gets one averaged record.
            Dictionary<byte, List<MeasuresLog>> mapMeasuresLogs = new Dictionary<byte, List<MeasuresLog>>();

            foreach (MeasuresLog measuresLog in MeasuresLogs)
            {
                if (!mapMeasuresLogs.ContainsKey(measuresLog.MeasuresId))
                {
                    mapMeasuresLogs.Add(measuresLog.MeasuresId, new List<MeasuresLog>());
                }

                mapMeasuresLogs[measuresLog.MeasuresId].Add(measuresLog);
            }

            // Every group holds at least one entry, so the divisions below never divide by zero.
            foreach (byte measureId in mapMeasuresLogs.Keys)
            {
                double measureValuesSum = 0;
                double measureValues2Sum = 0;
                foreach (MeasuresLog measuresLog in mapMeasuresLogs[measureId])
                {
                    measureValuesSum = measureValuesSum + measuresLog.Value1;
                    measureValues2Sum = measureValues2Sum + measuresLog.Value2;
                }

                // Linked to this workout through WorkoutsLogId and timed at StartDate, whatever
                // timestamps the samples carried.
                MeasuresLog finalMeasure = new MeasuresLog
                {
                    TimeStampId = this.StartDate,
                    SubjectslogId2 = this.SubjectslogId2,
                    WorkoutsLogId = this.Id,
                    MeasuresId = measureId,
                    Value1 = MeasuresLog.RoundValue(measureId, measureValuesSum / mapMeasuresLogs[measureId].Count),
                    Value2 = MeasuresLog.RoundValue(measureId, measureValues2Sum / mapMeasuresLogs[measureId].Count),
                };

                // Each record is saved separately, so a failure midway leaves the earlier measures
                // stored.
                await finalMeasure.Create();
            }
        }
    }
}
