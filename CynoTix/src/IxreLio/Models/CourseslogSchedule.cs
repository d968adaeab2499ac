/*
 * Holds one scheduled session with planned and actual dates, operator codes and names, participant
 * counts, stream and price details, and converts part of it to and from a JObject. FromJson and
 * ToJson cover the same six keys: Progressive, ScheduledDate, ExecutionDate,
 * ScheduledOperatorsCode, ExecutionOperatorsCode and ExecutionSigned, so only those survive a
 * round trip through them. Both methods are virtual, so a subclass can call the base version and
 * then handle its own extra keys.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IxreLio.Models
{
    public class CourseslogSchedule
    {
        public Int16 Progressive { get; set; }

        public DateTime? ScheduledDate { get; set; }
        public DateTime? ExecutionDate { get; set; }

        public string ScheduledOperatorsCode { get; set; }
        public string ScheduledOperatorsName1 { get; set; }
        public string ScheduledOperatorsName2 { get; set; }
        public string ExecutionOperatorsCode { get; set; }
        public string ExecutionOperatorsName1 { get; set; }
        public string ExecutionOperatorsName2 { get; set; }

        public bool ExecutionSigned { get; set; }

        public Int64 ParticipantsCount { get; set; }

        public Int64 ParticipantsCountReal { get; set; }

        public string Notes1 { get; set; }

        public string VideoTitle { get; set; }

        public string VideoUrl { get; set; }

        public Guid? StreamId { get; set; }

        public string StreamRoomName { get; set; }

        public string StreamRoomToken { get; set; }

        public string StreamOperatorsId { get; set; }

        public int StreamUID { get; set; }

        public bool SubscriptionsPayment { get; set; }

        public bool OthersPayment { get; set; }

        public double SubscriptionsPrice { get; set; }

        public double OthersPrice { get; set; }

        /// <summary>
        /// Reads only the six keys and leaves every other property as it was. A missing or JSON
        /// null key sets the property to 0, null or false, while a token of the wrong type makes
        /// the explicit cast throw.
        /// </summary>
        public virtual void FromJson(JObject obj)
        {
            Progressive = (obj["Progressive"] == null || obj["Progressive"].Type == JTokenType.Null) ? (Int16)0: (Int16) obj["Progressive"];
            if (obj["ScheduledDate"] == null || obj["ScheduledDate"].Type == JTokenType.Null)
            {
                ScheduledDate = null;
            }
            else
            {
                ScheduledDate = (DateTime)obj["ScheduledDate"];
            }

            if (obj["ExecutionDate"] == null || obj["ExecutionDate"].Type == JTokenType.Null)
            {
                ExecutionDate = null;
            }
            else
            {
                ExecutionDate = (DateTime)obj["ExecutionDate"];
            }

            ScheduledOperatorsCode = (obj["ScheduledOperatorsCode"] == null || obj["ScheduledOperatorsCode"].Type == JTokenType.Null) ? null : ((string)obj["ScheduledOperatorsCode"]); ;

            ExecutionOperatorsCode = (obj["ExecutionOperatorsCode"] == null || obj["ExecutionOperatorsCode"].Type == JTokenType.Null) ? null : ((string)obj["ExecutionOperatorsCode"]);

            // The && chain stops before the cast, so a missing or null ExecutionSigned gives false
            // instead of throwing.
            ExecutionSigned = obj["ExecutionSigned"] != null && obj["ExecutionSigned"].Type != JTokenType.Null && ((bool)obj["ExecutionSigned"]);
        }

        /// <summary>
        /// A null date or code is added as a JSON null token, which FromJson reads back as null.
        /// JObject.Add throws on a repeated key, so overrides must use names not added here.
        /// </summary>
        public virtual JObject ToJson()
        {
            JObject ret = new JObject();

            ret.Add("ScheduledDate", this.ScheduledDate);
            ret.Add("ScheduledOperatorsCode", this.ScheduledOperatorsCode);
            ret.Add("ExecutionDate", this.ExecutionDate);
            ret.Add("ExecutionOperatorsCode", this.ExecutionOperatorsCode);
            ret.Add("ExecutionSigned", this.ExecutionSigned);
            ret.Add("Progressive", this.Progressive);

            return ret;
        }
    }
}
