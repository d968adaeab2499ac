/*
 * Extends ApiResult with a public dictionary field of TaskSchedules keyed by int.
 */
using CynoTix.Models.BelriTro;
using System.Collections.Generic;

namespace IxreLio.Models
{
    public class TaskSchedulesPostResult : ApiResult
    {
        public Dictionary<int, TaskSchedules> TaskSchedules;
        public TaskSchedulesPostResult() { }
    }
}
