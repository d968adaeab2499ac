/*
 * Pairs a course session with an Executed flag; Enabled holds only for a session whose
 * TrainerRealID is null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;

namespace BelriTro.Models
{
    public class CoursesLogTrainerInfo
    {
        public CoursesLog CoursesLog { get; set; }


        public bool Executed { get; set; }


        public bool Enabled => CoursesLog != null && CoursesLog.TrainerRealID == null;

    }
}
