/*
 * Fetches a subject's lesson packages from the remote service, each with its lesson counts and
 * schedule rows. GetBySubjectlogRemote builds a query from the subject id and the filterAvailable
 * flag and deserializes the response into a list. Any exception from the request becomes an empty
 * list, so callers never see the failure.
 */
using System;
using System.Collections.Generic;
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    /// <summary>
    /// Lesson package of a document with its schedule rows.
    /// </summary>
    public class Lessonslog
    {
        public Guid Documentslogid { get; set; }
        public Int64 Progressive { get; set; }
        public string Subjectslogid { get; set; }
        public DateTime StartDate { get; set; }
        public Int16 PaymentStatus { get; set; }
        public Int16 LessonsCount { get; set; }
        public Int16 LessonsScheduledCount { get; set; }
        public Int16 LessonsToDoCount { get; set; }
        public Int16 Objectlogid { get; set; }
        public string ObjectsName1 { get; set; }
        /// <summary>
        /// Schedules is a field, not a property, but Newtonsoft.Json still fills public fields by
        /// default.
        /// </summary>
        public List<LessonslogSchedule> Schedules;


        /// <summary>
        /// The subject id is concatenated into the query without URL encoding.
        /// </summary>
        public static async Task<List<Lessonslog>> GetBySubjectlogRemote(string subjectslogid, bool filterAvailable = false)
        {
            // filterAvailable is sent as "True" or "False", the form bool.ToString gives.
            string url = Globals.ApiUrl + "Lessonslog/BySubjectslog?subjectslogid=" + subjectslogid + "&filterAvailable=" + filterAvailable.ToString();

            try
            {

                return await CloudController.CloudRequest<List<Lessonslog>>(url, HttpMethod.Get);
            }
            catch
            {
                return new List<Lessonslog>() { };

            }

        }

    }
}
