/*
 * Fetches the schedule entries for one calendar day from the remote API, and returns an empty list
 * if the request throws.
 */
using BelriTro.Services.Cloud;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxreLio.Models
{
    public class CourseslogScheduleScheduler : CalendarScheduler
    {
        public static async Task<List<CourseslogScheduleScheduler>> GetRemote(DateTime date, string subjectslogid)
        {
            // Only the date part of date is used, so any moment on the same day gives the same
            // window, from 00:00:00 to 23:59:59 of that day.
            var startDate = date.ToString("yyyy-MM-dd") + " 00:00:00";
            var stopDate = date.ToString("yyyy-MM-dd") + " 23:59:59";

            
            // Get from remote API
            var url = Globals.ApiUrl + "CourseslogScheduleScheduler/Filter?" + $"&startDate={startDate}&stopDate={stopDate}&withPaymentCourses=false&withFreeCourses=true";

                try
                {
                    return await CloudController.CloudRequest<List<CourseslogScheduleScheduler>>(url, HttpMethod.Get);
                }
                catch
                {
                    return new List<CourseslogScheduleScheduler>();

                }

        }

    }
}
