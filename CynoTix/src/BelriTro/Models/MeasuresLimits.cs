/*
 * Stores per-subject, per-workout, per-measure minimum and maximum limits in a local SQLite table
 * through the base model, and derives display ranges, steps, ticks and precision from MeasuresId.
 * Basal limits use workout 0 and are seeded from a fixed template when a subject has fewer basal
 * rows than the template. SyncRemote first pulls each subject's limits from the API, where the
 * newer Updatedate wins, then posts every local row back. Create and Update stamp Updatedate with
 * the current UTC time, while CreateUpdated and UpdateUpdated write without restamping, which is
 * what the sync path uses.
 */
using Newtonsoft.Json.Linq;
using IxreLio.Models;
using SQLite;
using CynoTix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using CynoTix.Services.Database;
using CynoTix.Services.AppConfig;
using BelriTro.Services.Cloud;

namespace BelriTro.Models
{
    //To simplify Measures API access
    [Table("MeasuresLimits")]
    public class MeasuresLimits : Base.BaseModelBle
    {
        public MeasureConfig measureConfig;
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public Guid SubjectslogId2 { get; set; } 
        public byte WorkoutsId { get; set; } 
        public byte MeasuresId { get; set; } 
        public double MinValue { get; set; } 
        public double MaxValue { get; set; }
        /// <summary>
        /// Compared against remote rows in SyncRemote and against the cutoff in FindToSync.
        /// </summary>
        public DateTime Updatedate { get; set; } //Utc
        [Ignore]
        public int RangeMaxValue => GetRangeValue(true); 
        [Ignore]
        public int RangeMinValue => GetRangeValue(); 
        [Ignore]
        public double StepFrequency => GetStepFrequency();
        [Ignore]
        public double TickFrequency => GetTickFrequency();

        [Ignore]
        public int TooltipPrecision => GetTooltipPrecision();

        /// <summary>
        /// Joins the three identifying fields with "~"; for workout 0 and measure 4 the key ends in
        /// "~0~4".
        /// </summary>
        public string getMatchKey() => SubjectslogId2.ToString() + "~" + WorkoutsId.ToString() + "~" + MeasuresId.ToString();
        

        /// <summary>
        /// Workout 0 is the basal set; the result maps each MeasuresId to {MinValue, MaxValue}, and
        /// a repeated MeasuresId keeps the last row read.
        /// </summary>
        public static async Task<Dictionary<short, double[]>> GetBasalRangeValues(Subjectslog subjectslog) {
            var basalRangeValues = new Dictionary<short, double[]>();
            List<MeasuresLimits> measures = await GetAllByWorkoutId(0,subjectslog);
           foreach (var item in measures)
                basalRangeValues[(short)item.MeasuresId] = new double[] { item.MinValue, item.MaxValue };
            return basalRangeValues;
        }

        public static MeasuresLimits GetDefaultHRSubjectsLogWorkoutsMeasuresSettings(Subjectslog subjectslog)
        {
            // Age defaults to 40 without a birthdate and otherwise is a plain year difference, so
            // MaxValue is 160 by default and 170 for a computed age of 30.
            int age = 40;
            if (subjectslog.Birthdate != null)
                age = DateTime.Now.Year - ((DateTime)subjectslog.Birthdate).Year;

            return (new MeasuresLimits() { MeasuresId = 4, MaxValue = (200 - age), MinValue = 50 });
        }

        /// <summary>
        /// Builds seven new instances on every call, so callers may set subject and workout fields
        /// on them without touching other lists.
        /// </summary>
        public static List<MeasuresLimits> GetWorkoutMeasuresSettingsTemplate(Subjectslog subjectslog)
        {
            return new List<MeasuresLimits>() {
                GetDefaultHRSubjectsLogWorkoutsMeasuresSettings(subjectslog),
                new MeasuresLimits() { MeasuresId = 10, MaxValue = 130, MinValue = 100 }, //BloodPressure:Systolic
                new MeasuresLimits() { MeasuresId = 11, MaxValue = 90, MinValue = 60 }, //BloodPressure:Diastolic
                new MeasuresLimits() { MeasuresId = 12, MaxValue = 37.5, MinValue = 35.5 }, //Temperature
                new MeasuresLimits() { MeasuresId = 17, MaxValue = 100, MinValue = 85 }, //SPO2
                new MeasuresLimits() { MeasuresId = 52, MaxValue = 19, MinValue = 9 }, //Breathing
                new MeasuresLimits() { MeasuresId = 55, MaxValue = 190, MinValue = 140 }, //ECG
                };
        }
        /// <summary>
        /// Slider step is 1 for every measure except 12, which moves in 0.1 steps.
        /// </summary>
        double GetStepFrequency()
        {
            double res = 1;
            switch (MeasuresId)
            {
                case 12:
                res = 0.1;
                break;
            }
            return res;
        }
        /// <summary>
        /// Tick spacing is 10 by default, 0.5 for measure 12 and 5 for measure 17.
        /// </summary>
        double GetTickFrequency()
        {
            double res = 10;
            switch (MeasuresId)
            {
                case 12:
                    res = 0.5;
                break;
                case 17:
                    res = 5.0;
                    break;
            }
            return res;
        }
        /// <summary>
        /// Number of decimals shown in the tooltip: one for measure 12, none otherwise.
        /// </summary>
        int GetTooltipPrecision()
        {
            int res = 0;
            switch (MeasuresId)
            {
                case 12:
                    res = 1;
                    break;
            }
            return res;
        }
        /// <summary>
        /// Index 0 holds the range minimum and index 1 the maximum; a MeasuresId with no case falls
        /// back to the range 0 to 1.
        /// </summary>
        int GetRangeValue(bool isMaxValue = false)
        {
            int[] valueInitMinMax = new int[] {0 , 1};

            switch (MeasuresId)
            {
                case 4://HeartRate
                    valueInitMinMax[0] = 40;
                    valueInitMinMax[1] = 220;
                    break;
                case 10:
                    valueInitMinMax[0] = 80;
                    valueInitMinMax[1] = 220;
                    break;
                case 11:
                    valueInitMinMax[0] = 50;
                    valueInitMinMax[1] = 120;
                    break;
                case 12://Temperature
                    valueInitMinMax[0] = 35;
                    valueInitMinMax[1] = 42;
                    break;
                case 17://Oxygen
                    valueInitMinMax[0] = 70;
                    valueInitMinMax[1] = 100;
                    break;
                case 52://Breathing
                    valueInitMinMax[0] = 0;
                    valueInitMinMax[1] = 20;
                    break;
                case 55://ECG
                    valueInitMinMax[0] = 80;
                    valueInitMinMax[1] = 250;
                    break;

            }
            return isMaxValue ?
                valueInitMinMax[1] :
                valueInitMinMax[0];
        }
        /// <summary>
        /// Creates the MeasuresLimits table if it is missing, so it must run before the queries
        /// below.
        /// </summary>
        public static async Task InitData()
        {
            var conn = await GetConnection();
            await conn.CreateTableAsync<MeasuresLimits>();
        }
        public override async Task Create() {
            Updatedate = DateTime.UtcNow;
            await base.Create();
        }
        /// <summary>
        /// Keeps the existing Updatedate, which lets SyncRemote store a remote row with the remote
        /// timestamp.
        /// </summary>
        public async Task CreateUpdated() {
            await base.Create();
        }
        public override async Task Update()
        {
            Updatedate = DateTime.UtcNow;
            await base.Update();
        }
        /// <summary>
        /// Writes the row without restamping Updatedate.
        /// </summary>
        public async Task UpdateUpdated()
        {
            await base.Update();
        }
        public static async Task InitBasalWorkoutsMeasuresSettings(Subjectslog subjectslog)
        {
            var localSettings = await GetAllByWorkoutId(0, subjectslog);
            var template = GetWorkoutMeasuresSettingsTemplate(subjectslog);
            // Seeding runs only when the basal row count is below the template's seven; each
            // template entry whose MeasuresId has no basal row gets the subject's Id2 and workout
            // 0 and is created.
            if (localSettings == null || localSettings.Count < template.Count)
            {
                //This measures need to be added
                foreach (MeasuresLimits workoutsMeasuresSettings in template)
                {
                    var ws = localSettings?.FirstOrDefault(item => item.MeasuresId == workoutsMeasuresSettings.MeasuresId);
                    if (ws == null)
                    {
                        workoutsMeasuresSettings.SubjectslogId2 = subjectslog.Id2;
                        workoutsMeasuresSettings.WorkoutsId = 0;
                        await workoutsMeasuresSettings.Create();
                    }
                }
            }
        }
        
        //Get to/from local conn or api sync 
        public static async Task<List<MeasuresLimits>> GetAll()
        { //To Upload to api
            var conn = await GetConnection();
            return await conn.Table<MeasuresLimits>().ToListAsync();
        }
        public static async Task<List<MeasuresLimits>> GetAllByWorkoutId(byte workoutsId, Subjectslog subjectslog)
        {
            // Volatile subject logs are read from the API and filtered by workout on the client;
            // if the API returns null, the null-conditional makes the result null. Other subject
            // logs are queried locally by workout and subject.
            return subjectslog.IsVolatile ? (await GetBySubjectsLogIdRemote(subjectslog.Id2))?.Where(x => x.WorkoutsId == workoutsId).ToList() :
            await (await GetConnection()).Table<MeasuresLimits>()
                  .Where(x => x.WorkoutsId == workoutsId && x.SubjectslogId2 == subjectslog.Id2)
                  .ToListAsync();
        }
        /// <summary>
        /// The subject, workout and measure triple identifies a row; the method returns null when
        /// nothing matches and the first match when several do.
        /// </summary>
        public static async Task<MeasuresLimits> FindUnique(Guid subjectslogId2, byte workoutsId, byte measureId)
        {
            return await (await GetConnection()).Table<MeasuresLimits>()
                  .Where(x => x.SubjectslogId2 == subjectslogId2 && x.WorkoutsId == workoutsId && x.MeasuresId == measureId)
                  .FirstOrDefaultAsync();
        }
        /// <summary>
        /// Uses a strict comparison, so a row stamped exactly at lastSync is not returned.
        /// </summary>
        public static async Task<List<MeasuresLimits>> FindToSync(DateTime lastSync)
        {
            return await (await GetConnection()).Table<MeasuresLimits>()
                  .Where(x => x.Updatedate > lastSync)
                  .ToListAsync();
        }
        public static async Task<List<MeasuresLimits>> GetBySubjectsLogIdRemote(Guid subjectslogId2)
        {
            // Performs a GET request for all limits of one subject log; the result may be null.
            return await CloudController.CloudRequest<List<MeasuresLimits>>(
                    Globals.ApiUrl + "MeasuresLimits/Multiple?subjectslogId2=" + subjectslogId2,
                    HttpMethod.Get);
        }
        /// <summary>
        /// Returns false after passing any exception to ManageException; limits already merged
        /// before the failure stay written locally.
        /// </summary>
        public static async Task<bool> SyncRemote(string sourceSubjectslogid = null, bool notificateDb = false)
        {
            
            try
            {
                List<Subjectslog> listSubjectsLog = await Subjectslog.GetAll();
                foreach (Subjectslog subjectslog in listSubjectsLog)
                {
                    // A null response for a subject skips the merge for that subject only.
                    List<MeasuresLimits> listMeasureLimitsRemote = await GetBySubjectsLogIdRemote(subjectslog.Id2);
                    if (listMeasureLimitsRemote != null)
                    {
                        foreach (MeasuresLimits measureLimitsRemote in listMeasureLimitsRemote)
                        {
                            MeasuresLimits measureLimitsLocal = await MeasuresLimits.FindUnique(measureLimitsRemote.SubjectslogId2, measureLimitsRemote.WorkoutsId, measureLimitsRemote.MeasuresId);
                            if (measureLimitsLocal != null)
                            {
                                //Update if remote is newer
                                if (measureLimitsLocal.Updatedate < measureLimitsRemote.Updatedate)
                                {
                                    measureLimitsLocal.MinValue = measureLimitsRemote.MinValue;
                                    measureLimitsLocal.MaxValue = measureLimitsRemote.MaxValue;
                                    // The row is saved without restamping, so it is not stamped
                                    // with the current time.
                                    await measureLimitsLocal.UpdateUpdated();
                                }
                            }
                            else
                            {
                                //There is no match locally, must be created
                                await measureLimitsRemote.CreateUpdated();
                            }
                        }
                    }
                }
                
                //To Upload to api
                var dbMeasuresLimits = await GetAll();
                // Posts all local rows for every subject as one JSON array, and only if at least
                // one exists; when a source id is given it is appended as the notificationSource
                // query parameter.
                if (dbMeasuresLimits.Count > 0)
                    await CloudController.CloudRequest<HttpStatusCode>(Globals.ApiUrl + "MeasuresLimits/Multiple" + (sourceSubjectslogid != null ? "?notificationSource=" + sourceSubjectslogid : ""), HttpMethod.Post, JArray.FromObject(dbMeasuresLimits).ToString());

                // Raises MeasuresLimitsUpdated only when the caller asks for it, and only after
                // the pull and the upload have both finished without an exception.
                if (notificateDb)
                    Globals.Db.NotificateDbEvent(DbEventType.MeasuresLimitsUpdated);
            }
            catch (System.Exception ex)
            {
                Globals.ManageException(ex);
                return false;
            }
            return true;
        }
    }

}
