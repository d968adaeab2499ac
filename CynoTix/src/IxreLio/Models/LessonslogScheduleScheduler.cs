/*
 * Loads a subject's lesson schedule entries for one calendar year from the remote service, and
 * each entry can carry its Lessonslog package. GetRemote puts the subject id and the year's bounds
 * into the filter query and turns any request failure into an empty list.
 */
using BelriTro.Services.Cloud;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class LessonslogScheduleScheduler : CalendarScheduler
    {
        public Lessonslog Lessonslog { get; set; }

        /// <summary>
        /// Queries the whole calendar year, e.g. 2024 gives "2024-01-01 00:00:00" to "2024-12-31
        /// 23:59:59".
        /// </summary>
        public static async Task<List<LessonslogScheduleScheduler>> GetRemote(int year, string subjectslogid)
        {
            // The year is not padded, so 999 gives "999-01-01 00:00:00".
            var startDate = year.ToString() + "-01-01 00:00:00";
            var stopDate = year.ToString() + "-12-31 23:59:59";


            // Get from remote API
            var url = Globals.ApiUrl + "LessonslogScheduleScheduler/Filter?" + $"subjectslogid={subjectslogid}&startDate={startDate}&stopDate={stopDate}";


                try
                {
                    return await CloudController.CloudRequest<List<LessonslogScheduleScheduler>>(url, HttpMethod.Get);
                }
                catch
                {
                    return new List<LessonslogScheduleScheduler>();

                }

        }


    }
}
