/*
 * Stores device-sourced workouts, measures, device logs, proximities and limits in a local SQLite
 * database, and brings that data in from a remote source. SaveDeviceWorkoutsLogs first loads the
 * subject's basal ranges into _rangeValues, then saves measures and then workouts. Measures
 * already stored under the same device, subject, measure id and timestamp are skipped. Saving
 * measures may add derived rows, turn cumulative counters into increments for devices 10 and 11,
 * compute calories for devices 12 to 14, and raise over-range events. InitRemote (a full pull) and
 * SyncRemote (an incremental pull) are guarded by the shared Syncing flag and report progress
 * through BLE events.
 */
using BelriTro;
using BelriTro.Models;
using BelriTro.Services.Database;
using IxreLio.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace BelriTro.Services.Bluetooth
{
    /// <summary>
    /// Table creation, truncation and connections come from BaseDbController through _connection,
    /// TableExists, Truncate and GetConnection.
    /// </summary>
    class BleDatabase : BaseDbController
    {

        /// <summary>
        /// True only while InitRemote or SyncRemote is running; both reset it on success and in
        /// their catch, and a call made while it is true returns false without doing anything.
        /// </summary>
        public bool Syncing = false;

        /// <summary>
        /// Basal range per measure id for the current subject; SaveDeviceWorkoutsLogs must fill it
        /// before CheckOverRangeMeasure reads it.
        /// </summary>
        private Dictionary<short, double[]> _rangeValues;
        /// <summary>
        /// Holds the latest over-range measure per measure id for one SaveMeasuresLogsData call; it
        /// is recreated at the start of each non-empty batch, so events from earlier batches are
        /// not sent again.
        /// </summary>
        private Dictionary<short, MeasuresLog> _overRangeMeasures;

        protected override string DbName => "dbble37021.sqlite3";

        protected override async Task InitDb()
        {
            try
            {
                // Tables are created only when MeasuresLimits is missing, so a table added to this
                // list is not created in a database that already has MeasuresLimits.
                if (!await TableExists("MeasuresLimits"))
                {
                    await _connection.CreateTableAsync<WorkoutsLog>();
                    await _connection.CreateTableAsync<MeasuresLog>();
                    await _connection.CreateTableAsync<DevicesLog>();
                    await _connection.CreateTableAsync<DevicesLogDevicesActions>();
                    await _connection.CreateTableAsync<BelriTro.Models.Devices>();

                    await _connection.CreateTableAsync<MeasuresLimits>();
                    await _connection.CreateTableAsync<ProximitiesLog>();
                }

                // Runs on every initialization, not only after creation, so rows whose Value1 is 0
                // are purged at each start.
                await _connection.ExecuteAsync("DELETE FROM MeasuresLog WHERE Value1 = 0");

            }
            catch (Exception ex)
            {
                // The error is reported and the tables are emptied before the exception reaches
                // the caller.
                Globals.ManageException(ex);
                await ResetDb();
                throw ex;
            }
        }

        protected override async Task ResetDb()
        {
            // A single try covers the whole sequence: the first Truncate that throws stops the
            // rest, and the error is only reported, not rethrown.
            try
            {
                await Truncate("WorkoutsLog");
                await Truncate("MeasuresLog");
                await Truncate("DevicesLog");
                await Truncate("MeasuresSchedules");
                await Truncate("DevicesLogDevicesActions");
                await Truncate("Devices");
                await Truncate("MeasuresLimits");
                await Truncate("ProximitiesLogs");
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }


        /// <summary>
        /// Elimina i dati delle misure e dei workouts
        /// </summary>
        /// <returns></returns>
        public async Task ResetDbMeasures()
        {
            // Besides emptying both tables, lastSyncWOTimestamp is set back to Globals.FIRST_TICK;
            // the same value is passed as the default, so an absent entry ends up with it too.
            await Truncate("WorkoutsLog");
            await Truncate("MeasuresLog");

            Config config = await Config.FindByNameOrDefault("lastSyncWOTimestamp", Globals.FIRST_TICK.ToString());
            config.Value = Globals.FIRST_TICK.ToString();
            await config.Update();
        }


        /// <summary>
        /// salva i dati delle misure e del workout su db locale
        /// </summary>
        /// <param name="syncData"></param>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public async Task SaveDeviceWorkoutsLogs(APDeviceWorkoutsMeasures syncData, Guid deviceId)
        {
            // deviceId must be a key of Globals.Ble.DevicesLogMap; any exception here, including a
            // missing key, is only reported, and nothing after the failing step is saved.
            try
            {
                _rangeValues = await MeasuresLimits.GetBasalRangeValues(Globals.Ble.DevicesLogMap[deviceId].CurrentSubjectslog);

                await SaveMeasuresLogsData(Globals.Ble.DevicesLogMap[deviceId], syncData.MeasuresLogs);
                await SaveWorkoutsLogsData(Globals.Ble.DevicesLogMap[deviceId], syncData.WorkoutsLogs);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }


        #region workoutsLog

        /// <summary>
        /// Salva su db i  workoutsLog non conosciuti
        /// </summary>
        /// <param name="workoutsLogs"></param>
        /// <returns></returns>
        private async Task SaveWorkoutsLogsData(DevicesLog devicesLog, List<WorkoutsLog> workoutsLogs)
        {
            // A workout is created only if its device log has no stored workout with the same
            // StartDate. Its proximities are passed on either way, with a flag saying whether the
            // workout was already known.
            foreach (WorkoutsLog wl in workoutsLogs)
            {
                WorkoutsLog workoutLog = await WorkoutsLog.GetByStartTime(devicesLog.Id, wl.StartDate);
                if (workoutLog == null)
                {
                    await wl.Create();
                }

                // A log already known comes again from its start on: only its contacts after the
                // last stored one are new.
                ProximitiesLog lastProximity = (await ProximitiesLog.GetAll(1)).FirstOrDefault();
                // The cut-off is the TimestampIn of the first row from ProximitiesLog.GetAll(1),
                // or DateTime.MinValue when there is none; a null CurrentProximitiesLogs passes
                // null instead of a list.
                await Globals.Db.SaveWorkoutsLogsProximitiesLogs(workoutLog != null, wl.CurrentProximitiesLogs?.Values.ToList(), lastProximity?.TimestampIn ?? DateTime.MinValue);
            }
        }

        #endregion workoutsLog


        #region measuresLog

        /// <summary>
        /// Only measures whose id has a basal range are checked; CheckOverRange sets OverRange, and
        /// an over-range measure replaces any earlier one with the same id, so the last one in
        /// input order wins.
        /// </summary>
        private void CheckOverRangeMeasure(MeasuresLog measure)
        {
            if (_rangeValues.ContainsKey(measure.MeasuresId))
            {
                measure.CheckOverRange(_rangeValues);
                if (measure.OverRange)
                {
                    if (_overRangeMeasures.ContainsKey(measure.MeasuresId))
                    {
                        _overRangeMeasures[measure.MeasuresId] = measure;
                    }
                    else
                    {
                        _overRangeMeasures.Add(measure.MeasuresId, measure);
                    }
                }
            }
        }

        /// <summary>
        /// New measures are collected, extended with derived rows and inserted in one
        /// InsertAllAsync call, and over-range events follow the insert. Duplicates are checked
        /// against the database only, so two equal rows in the same batch are both kept.
        /// </summary>
        private async Task SaveMeasuresLogsData(DevicesLog devicesLog, List<MeasuresLog> measures)
        {
            Random rand = new Random();

            List<MeasuresLog> addMeasures = new List<MeasuresLog>();

            // A null or empty list returns before _overRangeMeasures is recreated, so no events
            // are sent.
            if (measures == null || measures.Count == 0)
            {
                return;
            }

            // Must be created before the loop, because CheckOverRangeMeasure writes into it.
            _overRangeMeasures = new Dictionary<short, MeasuresLog>();

            foreach (MeasuresLog measure in measures)
            {
                MeasuresLog measureLog = await MeasuresLog.GetByDeviceSubjectMeasureTimestamp(measure.DevicesId, measure.SubjectslogId2, measure.MeasuresId, measure.TimeStampId);
                if (measureLog == null)
                {
                    CheckOverRangeMeasure(measure);
                    if (measure.OverRange)
                    {
                        if (_overRangeMeasures.ContainsKey(measure.MeasuresId))
                        {
                            _overRangeMeasures[measure.MeasuresId] = measure;
                        }
                        else
                        {
                            _overRangeMeasures.Add(measure.MeasuresId, measure);
                        }
                    }

                    measure.Updatedate = DateTime.UtcNow;
                    addMeasures.Add(measure);
                    // For device 10, each new id-4 measure adds two rows with its timestamp. Id 12
                    // gets Value1 = floor(364 + r*5)/10 with r in [0,1), so 36.4 to 36.8 in steps
                    // of 0.1. Id 17 gets round(97 + r*2), so 97, 98 or 99.
                    if (devicesLog.DevicesId == 10)
                    {
                        if (measure.MeasuresId == 4)
                        {
                            addMeasures.Add(new MeasuresLog
                            {
                                WorkoutsLogId = measure.WorkoutsLogId,
                                SubjectslogId2 = measure.SubjectslogId2,
                                DevicesId = measure.DevicesId,
                                MeasuresId = 12,
                                TimeStampId = measure.TimeStampId,
                                Value1 = Math.Floor(364 + rand.NextDouble() * 5) / 10,
                                Updatedate = DateTime.UtcNow
                            });

                            addMeasures.Add(new MeasuresLog
                            {
                                WorkoutsLogId = measure.WorkoutsLogId,
                                SubjectslogId2 = measure.SubjectslogId2,
                                DevicesId = measure.DevicesId,
                                MeasuresId = 17,
                                TimeStampId = measure.TimeStampId,
                                Value1 = Math.Round(97 + rand.NextDouble() * 2),
                                Updatedate = DateTime.UtcNow
                            });
                        }
                    }

                    // For devices 10, 12, 13 and 14, each new id-4 measure also adds an id-52 row
                    // with Value1 = floor(140 + r*40)/10, from 14.0 to 17.9.
                    if (devicesLog.DevicesId == 10 || devicesLog.DevicesId == 12 || devicesLog.DevicesId == 13 || devicesLog.DevicesId == 14)
                    {
                        if (measure.MeasuresId == 4)
                        {
                            addMeasures.Add(new MeasuresLog
                            {
                                WorkoutsLogId = measure.WorkoutsLogId,
                                SubjectslogId2 = measure.SubjectslogId2,
                                DevicesId = measure.DevicesId,
                                MeasuresId = 52,
                                TimeStampId = measure.TimeStampId,
                                Value1 = Math.Floor(140 + rand.NextDouble() * 40) / 10,
                                Updatedate = DateTime.UtcNow
                            });
                        }
                    }

                }
            }

            if (addMeasures.Count > 0)
            {
                SQLiteAsyncConnection connection = await GetConnection();

                // For devices 10 and 11 the rows pass through FixStepsCaloriesDelta, which may
                // change ids 1 and 2 or drop them; other devices insert the list unchanged.
                if (devicesLog.DevicesId == 10 || devicesLog.DevicesId == 11)
                {
                    List<MeasuresLog> addMeasuresFixed = await FixStepsCaloriesDelta(devicesLog, addMeasures);
                    await connection.InsertAllAsync(addMeasuresFixed, true);
                }
                else
                {
                    await connection.InsertAllAsync(addMeasures, true);
                }

                // Calories for devices 12 to 14 are computed from this batch after the insert, and
                // only when AppConfig.Measures has a "calories" entry.
                if (devicesLog.DevicesId == 12 || devicesLog.DevicesId == 13 || devicesLog.DevicesId == 14)
                {
                    if (Globals.AppConfig.Measures.ContainsKey("calories"))
                    {
                        await CalculateCalories(addMeasures, devicesLog);
                    }
                }
            }

            // Sends at most one event per measure id, and only after the rows are stored.
            if (_overRangeMeasures.Count > 0)
            {
                foreach (MeasuresLog m in _overRangeMeasures.Values)
                {
                    await m.NotificateMeasureOverRangeEvent();
                }
            }
        }

        /// <summary>
        /// Needs the subject's weight, decimal age and a reference id-4 value, and returns without
        /// writing if any of them is 0. VO2max = 15 * (205.8 - 0.685*age) / reference; for age 40
        /// and reference 60 this is 15 * 178.4 / 60 = 44.6. It is stored as the day's id-61 row,
        /// and an id-2 calories row is then built for each id-4 measure.
        /// </summary>
        private async Task CalculateCalories(List<MeasuresLog> addMeasures, DevicesLog devicesLog)
        {
            Subjectslog subjectslog = devicesLog.CurrentSubjectslog;

            double? measuresTemp;
            double temp = 0;

            double _userWeigth = subjectslog.GetBioParam<double>("Weight");
            double _userAge = subjectslog.GetAgeInDecimal();

            if (_userWeigth == 0 || _userAge == 0)
            {
                return;
            }

            // Local midnight today converted to UTC, with the end one second before the next
            // midnight, so the window is the local day expressed in UTC.
            DateTime startTime = DateTime.Now.Date.ToUniversalTime();
            DateTime endTime = startTime.AddDays(1).AddSeconds(-1);

            measuresTemp = await MeasuresLog.GetFunctValue(subjectslog.Id2, 4, "MIN", startTime, endTime, 1);
            // The reference is today's stored minimum for the subject; if that is null or 0, it
            // falls back to the lowest id-4 value in this batch.
            if (measuresTemp == null || measuresTemp == 0)
            {
                foreach (var m in addMeasures)
                {
                    if (m.MeasuresId == 4)
                    {
                        // When temp is 0 the first value is taken; after that only smaller values
                        // replace it.
                        if (temp == 0 || m.Value1 < temp)
                        {
                            temp = m.Value1;
                        }
                    }
                }
            }
            else
            {
                temp = measuresTemp.Value;
            }

            if (temp == 0)
            {
                return;
            }

            double vo2max_A = 205.8 - (0.685 * _userAge);
            double vo2Max = 15 * (vo2max_A / temp);

            // An id-61 row already in the window is updated in place; otherwise a new one is
            // created with the current UTC time.
            MeasuresLog fitnessVo2max = await MeasuresLog.GetMeasureLogValue(61, startTime, endTime);
            if (fitnessVo2max == null)
            {
                fitnessVo2max = new MeasuresLog
                {
                    DevicesId = devicesLog.Id,
                    SubjectslogId2 = devicesLog.CurrentSubjectslogId2,
                    Value1 = vo2Max,
                    MeasuresId = 61,
                    TimeStampId = DateTime.UtcNow,
                    Updatedate = DateTime.UtcNow
                };

                await fitnessVo2max.Create();
            }
            else
            {
                fitnessVo2max.Value1 = vo2Max;
                fitnessVo2max.TimeStampId = DateTime.Now.ToUniversalTime();
                fitnessVo2max.Updatedate = DateTime.UtcNow;

                await fitnessVo2max.Update();
            }

            List<MeasuresLog> measuresCalories = new List<MeasuresLog>();

            foreach (var m in addMeasures)
            {
                if (m.MeasuresId == 4)
                {
                    double kcal;
                    // Any Gender other than "M" uses the second formula. Example for "M", age 40,
                    // weight 80, vo2Max 44.6 and Value1 120: the sum is 40.68, times 15 is 610.27,
                    // divided by 4.184 is 145.86, divided by 2.5 is 58.34, stored as 58.
                    if ("M".Equals(subjectslog.Gender))
                    {
                        kcal = 15 * (-95.7735 + (0.271 * _userAge) + (0.394 * _userWeigth) + (0.404 * vo2Max) + (0.634 * m.Value1)) / 4.184 / 2.5;
                    }
                    else
                    {
                        kcal = 15 * (-59.3954 + (0.274 * _userAge) + (0.103 * _userWeigth) + (0.38 * vo2Max) + (0.45 * m.Value1)) / 4.184 / 2.5;
                    }

                    // A negative result becomes 1; exactly 0 is kept.
                    if (kcal < 0)
                    {
                        kcal = 1;
                    }

                    measuresCalories.Add(new MeasuresLog
                    {
                        DevicesId = m.DevicesId,
                        WorkoutsLogId = m.WorkoutsLogId,
                        SubjectslogId2 = m.SubjectslogId2,
                        Value1 = Math.Round(kcal),
                        MeasuresId = 2,
                        TimeStampId = m.TimeStampId,
                        Updatedate = DateTime.UtcNow
                    });
                }
            }

            SQLiteAsyncConnection connection = await GetConnection();
            await connection.InsertAllAsync(measuresCalories, true);
        }

        /// <summary>
        /// Turns same-day running totals for ids 1 and 2 into increments, starting from the last
        /// stored row of each id for this device log and subject (FIRST_TICK date and value 0 if
        /// there is none). Rows are processed in timestamp order. A row from a later day is kept
        /// unchanged and starts a new total, and rows from earlier days are dropped. Other ids pass
        /// through unchanged.
        /// </summary>
        private async Task<List<MeasuresLog>> FixStepsCaloriesDelta(DevicesLog devicesLog, List<MeasuresLog> measures)
        {
            // devicesLog.Id must be a key of Globals.Ble.DevicesLogMap, otherwise the lookup
            // throws.
            Guid currentSubLog = Globals.Ble.DevicesLogMap[devicesLog.Id].CurrentSubjectslogId2;

            List<MeasuresLog> measuresSorted = measures.OrderBy(m => m.TimeStampId).ToList();
            List<MeasuresLog> measuresSortedToAdd = new List<MeasuresLog>();

            MeasuresLog lastSteps = await MeasuresLog.GetLastByDeviceMeasure(devicesLog.Id, currentSubLog, 1, false);
            MeasuresLog lastCalories = await MeasuresLog.GetLastByDeviceMeasure(devicesLog.Id, currentSubLog, 2, false);

            Dictionary<Int16, DateTime> lastsMeasureDate = new Dictionary<short, DateTime>();
            Dictionary<Int16, double> lastsMeasureValue = new Dictionary<short, double>();

            lastsMeasureDate.Add(1, lastSteps == null ? new DateTime(Globals.FIRST_TICK).Date : lastSteps.TimeStampId.Date);
            lastsMeasureDate.Add(2, lastCalories == null ? new DateTime(Globals.FIRST_TICK).Date : lastCalories.TimeStampId.Date);

            lastsMeasureValue.Add(1, lastSteps == null ? 0 : lastSteps.Value1);
            lastsMeasureValue.Add(2, lastCalories == null ? 0 : lastCalories.Value1);


            foreach (MeasuresLog m in measuresSorted)
            {
                if (m.MeasuresId == 1 || m.MeasuresId == 2)
                {
                    if (m.TimeStampId.Date > lastsMeasureDate[m.MeasuresId])
                    {
                        measuresSortedToAdd.Add(m);
                        lastsMeasureDate[m.MeasuresId] = m.TimeStampId.Date;
                        lastsMeasureValue[m.MeasuresId] = m.Value1;
                    }
                    else
                    if (m.TimeStampId.Date == lastsMeasureDate[m.MeasuresId])
                    {
                        // With a total of 500: a row of 800 becomes 300 and the total becomes 800;
                        // a second 800 becomes 0 and is dropped; a row of 200 is taken as a
                        // restarted counter, so the total becomes 200 and the row is kept as 200.
                        if (m.Value1 >= lastsMeasureValue[m.MeasuresId])
                        {
                            m.Value1 -= lastsMeasureValue[m.MeasuresId];
                            lastsMeasureValue[m.MeasuresId] += m.Value1;
                        }
                        else
                        {
                            lastsMeasureValue[m.MeasuresId] = m.Value1;
                        }

                        if (m.Value1 > 0)
                        {
                            measuresSortedToAdd.Add(m);
                        }

                    }
                }
                else
                {
                    measuresSortedToAdd.Add(m);
                }
            }
            return measuresSortedToAdd;
        }
        #endregion measuresLog


        /// <summary>
        /// Full pull from FIRST_TICK of limits, workouts and measures, without device logs or
        /// device actions, with progress reported at 0.3 and 0.5.
        /// </summary>
        public async Task<bool> InitRemote(double startProgress = 0)
        {
            try
            {
                Globals.Logger.Info("Start sync init db ble");

                if (Syncing == true)
                {
                    Globals.Logger.Info("Already syncing init");
                    return false;
                }

                // With no internet, RemoteSyncEnd is sent rather than an error, and
                // RemoteSyncStart is never sent.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Globals.Ble.SendBleEvent(BleEventType.RemoteSyncEnd);
                    Globals.Logger.Info("No internet");
                    return false;
                }
                Syncing = true;
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncStart);

                DateTime lastSync = new DateTime(Globals.FIRST_TICK);

                await MeasuresLimits.SyncRemote(null, false);

                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.3);



                await WorkoutsLog.InitRemote(lastSync);
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.5);
                await MeasuresLog.InitRemote(lastSync);


                // Syncing is cleared before SetLastSync, so if SetLastSync throws, the catch still
                // sends RemoteSyncError after all data was pulled.
                Syncing = false;

                await SetLastSync();
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncEnd);
                Globals.Logger.Info("Sync ble db end");

                return true;
            }
            catch (Exception e)
            {
                Syncing = false;
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncError);
                Globals.Logger.Info("Eccezione sync " + e.Message);
                Globals.ManageException(e);
                return false;
            }
        }



        /// <summary>
        /// Incremental pull from the stored last-sync time, in this order: device logs, device
        /// actions, limits, workouts, measures, with progress from 0.1 to 0.9. SetLastSync is
        /// reached only when every step succeeds, so after a failure the stored time is unchanged
        /// for the next run.
        /// </summary>
        public async Task<bool> SyncRemote(double startProgress = 0)
        {
            try
            {
                Globals.Logger.Info("Start sync db ble");

                if (Syncing == true)
                {
                    Globals.Logger.Info("Already syncing");
                    return false;
                }

                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    Globals.Ble.SendBleEvent(BleEventType.RemoteSyncEnd);
                    Globals.Logger.Info("No internet");
                    return false;
                }
                Syncing = true;
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncStart);

                DateTime lastSync = await GetLastSync();

                Globals.Logger.Info("Last sync = " + lastSync.ToString("s"));
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.1);


                await DevicesLog.SyncRemote(lastSync);

                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.3);
                await DevicesLogDevicesActions.SyncRemote();


                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.5);
                await MeasuresLimits.SyncRemote(null, false);

                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.7);
                await WorkoutsLog.SyncRemote(lastSync);

                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncProgress, null, null, 0.9);
                await MeasuresLog.SyncRemote(lastSync);



                Syncing = false;

                await SetLastSync();
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncEnd);
                Globals.Logger.Info("Sync ble db end");
                return true;
            }
            catch (Exception e)
            {
                Syncing = false;
                Globals.Ble.SendBleEvent(BleEventType.RemoteSyncError);
                Globals.Logger.Info("Eccezione sync " + e.Message);
                Globals.ManageException(e);
                return false;
            }
        }
    }

}
