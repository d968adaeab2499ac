/*
 * Holds one subject's subscription to a course session: the subject's names, birth date and bio,
 * the subscription date, an optional arrival date and notes, as Subscribe returns it.
 */
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;

namespace BelriTro.Models
{
    public class CoursesLogDetails : BaseModelCynoTix
    {
        public Guid CoursesLogID { get; set; }
        public String SubjectsLogID { get; set; }

        public String SubjectsLogName1 { get; set; }

        public String SubjectsLogName2 { get; set; }
        public DateTime? SubjectsLogBirthDate { get; set; }
        public String SubjectsLogBio { get; set; }
        public DateTime SubscriptionDate { get; set; }
        public DateTime? ArrivalDate { get; set; }
        public String Notes1 { get; set; }


    }
}
