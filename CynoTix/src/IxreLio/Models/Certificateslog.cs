/*
 * Holds one certificate record with its validity window and the local and remote file details.
 * Records are listed per subject, created by uploading the file at FilePath along with the
 * object's JSON, and updated with PUT. Every remote call catches exceptions and returns an empty
 * list or false.
 */
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class Certificateslog
    {
        public Guid Documentslogid { get; set; }
        public Int64 Progressive { get; set; }
        public string Subjectslogid { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public Int16 Ontologiesid { get; set; }
        /// <summary>
        /// Id 2302 gives one label; every other id, including 0, gives the other.
        /// </summary>
        public string OntologiesDescription => Ontologiesid == 2302 ? "AGONISTICO" : "NON AGONISTICO";
        public bool Compliance { get; set; }
        /// <summary>
        /// Recomputed against the local clock on each read.
        /// </summary>
        public bool Valid => StopDate > DateTime.Now;
        public string Notes1 { get; set; }

        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string LocalImage { get; set; }
        public string RemoteImage { get; set; }

        #region Static API Calls

        /// <summary>
        /// The exception goes to Globals.ManageException and the method falls through to an empty
        /// list, so a failure looks like a subject with no certificates.
        /// </summary>
        public static async Task<List<Certificateslog>> GetByUserRemote(string subjectslogId)
        {
            try
            {
                return await CloudController.CloudRequest<List<Certificateslog>>(Globals.ApiUrl + $"Certificateslog/Subjectslog?subjectsLogId={subjectslogId}", HttpMethod.Get);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
            return new List<Certificateslog>();
        }

        internal async Task<bool> CreateRemote()
        {
            var url = Globals.ApiUrl + $"Certificateslog";
            try
            {
               // Uploads the file at FilePath with the serialized object as accompanying data,
               // including Valid and OntologiesDescription. Only HTTP 200 counts as success.
               return (await CloudController.UploadFileAsync<HttpStatusCode>(url, FilePath, JObject.FromObject(this).ToString())) == HttpStatusCode.OK;
            }
            catch
            {
                return false;
            }
        }

        internal async Task<bool> UpdateRemote()
        {
            try
            {
                // Returns the server's boolean answer, or false after any exception.
                return await CloudController.CloudRequest<bool>(Globals.ApiUrl + "Certificateslog", HttpMethod.Put, JObject.FromObject(this).ToString());
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
