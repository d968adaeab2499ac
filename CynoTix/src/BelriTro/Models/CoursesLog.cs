/*
 * Models one course session with its room, trainers and participant count, and sends requests for
 * it through CloudController to paths under Globals.ApiUrl. GetWeekCourses loads a week of
 * sessions for a course type and subject. Subscribe, Unsubscribe and UpdateRemote act on a single
 * session through its ID.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Net.Http;

namespace BelriTro.Models
{
    /// <summary>
    /// LOG DEI CORSI EFFETTUATI
    /// </summary>
    public class CoursesLog : BaseModelCynoTix
    {

        /// <summary>
        /// ID ORIGINALE DELLA TABELLA TWIN
        /// </summary>
        public Guid ID { get; set; }


        public Int16 CoursesID { get; set; }


        public Int16 CoursesTypeID { get; set; }


        public String CoursesName1 { get; set; }


        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }


        public String Notes1 { get; set; }


        public Int16 SitesLogID { get; set; }


        public String SitesLogColor { get; set; }


        public String SitesLogName1 { get; set; }


        public Int16 SitesLogCapacity { get; set; }


        public String TrainerID { get; set; }


        public string TrainerName { get; set; }


        public Int16 SubscriptionAdvance { get; set; }


        /// <summary>
        /// CoursesLogTrainerInfo.Enabled is true only while this is null.
        /// </summary>
        public String TrainerRealID { get; set; }

        public string TrainerRealName { get; set; }


        public Int16 PartecipantsCount { get; set; }


        public static async Task<List<CoursesLogInfo>> GetWeekCourses(Int16 coursesTypeID, DateTime weekDay, String subjectsLogID)
        {
            // weekDay is formatted as yyyy-MM-dd after weekDate=, with subjectsLogID added as a
            // further query parameter.
            return await CloudController.CloudRequest<List<CoursesLogInfo>>(String.Format("{0}{1:yyyy-MM-dd}&subjectsLogID={2}", Globals.ApiUrl + "CoursesLogs/CoursesLogsWeek?coursesTypeID=" + coursesTypeID.ToString() + "&weekDate=", weekDay, subjectsLogID), HttpMethod.Get, null, null);
        }


        public async Task<CoursesLogDetails> Subscribe(String subjectsLogID)
        {
            // Exceptions reach the caller here, while Unsubscribe and UpdateRemote catch them and
            // return false.
            return await CloudController.CloudRequest<CoursesLogDetails>(string.Format("{0}CoursesLogs/Subscribe?coursesLogID={1}&subjectsLogID={2}", Globals.ApiUrl, ID, subjectsLogID), HttpMethod.Get, null, null);
        }


        public async Task<bool> Unsubscribe(String subjectsLogID)
        {
            bool result2;
            try
            {
                // The returned status code is discarded; success only means the request did not
                // throw, and failures go to ManageException and give false.
                await BelriTro.Services.Cloud.CloudController.CloudRequest<HttpStatusCode>(string.Format("{0}CoursesLogs/Unsubscribe?coursesLogID={1}&subjectsLogID={2}", Globals.ApiUrl, ID, subjectsLogID), HttpMethod.Get, null, null);
                bool result = true;
                result2  = result;
            }
            catch(Exception ex)
            {
                Globals.ManageException(ex, "");
                result2 = false;
            }
            return result2;

        }


        public async Task<bool> UpdateRemote()
        {
            bool result;
            try
            {
                String url = Globals.ApiUrl + "CoursesLogs/" + this.ID.ToString();
                // Every public property of this object is serialised into the PUT body.
                JObject jObj = JObject.FromObject(this);
                await BelriTro.Services.Cloud.CloudController.CloudRequest<HttpStatusCode>(url, HttpMethod.Put, jObj.ToString(), null);
                result = true;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
                result = false;
            }
            return result;

        }

    }
}
