using BelriTro.Models.Base;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Cloud;
using CynoTix.assets.resources;
using CynoTix.Services.AppConfig;
using IxreLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    /// <summary>
    /// One reading of one measure (MeasuresId, see Measure) for a subject, stored in the
    /// MeasuresLog table of the BLE database. Value1 holds the reading; Value2 the second value of
    /// a pair (diastolic for blood pressure, longitude for a position). Times are UTC.
    /// On the wire the values also travel as the JSON string ValuePayload (a
    /// MeasureLogValuePayload); WriteJsonFields fills it and ReadJsonFields reads it back.
    /// </summary>
    [Table("MeasuresLog")]
    public class MeasuresLog : BaseModelBle
    {
        /// <summary>
        /// Source values for the byte Source column.
        /// </summary>
        public static class SourceType
        {
            public const byte Manual = (byte)BelriTro.Models.Source.Manual;
        }

        /// <summary>
        /// Local row id; it stays on this phone, so it is not serialized.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [JsonIgnore]
        public int Id { get; set; }
        public Guid? DevicesId { get; set; }
        public Guid SubjectslogId2 { get; set; }
        public Guid? WorkoutsLogId { get; set; }
        public byte MeasuresId { get; set; }
        public DateTime TimeStampId { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public byte Source { get; set; }
        public short AlgorithmsId { get; set; }
        public bool OverRange { get; set; }
        public DateTime Updatedate { get; set; } //Utc

        /// <summary>
        /// The limits the reading was found outside of, set by the over-range checks.
        /// </summary>
        [Ignore]
        public double[] OverRangeLimits { get; set; }

        /// <summary>
        /// JSON form of the values (MeasureLogValuePayload) as it travels to and from the server.
        /// </summary>
        [Ignore]
        public string ValuePayload { get; set; }

        /// <summary>
        /// Short name of the measure (the MeasureConfig prefix, e.g. HR), or its id when the
        /// measure has no config entry.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string MeasuresIdAcronim => GetMeasureConfig(MeasuresId)?.Prefix ?? MeasuresId.ToString();

        private static MeasureConfig GetMeasureConfig(byte measureId)
        {
            return MeasureConfig.MeasuresConfig.Values.FirstOrDefault(mc => mc.Id == measureId);
        }

        #region JSON FIELDS

        public void WriteJsonFields()
        {
            ValuePayload = JObject.FromObject(new MeasureLogValuePayload
            {
                AlgorithmsId = AlgorithmsId,
                Value1 = Value1,
                Value2 = Value2,
                Source = Source,
                OverRange = OverRange,
                OverRangeLimits = OverRangeLimits
            }).ToString(Formatting.None);
        }

        /// <summary>
        /// An empty ValuePayload leaves the values as they were deserialized.
        /// </summary>
        public void ReadJsonFields()
        {
            if (string.IsNullOrEmpty(ValuePayload)) return;

            MeasureLogValuePayload payload = JObject.Parse(ValuePayload).ToObject<MeasureLogValuePayload>();
            AlgorithmsId = payload.AlgorithmsId;
            Value1 = payload.Value1;
            Value2 = payload.Value2;
            Source = payload.Source;
            OverRange = payload.OverRange;
            OverRangeLimits = payload.OverRangeLimits;
        }

        #endregion

        public MeasuresLog Clone()
        {
            return (MeasuresLog)this.MemberwiseClone();
        }

        #region LIMITS

        /// <summary>
        /// Checks the reading against the subject's limits keyed by measure id (as
        /// MeasuresLimits.GetBasalRangeValues gives them). Blood pressure (5) is checked on its
        /// systolic (10) and diastolic (11) limits. A measure with no limits is not over range.
        /// </summary>
        public void CheckOverRange(Dictionary<short, double[]> rangeValues)
        {
            double[] limits;
            if (MeasuresId == (byte)Measure.BloodPressure)
            {
                if (!rangeValues.TryGetValue((byte)Measure.Systolic, out double[] systolic) ||
                    !rangeValues.TryGetValue((byte)Measure.Diastolic, out double[] diastolic))
                {
                    OverRange = false;
                    return;
                }
                limits = new double[] { systolic[0], systolic[1], diastolic[0], diastolic[1] };
            }
            else if (!rangeValues.TryGetValue(MeasuresId, out limits))
            {
                OverRange = false;
                return;
            }

            CheckOverRangeValue(limits);
        }

        /// <summary>
        /// rangeValues holds min and max for Value1, then, when it has four items, min and max for
        /// Value2. A null range or a zero bound means no limit is set, as in MeasuresLogData.
        /// Example: 140 against {100, 130} is over range.
        /// </summary>
        public void CheckOverRangeValue(double[] rangeValues)
        {
            bool overRange = IsOutside(Value1, rangeValues, 0);
            if (rangeValues != null && rangeValues.Length >= 4)
            {
                overRange = overRange || IsOutside(Value2, rangeValues, 2);
            }

            OverRange = overRange;
            OverRangeLimits = overRange ? rangeValues : null;
        }

        private static bool IsOutside(double value, double[] rangeValues, int index)
        {
            if (rangeValues == null || rangeValues[index] == 0 || rangeValues[index + 1] == 0) return false;
            return value < rangeValues[index] || value > rangeValues[index + 1];
        }

        /// <summary>
        /// Lowest plausible reading of a measure: the bottom of the MeasuresLimits range for it.
        /// Blood pressure (5) uses the systolic range. Measures without a range are not limited.
        /// </summary>
        public static double MeasureMinLimit(byte measureId) => MeasurePlausibleRange(measureId)[0];

        public static double MeasureMaxLimit(byte measureId) => MeasurePlausibleRange(measureId)[1];

        private static double[] MeasurePlausibleRange(byte measureId)
        {
            MeasuresLimits limits = new MeasuresLimits
            {
                MeasuresId = measureId == (byte)Measure.BloodPressure ? (byte)Measure.Systolic : measureId
            };

            // MeasuresLimits gives 0 to 1 for a measure it has no range for.
            if (limits.RangeMinValue == 0 && limits.RangeMaxValue == 1)
            {
                return new double[] { double.MinValue, double.MaxValue };
            }

            return new double[] { limits.RangeMinValue, limits.RangeMaxValue };
        }

        /// <summary>
        /// Rounds to the decimals the measure is shown with (MeasuresLimits.TooltipPrecision): one
        /// for temperature, none for the others. Example: 72.6 bpm gives 73.
        /// </summary>
        public static double RoundValue(byte measureId, double value)
        {
            return Math.Round(value, new MeasuresLimits { MeasuresId = measureId }.TooltipPrecision);
        }

        /// <summary>
        /// Tells the user on this phone that a reading is outside its limits, with a local
        /// notification titled with the measure name.
        /// </summary>
        public async Task NotificateMeasureOverRangeEvent()
        {
            try
            {
                MeasureConfig measureConfig = GetMeasureConfig(MeasuresId);
                string title = measureConfig == null ? MeasuresIdAcronim :
                    (Languages.ResourceManager.GetString("measures_title_" + measureConfig.Key) ?? measureConfig.Key);

                Subjectslog subjectslog = await Subjectslog.FetchById2(SubjectslogId2);
                string value = Value1.ToString() + (Value2 > 0 ? "-" + Value2.ToString() : "") +
                    (measureConfig == null ? "" : " " + measureConfig.Unit);
                string limits = OverRangeLimits == null ? "" : " (" + string.Join(" - ", OverRangeLimits) + ")";

                Globals.ShowLocalNotification(title,
                    (subjectslog == null ? "" : subjectslog.Name1 + " " + subjectslog.Name2 + ": ") + value + limits);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }

        #endregion

        #region STANDARD DB

        /// <summary>
        /// Stamps Updatedate in UTC so FindToSync picks the row up on the next sync.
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

        /// <summary>
        /// Saves a row pulled from the cloud with its own Updatedate, so it is not pushed back.
        /// </summary>
        private async Task CreateUpdated()
        {
            await base.Create();
        }

        /// <summary>
        /// The latest reading of a measure for the subject (and device, when given), at or before
        /// toDate when given. order "ASC" gives the earliest instead.
        /// </summary>
        public static async Task<MeasuresLog> GetLast(Guid subjectslogId2, Guid? devicesId, int measureId, DateTime? toDate = null, string order = null)
        {
            SQLiteAsyncConnection conn = await GetConnection();

            string sql = "SELECT * FROM MeasuresLog WHERE SubjectslogId2 = ? AND MeasuresId = ?";
            List<object> args = new List<object> { subjectslogId2, measureId };
            if (devicesId.HasValue)
            {
                sql += " AND DevicesId = ?";
                args.Add(devicesId.Value);
            }
            if (toDate.HasValue)
            {
                sql += " AND TimeStampId <= ?";
                args.Add(toDate.Value);
            }
            sql += " ORDER BY TimeStampId " + ("ASC".Equals(order) ? "ASC" : "DESC") + " LIMIT 1";

            return (await conn.QueryAsync<MeasuresLog>(sql, args.ToArray())).FirstOrDefault();
        }

        public static async Task<List<MeasuresLog>> GetLast100()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<MeasuresLog>().OrderByDescending(x => x.TimeStampId).Take(100).ToListAsync();
        }

        /// <summary>
        /// Readings of a measure between two UTC times, oldest first. Volatile subjects (patients
        /// followed by a doctor) are read from the cloud, the others from the local table.
        /// </summary>
        public static async Task<List<MeasuresLog>> GetByMeasureDate(int measureId, Subjectslog subjectslog, DateTime startTime, DateTime endTime)
        {
            if (subjectslog.IsVolatile)
            {
                return await GetByMeasureDateRemote(subjectslog.Id2, measureId, startTime, endTime);
            }

            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.QueryAsync<MeasuresLog>(
                "SELECT * FROM MeasuresLog WHERE SubjectslogId2 = ? AND MeasuresId = ? AND TimeStampId >= ? AND TimeStampId <= ? ORDER BY TimeStampId",
                subjectslog.Id2, measureId, startTime, endTime);
        }

        /// <summary>
        /// The latest reading of a measure from one device for the subject; with today set, only
        /// a reading taken since local midnight counts.
        /// </summary>
        public static async Task<MeasuresLog> GetLastByDeviceMeasure(Guid devicesLogId, Guid subjectslogId2, int measureId, bool today = true)
        {
            return await GetLast(subjectslogId2, devicesLogId, measureId) is MeasuresLog last &&
                   (!today || last.TimeStampId >= DateTime.Now.Date.ToUniversalTime()) ? last : null;
        }

        public static async Task<MeasuresLog> GetByDeviceSubjectMeasureTimestamp(Guid? devicesId, Guid subjectslogId2, byte measuresId, DateTime timeStampId)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            if (devicesId.HasValue)
            {
                return (await conn.QueryAsync<MeasuresLog>(
                    "SELECT * FROM MeasuresLog WHERE DevicesId = ? AND SubjectslogId2 = ? AND MeasuresId = ? AND TimeStampId = ? LIMIT 1",
                    devicesId.Value, subjectslogId2, measuresId, timeStampId)).FirstOrDefault();
            }

            return (await conn.QueryAsync<MeasuresLog>(
                "SELECT * FROM MeasuresLog WHERE DevicesId IS NULL AND SubjectslogId2 = ? AND MeasuresId = ? AND TimeStampId = ? LIMIT 1",
                subjectslogId2, measuresId, timeStampId)).FirstOrDefault();
        }

        private static readonly string[] SqlFunctions = { "SUM", "MIN", "MAX", "AVG", "COUNT" };

        /// <summary>
        /// SQL aggregate (SUM, MIN, MAX, AVG or COUNT) of Value1, or Value2 when valueIndex is 2, over
        /// the subject's readings of a measure between two UTC times; null when there are none.
        /// </summary>
        public static async Task<double?> GetFunctValue(Guid subjectslogId2, int measureId, string function, DateTime startTime, DateTime endTime, int valueIndex = 1)
        {
            if (!SqlFunctions.Contains(function)) throw new ArgumentException(function, nameof(function));

            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.ExecuteScalarAsync<double?>(
                "SELECT " + function + "(" + ValueColumn(valueIndex) + ") FROM MeasuresLog WHERE SubjectslogId2 = ? AND MeasuresId = ? AND TimeStampId >= ? AND TimeStampId <= ?",
                subjectslogId2, measureId, startTime, endTime);
        }

        /// <summary>
        /// The reading with the lowest ("MIN") or highest ("MAX") Value1, or Value2 when
        /// valueIndex is 2, among the subject's readings of a measure between two UTC times.
        /// </summary>
        public static async Task<MeasuresLog> GetMeasureLogFunctValue(Guid subjectslogId2, byte measureId, string function, DateTime startTime, DateTime endTime, int valueIndex = 1)
        {
            string direction;
            switch (function)
            {
                case "MIN":
                    direction = "ASC";
                    break;
                case "MAX":
                    direction = "DESC";
                    break;
                default:
                    throw new ArgumentException(function, nameof(function));
            }

            SQLiteAsyncConnection conn = await GetConnection();
            return (await conn.QueryAsync<MeasuresLog>(
                "SELECT * FROM MeasuresLog WHERE SubjectslogId2 = ? AND MeasuresId = ? AND TimeStampId >= ? AND TimeStampId <= ? ORDER BY " + ValueColumn(valueIndex) + " " + direction + " LIMIT 1",
                subjectslogId2, measureId, startTime, endTime)).FirstOrDefault();
        }

        private static string ValueColumn(int valueIndex) => valueIndex == 2 ? "Value2" : "Value1";

        /// <summary>
        /// The latest reading of a measure between two UTC times, whoever it belongs to.
        /// </summary>
        public static async Task<MeasuresLog> GetMeasureLogValue(int measureId, DateTime startTime, DateTime endTime)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return (await conn.QueryAsync<MeasuresLog>(
                "SELECT * FROM MeasuresLog WHERE MeasuresId = ? AND TimeStampId >= ? AND TimeStampId <= ? ORDER BY TimeStampId DESC LIMIT 1",
                measureId, startTime, endTime)).FirstOrDefault();
        }

        /// <summary>
        /// Saves the readings collected during one measuring session: a WorkoutsLog for the
        /// session (source 255, the user's own request, or a remote request) and, per measure,
        /// one row holding the rounded mean of its values, stamped with the session start.
        /// Example: HR 70, 72, 77 give one HR row of 73.
        /// </summary>
        public static async Task CreateManual(Guid subjectslogId2, List<MeasuresLog> measures, byte source)
        {
            if (measures == null || measures.Count == 0) return;

            WorkoutsLog workoutsLog = new WorkoutsLog
            {
                Id = Guid.NewGuid(),
                StartDate = measures.Min(m => m.TimeStampId),
                StopDate = measures.Max(m => m.TimeStampId),
                SubjectslogId2 = subjectslogId2,
                DevicesId = measures[0].DevicesId,
                WorkoutsId = source == DevicesConstants.WORKOUT_USER_FLAG ? DevicesConstants.WORKOUT_TYPE_USERREQUEST : DevicesConstants.WORKOUT_TYPE_DOCREQUEST
            };
            workoutsLog.SetSourceMasked(source);
            await workoutsLog.Create();

            foreach (IGrouping<byte, MeasuresLog> group in measures.GroupBy(m => m.MeasuresId))
            {
                MeasuresLog overRange = group.LastOrDefault(m => m.OverRange);
                MeasuresLog measuresLog = new MeasuresLog
                {
                    WorkoutsLogId = workoutsLog.Id,
                    SubjectslogId2 = subjectslogId2,
                    DevicesId = group.Last().DevicesId,
                    MeasuresId = group.Key,
                    TimeStampId = workoutsLog.StartDate,
                    Value1 = RoundValue(group.Key, group.Average(m => m.Value1)),
                    Value2 = RoundValue(group.Key, group.Average(m => m.Value2)),
                    Source = source,
                    OverRange = overRange != null,
                    OverRangeLimits = overRange?.OverRangeLimits
                };
                await measuresLog.Create();
            }
        }

        #endregion

        #region SYNC

        public static async Task<List<MeasuresLog>> GetBySubjectsLogIdRemote(Guid subjectslogId2, DateTime lastSync)
        {
            // Date in sortable "s" format with no offset.
            List<MeasuresLog> measuresLogs = await CloudController.CloudRequest<List<MeasuresLog>>(Globals.ApiUrl + "MeasuresLog/Multiple?subjectsLogId2=" + subjectslogId2.ToString() + "&lastSync=" + lastSync.ToString("s"), HttpMethod.Get, null);
            measuresLogs?.ForEach(m => m.ReadJsonFields());
            return measuresLogs;
        }

        private static async Task<List<MeasuresLog>> GetByMeasureDateRemote(Guid subjectslogId2, int measureId, DateTime startTime, DateTime endTime)
        {
            List<MeasuresLog> measuresLogs = await CloudController.CloudRequest<List<MeasuresLog>>(Globals.ApiUrl + "MeasuresLog/ByMeasureDate?subjectslogId2=" + subjectslogId2.ToString() +
                "&measuresId=" + measureId.ToString() +
                "&startTime=" + startTime.ToString("s") +
                "&endTime=" + endTime.ToString("s"), HttpMethod.Get, null);
            measuresLogs?.ForEach(m => m.ReadJsonFields());
            return measuresLogs ?? new List<MeasuresLog>();
        }

        /// <summary>
        /// Identity across phones for sync: subject, device, measure and time.
        /// </summary>
        public string getMatchKey()
        {
            return SubjectslogId2.ToString() + "~" + DevicesId?.ToString() + "~" + MeasuresId.ToString() + "~" + TimeStampId.Ticks.ToString();
        }

        public static async Task<List<MeasuresLog>> FindToSync(DateTime lastSync)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<MeasuresLog>().Where(x => x.Updatedate > lastSync).ToListAsync();
        }

        /// <summary>
        /// Pulls remote rows first, then pushes local changes, like WorkoutsLog.SyncRemote. Remote
        /// rows that match a local change or an existing row are skipped, so local edits are kept.
        /// Returns false after any exception.
        /// </summary>
        public static async Task<bool> SyncRemote(DateTime lastSync)
        {
            try
            {
                List<MeasuresLog> measuresLogs = await FindToSync(lastSync);
                HashSet<string> modifiedKeys = new HashSet<string>(measuresLogs.Select(m => m.getMatchKey()));

                List<Subjectslog> subjectsLogs = await Subjectslog.GetAll();

                foreach (Subjectslog subjectsLog in subjectsLogs)
                {
                    List<MeasuresLog> measuresLogsRemote = await GetBySubjectsLogIdRemote(subjectsLog.Id2, lastSync);

                    if (measuresLogsRemote != null)
                    {
                        foreach (MeasuresLog measuresLogRemote in measuresLogsRemote)
                        {
                            if (!modifiedKeys.Contains(measuresLogRemote.getMatchKey()) &&
                                (await GetByDeviceSubjectMeasureTimestamp(measuresLogRemote.DevicesId, measuresLogRemote.SubjectslogId2, measuresLogRemote.MeasuresId, measuresLogRemote.TimeStampId)) == null)
                            {
                                await measuresLogRemote.CreateUpdated();
                            }
                        }
                    }
                }

                // The list found before the pull, so rows created above are not pushed back.
                if (measuresLogs.Count > 0)
                {
                    measuresLogs.ForEach(m => m.WriteJsonFields());
                    JArray measuresLogsJSON = JArray.FromObject(measuresLogs);
                    await CloudController.CloudRequest<HttpStatusCode>(Globals.ApiUrl + "MeasuresLog/Multiple", HttpMethod.Post, measuresLogsJSON.ToString());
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
        /// Bulk load of every subject's remote rows with no duplicate check, like
        /// WorkoutsLog.InitRemote; it runs on a fresh database after login.
        /// </summary>
        public static async Task<bool> InitRemote(DateTime lastSync)
        {
            try
            {
                SQLiteAsyncConnection connection = await GetConnection();
                List<Subjectslog> subjectsLogs = await Subjectslog.GetAll();

                foreach (Subjectslog subjectsLog in subjectsLogs)
                {
                    List<MeasuresLog> measuresLogsRemote = await GetBySubjectsLogIdRemote(subjectsLog.Id2, lastSync);

                    if (measuresLogsRemote != null)
                    {
                        await connection.InsertAllAsync(measuresLogsRemote, true);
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
    }
}
