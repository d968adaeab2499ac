/*
 * Holds a device test report header for one subject, with the subject's names and raw JSON
 * payload, and fetches such a header from the remote API by subject id.
 */
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class DeviceTestReportlog
    {
        public Guid Id { get; set; }

        public string Name1 { get; set; }

        public string Subjectslogid { get; set; }

        public string SubjectslogName1 { get; set; }

        public string SubjectslogName2 { get; set; }

        public JObject Subjectslogpayload { get; set; }

        public DateTime StartDate { get; set; }

        public Int16 Ontologiesid { get; set; }

        public string Notes1 { get; set; }


        public static async Task<DeviceTestReportlog> GetByUserRemote(string subjectslogId, DateTime startDate)
        {
            // The subject id goes into the query string as given, and no try block wraps the call,
            // so request errors reach the caller.
            return await CloudController.CloudRequest<DeviceTestReportlog>(Globals.ApiUrl + $"DeviceTestReportlog/BySubjectslog?subjectslogid={subjectslogId}", HttpMethod.Get);
        }
    }
}
