/*
 * Splits the time between a start and an end into a fixed number of equal intervals and builds one
 * entry per interval holding the sum or the mean of the MeasuresLog readings that fall in it. Each
 * builder gets NumIntervals from the time range name, derives IntervalLength in ticks, indexes
 * every reading by its interval, then walks the intervals in order. That walk fills
 * DataSourceDictionary under a local sortable timestamp key and tracks LastValue and the positive
 * MinValue and MaxValue. RawDataSourceDictionary keeps the readings by their own timestamps.
 */
using BelriTro.DataSources;
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace BelriTro.DataSources
{
    /// <summary>
    /// Datasource containing measures information
    /// </summary>
    public class MeasuresLogsDataSource
    {
        /// <summary>
        /// Dictionary of raw measures indexed by dateTime (DateTime)
        /// </summary>
        public Dictionary<DateTime, Models.MeasuresLog> RawDataSourceDictionary { get; set; }

        /// <summary>
        /// Gives an empty list instead of null when no raw dictionary is set, as after
        /// GetMeasuresEmptyDataSource.
        /// </summary>
        public List<Models.MeasuresLog> RawDataSource => RawDataSourceDictionary == null ? new List<Models.MeasuresLog>() : RawDataSourceDictionary.Values.ToList();

        /// <summary>
        /// Dictionary of measures indexed by dateTime in ISO 8601 format
        /// </summary>
        public Dictionary<string, Models.MeasuresLog> DataSourceDictionary { get; set; }

        public List<Models.MeasuresLog> DataSource => DataSourceDictionary == null ? new List<Models.MeasuresLog>() : DataSourceDictionary.Values.ToList();

        /// <summary>
        /// Drops entries whose Value1 is not above zero, such as the zero placeholders added for
        /// empty intervals.
        /// </summary>
        public List<Models.MeasuresLog> DataSourceNotZero
        {
            get
            {
                if (DataSourceDictionary == null) return new List<Models.MeasuresLog>();
                var listData = DataSourceDictionary.Values.ToList();
                var listNotZero = new List<Models.MeasuresLog>();
                foreach (var item in listData)
                {
                    if (item.Value1 > 0)
                        listNotZero.Add(item);
                }
                return listNotZero;
            }
        }

        /// <summary>
        /// Entry of the latest interval that had a value; stays null if no interval qualifies.
        /// </summary>
        public Models.MeasuresLog LastValue { get; set; }

        /// <summary>
        /// Zero means no value seen yet, so only positive values ever land here or in MaxValue.
        /// </summary>
        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public DateTime MinTime { get; set; }

        public DateTime MaxTime { get; set; }

        public DateTime StartTime { get; set; }

        public int NumIntervals { get; set; }

        public double IntervalLength { get; set; }

        public string MeasureKey { get; private set; }

        public bool AddEmptyValues;

        /// <summary>
        /// Readings 80, 60, 90 leave MinValue 60 and MaxValue 90; nulls and values at or below zero
        /// are ignored.
        /// </summary>
        private void CheckMinMaxValues(double? value)
        {
            if (value != null && (double)value > 0)
            {
                if (MinValue == 0 || value < MinValue)
                    MinValue = (double)value;
                if (value > MaxValue)
                    MaxValue = (double)value;
            }
        }

        /// <summary>
        /// Returns a measures log datasource summing the values of each interval
        /// </summary>
        /// <param name="timeRange">daylight|day|week|month</param>
        public static MeasuresLogsDataSource GetMeasuresSumDataSource(string measureKey, DateTime startTime, DateTime endTime, string timeRange, List<Models.MeasuresLog> values)
        {
            // Fixed at false, so only intervals with a positive sum are added.
            var addEmptyValues = false;
            var dataSource = new MeasuresLogsDataSource
            {
                MeasureKey = measureKey,
                AddEmptyValues = addEmptyValues,
                MinValue = 0,
                MaxValue = 0,
                DataSourceDictionary = new Dictionary<string, Models.MeasuresLog>()
            };

            dataSource.NumIntervals = GetDataSourceNumIntervals(startTime, timeRange);
            // Long division truncates to whole ticks: a 24-hour span with "day" gives
            // 864,000,000,000 / 96 = 9,000,000,000 ticks, 15 minutes. An unknown timeRange gives
            // zero intervals, and this division throws DivideByZeroException.
            dataSource.IntervalLength = (endTime.Ticks - startTime.Ticks) / dataSource.NumIntervals;
            dataSource.RawDataSourceDictionary = GetRawMeasuresDataSourceDictionary(values);
            var dataSourceIndexed = GetIntervalDataSource(startTime, values, false, dataSource.IntervalLength);
            for (int i = 0; i < dataSource.NumIntervals; i++)
            {
                var sum = 0.0;
                if (dataSourceIndexed.ContainsKey(i))
                {
                    foreach (double value in dataSourceIndexed[i])
                    {
                        sum = sum + value;
                    }
                }

                if (addEmptyValues || sum > 0)
                {
                    // Interval start is startTime plus i lengths; the new DateTime has unspecified
                    // kind, which ToLocalTime treats as UTC.
                    var timestamp = new DateTime(startTime.Ticks + (long)(dataSource.IntervalLength * i)).ToLocalTime();
                    var measurelog = new Models.MeasuresLog
                    {
                        TimeStampId = timestamp,
                        Value1 = sum
                    };

                    if (sum > 0)
                    {
                        dataSource.LastValue = measurelog;
                        dataSource.CheckMinMaxValues(sum);
                    }

                    // The "s" key looks like yyyy-MM-ddTHH:mm:ss; if two intervals give the same
                    // local key, the later one replaces the earlier.
                    dataSource.DataSourceDictionary[timestamp.ToString("s")] = measurelog;
                }
            }
            return dataSource;
        }

        /// <summary>
        /// Returns a measures log datasource
        /// </summary>
        /// <param name="timeRange">daylight|day|week|month</param>
        public static MeasuresLogsDataSource GetMeasuresLogDataSource(string measureKey, DateTime startTime, DateTime endTime, string timeRange, bool addEmptyValues, List<Models.MeasuresLog> values, bool useValue2 = false)
        {
            // Averages each interval: readings 70, 80 and 90 give 80, using Value2 when useValue2
            // is set. With addEmptyValues false, empty intervals and means at or below zero are
            // skipped; with it true, empty intervals get Value1 0.
            var dataSource = new MeasuresLogsDataSource
            {
                MeasureKey = measureKey,
                AddEmptyValues = addEmptyValues,
                MinValue = 0,
                MaxValue = 0,
                DataSourceDictionary = new Dictionary<string, Models.MeasuresLog>()
            };

            dataSource.NumIntervals = GetDataSourceNumIntervals(startTime, timeRange);
            dataSource.IntervalLength = (endTime.Ticks - startTime.Ticks) / dataSource.NumIntervals;
            dataSource.RawDataSourceDictionary = GetRawMeasuresDataSourceDictionary(values);
            var dataSourceIndexed = GetIntervalDataSource(startTime, values, useValue2, dataSource.IntervalLength);
            for (int i = 0; i < dataSource.NumIntervals; i++)
            {

                double? value = null;
                if(dataSourceIndexed.ContainsKey(i))
                {
                    var sum = 0.0;
                    foreach (double item in dataSourceIndexed[i])
                    {
                        sum = sum + item;
                    }
                    value = sum / dataSourceIndexed[i].Count;
                }
                if (!addEmptyValues)
                {
                    if (value == null)
                        continue;
                    if (value <= 0) continue;
                }
                var timestamp = new DateTime(startTime.Ticks + (long)(dataSource.IntervalLength * i));
                var measurelog = new Models.MeasuresLog
                {
                    TimeStampId = timestamp.ToLocalTime(),
                    Value1 = value == null ? 0 : (double)value
                };
                // Empty intervals leave LastValue and the min and max alone; a non-positive mean
                // still sets LastValue, but CheckMinMaxValues ignores it.
                if (value != null)
                {
                    dataSource.LastValue = measurelog;
                    dataSource.CheckMinMaxValues(value);
                }
                dataSource.DataSourceDictionary[timestamp.ToLocalTime().ToString("s")] = measurelog;
            }
            return dataSource;
        }

        /// <summary>
        /// Keeps the first reading for each timestamp and drops later ones with the same
        /// TimeStampId instead of throwing.
        /// </summary>
        private static Dictionary<DateTime, Models.MeasuresLog> GetRawMeasuresDataSourceDictionary(List<Models.MeasuresLog> values)
        {
            Dictionary<DateTime, Models.MeasuresLog> rawDataSource = new Dictionary<DateTime, Models.MeasuresLog>();
            foreach (Models.MeasuresLog item in values)
            {
                if (!rawDataSource.ContainsKey(item.TimeStampId))
                    rawDataSource.Add(item.TimeStampId, item);
            }
            return rawDataSource;
        }

        /// <summary>
        /// Gives every interval a zero entry, with no raw data and no MeasureKey; Add throws
        /// ArgumentException if two intervals format to the same local key.
        /// </summary>
        public static MeasuresLogsDataSource GetMeasuresEmptyDataSource(DateTime startTime, DateTime endTime, string timeRange)
        {
            var dataSource = new MeasuresLogsDataSource
            {
                MinValue = 0,
                MaxValue = 0,
                DataSourceDictionary = new Dictionary<string, Models.MeasuresLog>()
            };
            dataSource.NumIntervals = GetDataSourceNumIntervals(startTime, timeRange);
            dataSource.IntervalLength = (endTime.Ticks - startTime.Ticks) / dataSource.NumIntervals;
            dataSource.RawDataSourceDictionary = null;
            for (int i = 0; i < dataSource.NumIntervals; i++)
            {
                var timestamp = new DateTime(startTime.Ticks + (long)(dataSource.IntervalLength * i)).ToLocalTime();
                dataSource.DataSourceDictionary.Add(timestamp.ToString("s"), new Models.MeasuresLog
                {
                    TimeStampId = timestamp,
                    Value1 = 0
                });
            }
            return dataSource;
        }

        /// <summary>
        /// Stores each item's Value1, null as 0, at its interval index; a later item in the same
        /// interval replaces an earlier one.
        /// </summary>
        private static Dictionary<int, double> GetIntervalDeltaDataSource(DateTime startTime, List<MeasuresLogData> values, double dsIntervalLength)
        {
            var indexedData = new Dictionary<int, double>();

            foreach (MeasuresLogData item in values)
            {
                int intervalIndex = (int)Math.Floor((item.Timestamp.Ticks - startTime.Ticks) / dsIntervalLength);
                indexedData[intervalIndex] = item.Value1 == null ? 0 : (double)item.Value1;
            }
            return indexedData;
        }

        private static Dictionary<int, List<double>> GetIntervalDataSource(DateTime startTime, List<Models.MeasuresLog> values, bool useValue2, double dsIntervalLength)
        {
            var indexedData = new Dictionary<int, List<double>>();

            foreach (Models.MeasuresLog item in values)
            {
                // Readings before startTime get negative indices and readings at or after the end
                // get NumIntervals or more, which the builders' loops never reach.
                int intervalIndex = (int)Math.Floor((item.TimeStampId.Ticks - startTime.Ticks) / dsIntervalLength);
                if (!indexedData.ContainsKey(intervalIndex))
                    indexedData[intervalIndex] = new List<double>();
                double? value = useValue2 ? item.Value2 : item.Value1;
                // A null in the chosen value makes this cast throw InvalidOperationException.
                indexedData[intervalIndex].Add((double)value);
            }
            return indexedData;
        }

        /// <summary>
        /// "month" for a start in a 30-day month gives 120 intervals, and "week" over seven days
        /// gives one hour each; other strings give 0.
        /// </summary>
        private static int GetDataSourceNumIntervals(DateTime startTime, string timeRange)
        {
            int numIntervals;
            switch (timeRange)
            {
                case "daylight":
                    numIntervals = 64;
                    break;

                case "day":
                    numIntervals = 96;
                    break;

                case "week":
                    numIntervals = 168;
                    break;

                case "month":
                    numIntervals = DateTime.DaysInMonth(startTime.Year, startTime.Month) * 4;
                    break;

                default:
                    numIntervals = 0;
                    break;
            }

            return numIntervals;
        }
    }
}
