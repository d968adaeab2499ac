/*
 * Extends the schedule model with a requested date and a requested operator code and names, and
 * adds the date and code to its JSON reading and writing.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IxreLio.Models
{
    public class LessonslogSchedule : CourseslogSchedule
    {
        public DateTime? RequestedDate { get; set; }
        public string RequestedOperatorsCode { get; set; }
        public string RequestedOperatorsName1 { get; set; }
        public string RequestedOperatorsName2 { get; set; }

        public override void FromJson(JObject obj)
        {
            // The base keys are read first, then the two requested keys. The requested names stay
            // untouched, as the base names do.
            base.FromJson(obj);
            if (obj["RequestedDate"] == null || obj["RequestedDate"].Type == JTokenType.Null)
            {
                RequestedDate = null;
            }
            else
            {
                RequestedDate = (DateTime)obj["RequestedDate"];
            }

            RequestedOperatorsCode = (obj["RequestedOperatorsCode"] == null || obj["RequestedOperatorsCode"].Type == JTokenType.Null) ? null : ((string)obj["RequestedOperatorsCode"]); ;
        }

        public override JObject ToJson()
        {
            // JObject.Add throws on a repeated name, so the two keys added here must not match any
            // key the base adds.
            JObject ret = base.ToJson();

            ret.Add("RequestedDate", this.RequestedDate);
            ret.Add("RequestedOperatorsCode", this.RequestedOperatorsCode);

            return ret;
        }
    }
}
