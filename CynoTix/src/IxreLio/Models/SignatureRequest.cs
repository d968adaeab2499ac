/*
 * Sends a signature response for one document row, uploading the files listed in SignaturePaths
 * together with a JSON copy of the whole request.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BelriTro.Services.Cloud;

namespace IxreLio.Models
{
    public class SignatureRequest
    {
        public Guid Documentslogid { get; set; }

        public Int64 Progressive { get; set; }

        public string SubjectslogidResponse { get; set; }

        public string Subjectslogid { get; set; }

        public List<string> Messages { get; set; }

        public List<string> SignaturePaths { get; set; }

        public string ReportType { get; set; }

        public string ReportFilename { get; set; }

        internal async Task<bool> UploadSignatures()
        {
            string url = Globals.ApiUrl + "Documentslog/SignatureResponse";
            // Formatting.None writes the JSON on one line. The null is cast so the compiler can
            // pick the UploadFileAsync overload that takes that list type. Only HTTP 200 OK counts
            // as success.
            var result = await CloudController.UploadFileAsync<HttpStatusCode>(url, SignaturePaths, JObject.FromObject(this).ToString(Newtonsoft.Json.Formatting.None), (List<KeyValuePair<string, string>>)null);
            return result == HttpStatusCode.OK;
        }

    }
}
