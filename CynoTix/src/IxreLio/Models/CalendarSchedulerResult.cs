/*
 * Extends ApiResult with the CalendarScheduler the server returned for calendar calls.
 */
namespace IxreLio.Models
{
    public class CalendarSchedulerResult : ApiResult
    {
        public CalendarScheduler CalendarScheduler { get; set; }

        public CalendarSchedulerResult() { }
    }
}
