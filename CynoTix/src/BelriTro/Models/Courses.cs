/*
 * Describes an available course and its type, duration and subscription advance; GetRemote loads
 * every course with a GET on the Courses endpoint under Globals.ApiUrl.
 */
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    /// <summary>
    /// Elenco dei corsi disponibili
    /// </summary>
    public class Courses : BaseModelCynoTix
    {
        public Int16 ID { get; set; }


        public Int16 CoursesTypeID { get; set; }


        public String Name1 { get; set; }


        public Int32 Duration { get; set; }


        public Int16 SubscriptionAdvance { get; set; }


        /// <summary>
        /// The JSON response is turned into the list by CloudController; errors are not caught
        /// here.
        /// </summary>
        public static async Task<List<Courses>> GetRemote()
        {
            return await CloudController.CloudRequest<List<Courses>>(Globals.ApiUrl + "Courses", HttpMethod.Get, null, null);
        }

    }
}
