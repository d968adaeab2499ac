using BelriTro.Services.Cloud;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class Affiliationslog
    {
        public Guid Documentslogid { get; set; }
        public Int64 Progressive { get; set; }
        public string Subjectslogid { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public Int16 Ontologiesid { get; set; }
        public string FederationId { get; set; }
        public string FederationName1 { get; set; }
        public string InstitutionId { get; set; }
        public string InstitutionName1 { get; set; }
        public string CardNumber { get; set; }
        public string Activity { get; set; }
        public string Notes1 { get; set; }

        #region Static API Calls

        /// <summary>
        /// Interpolates the Guid into the query string and returns the deserialized list. There is
        /// no try/catch here, so any exception from the request reaches the caller.
        /// </summary>
        public static async Task<List<Affiliationslog>> GetByUserRemote(Guid subjectslogId2)
        {
            return await CloudController.CloudRequest<List<Affiliationslog>>(Globals.ApiUrl + $"Affiliationslog/BySubjectslog?subjectslogid2={subjectslogId2}", HttpMethod.Get);
        }

        #endregion

        #region CONVERSION

        /// <summary>
        /// Copies the identity columns first, then fills the dates, federation, institution, card
        /// and activity fields from the payload. A row without a payload object cannot be converted
        /// this way.
        /// </summary>
        public static Affiliationslog FromDocumentsdetailslog(Documentsdetailslog documentsdetailslog)
        {
            Affiliationslog res = new Affiliationslog
            {
                Documentslogid = documentsdetailslog.Documentslogid,
                Progressive = documentsdetailslog.Progressive,
                Subjectslogid = documentsdetailslog.Subjectslogid,
                Ontologiesid = documentsdetailslog.Ontologiesid,
                Notes1 = documentsdetailslog.Notes1
            };
            res.FromObjectslogpayload(documentsdetailslog.Objectslogpayload);
            return res;
        }

        /// <summary>
        /// An absent string key casts to null and leaves that property null. StartDate and StopDate
        /// are non-nullable DateTime, so the payload must carry both keys.
        /// </summary>
        public void FromObjectslogpayload(JObject objectslogpayload)
        {
            StartDate = (DateTime)objectslogpayload["StartDate"];
            StopDate = (DateTime)objectslogpayload["StopDate"];
            FederationId = (string)objectslogpayload["FederationId"];
            FederationName1 = (string)objectslogpayload["FederationName1"];
            InstitutionId = (string)objectslogpayload["InstitutionId"];
            InstitutionName1 = (string)objectslogpayload["InstitutionName1"];
            CardNumber = (string)objectslogpayload["CardNumber"];
            Activity = (string)objectslogpayload["Activity"];
        }

        /// <summary>
        /// subjectslog is optional: with null, Subjectslogpayload is simply not set. The
        /// affiliation fields are rebuilt into Objectslogpayload on every call.
        /// </summary>
        public Documentsdetailslog ToDocumentsdetailslog(Subjectslog subjectslog)
        {
            Documentsdetailslog documentsdetailslog = new Documentsdetailslog();

            documentsdetailslog.Documentslogid = Documentslogid;
            documentsdetailslog.Progressive = Progressive;
            documentsdetailslog.Subjectslogid = Subjectslogid;

            if (subjectslog != null)
                documentsdetailslog.Subjectslogpayload = subjectslog.ToJsonPayload();

            documentsdetailslog.Ontologiesid = Ontologiesid;
            documentsdetailslog.Notes1 = Notes1;
            documentsdetailslog.Objectslogpayload = ToObjectslogpayload();

            // Stamps the row with the local clock and a fixed operator id string, whatever the
            // record's previous values were.
            documentsdetailslog.Updatedate = DateTime.Now;
            documentsdetailslog.Updateoperatorslogid = "0000000000000000";

            return documentsdetailslog;
        }

        /// <summary>
        /// Writes only the affiliation-specific fields. The identity fields are left out because
        /// they travel as Documentsdetailslog columns.
        /// </summary>
        public JObject ToObjectslogpayload()
        {
            JObject jObject = new JObject();
            jObject.Add("StartDate", StartDate);
            jObject.Add("StopDate", StopDate);
            jObject.Add("FederationId", FederationId);
            jObject.Add("FederationName1", FederationName1);
            jObject.Add("InstitutionId", InstitutionId);
            jObject.Add("InstitutionName1", InstitutionName1);
            jObject.Add("CardNumber", CardNumber);
            jObject.Add("Activity", Activity);

            return jObject;
        }

        #endregion
    }
}
