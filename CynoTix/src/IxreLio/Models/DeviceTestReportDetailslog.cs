/*
 * Holds one device test record, with its report id, device and firmware ids, a byte battery value,
 * the Int32 values X, Y and Z and four boolean fields, and reads or sends such records through the
 * remote API. Neither method catches exceptions, so a failing request reaches the caller.
 */
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class DeviceTestReportDetailslog
    {
        public Guid ReportId { get; set; }

        public Int64 Progressive { get; set; }

        public DateTime StartDate { get; set; }

        public Int16 Ontologiesid { get; set; }

        public string Notes1 { get; set; }

        public string DeviceId { get; set; }

        public string FirmwareVersion { get; set; }

        /// <summary>
        /// A byte, so the value runs from 0 to 255.
        /// </summary>
        public byte Battery { get; set; }

        public Int32 X { get; set; }

        public Int32 Y { get; set; }

        public Int32 Z { get; set; }

        public bool Display { get; set; }

        public bool GreenLed { get; set; }

        public bool RedLed { get; set; }

        public bool Vibration { get; set; }

        public static async Task<List<DeviceTestReportDetailslog>> GetRemote()
        {

            // Get from remote API
            return await CloudController.CloudRequest<List<DeviceTestReportDetailslog>>(Globals.ApiUrl + "DeviceTestReportlog", HttpMethod.Get);
        }


        public async Task<ApiResult> SaveRemote()
        {

            // Every public property becomes a JSON key under its own name, so renaming a property
            // changes what the server receives.
            var json = JObject.FromObject(this);

            // Get from remote API
            return await CloudController.CloudRequest<ApiResult>(Globals.ApiUrl + "DeviceTestReportlog/CreateTestReport", HttpMethod.Post, json.ToString());
        }
    }
}
