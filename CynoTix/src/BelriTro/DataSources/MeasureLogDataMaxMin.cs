/*
 * Holds the lowest and highest readings of a measure over a time span, fetched from the cloud API
 * and keyed by a byte, and formats them for display. Each extreme has two slots, so a two-value
 * reading can pair Value1 from the first slot with Value2 from the second. After deserialization,
 * ReadJsonFields runs on every non-null slot. CheckOverRange or CheckOverRange2 then sets the
 * inherited OverRange flag from one pair of slots.
 */
using BelriTro;
using BelriTro.Models;
using BelriTro.Services.Cloud;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelriTro.DataSources
{
    public class MeasureLogDataMaxMin : MeasuresLogData
    {
        public MeasuresLog MinMeasure1 = null;
        public MeasuresLog MinMeasure2 = null;
        public MeasuresLog MaxMeasure1 = null;
        public MeasuresLog MaxMeasure2 = null;

        public MeasuresLog LastOverRangeMeasure1 = null;
        public MeasuresLog LastOverRangeMeasure2 = null;

        public double[] RangeValues;

        public string FormattedMinValue
        {
            get
            {
                // The result is empty when the first slot is missing, even if MinMeasure2 is set.
                // For example, Value1 120 with MinMeasure2.Value2 80 gives "120-80", and without
                // MinMeasure2 it gives just "120".
                if (MinMeasure1 == null) { return ""; }
                return MinMeasure1.Value1.ToString() + (MinMeasure2 != null ? "-" + MinMeasure2.Value2.ToString() : "");
            }
        }
        public string FormattedMaxValue
        {
            get
            {
                if (MaxMeasure1 == null) { return ""; }
                return MaxMeasure1.Value1.ToString() + (MaxMeasure2 != null ? "-" + MaxMeasure2.Value2.ToString() : "");
            }
        }


        /// <summary>
        /// Each of the two checks overwrites OverRange, so calling both keeps only the result of
        /// the second-slot check.
        /// </summary>
        public void CheckOverRange() {
            OverRange = (MinMeasure1 != null && MinMeasure1.OverRange) || (MaxMeasure1 != null && MaxMeasure1.OverRange);
        }

        public void CheckOverRange2() {
            OverRange = (MinMeasure2 != null && MinMeasure2.OverRange) || (MaxMeasure2 != null && MaxMeasure2.OverRange); ;
        }


        public static async Task<Dictionary<byte, MeasureLogDataMaxMin>> GetBySubjectsLogIdRemote(Guid subjectslogId2, DateTime startTime, DateTime endTime)
        {
            // Times use the sortable "s" pattern (yyyy-MM-ddTHH:mm:ss) with no offset, so they are
            // sent exactly as given, with no time zone conversion.
            string url = Globals.ApiUrl + "MeasuresLog/MaxMinData?subjectslogId2=" + subjectslogId2 +
                "&startTime=" + startTime.ToString("s") +
                "&endTime=" + endTime.ToString("s");

            var rs = await Services.Cloud.CloudController.CloudRequest<Dictionary<byte, MeasureLogDataMaxMin>>(url, HttpMethod.Get);
            foreach (var mid in rs.Keys)
            {
                rs[mid].LastOverRangeMeasure1?.ReadJsonFields();
                rs[mid].LastOverRangeMeasure2?.ReadJsonFields();
                rs[mid].MinMeasure1?.ReadJsonFields();
                rs[mid].MinMeasure2?.ReadJsonFields();
                rs[mid].MaxMeasure1?.ReadJsonFields();
                rs[mid].MaxMeasure2?.ReadJsonFields();
            }
            return rs;
        }


    }
}
