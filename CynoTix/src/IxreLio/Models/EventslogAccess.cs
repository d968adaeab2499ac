/*
 * Records one access event for a subject, with its badge, node, contract and certificate data and
 * an outcome id, plus an image URL built from the subject id.
 */
using System;

namespace IxreLio.Models
{
    public class EventslogAccess
    {
        public DateTime Eventdate { get; set; }

        public Int16? Nodeslogid { get; set; }

        public string BadgelogHexId { get; set; }

        public string Subjectslogid { get; set; }

        public string SubjectslogName1 { get; set; }

        public string SubjectslogName2 { get; set; }

        public string LastContractName1 { get; set; }

        public DateTime? LastContractStopDate { get; set; }

        public DateTime? CertificateStopDate { get; set; }

        public double? UnpayedAmount { get; set; }

        public Int64? RemainingAccessCount { get; set; }

        public Int16 AccessResultOntologiesid { get; set; }

        public string SubjectslogImageUrl {
            get
            {
                // With id "123" this yields Globals.ApiUrl followed by "Subjectslog/Image?id=123".
                // A null or empty id yields null. Nothing is cached, so the string is rebuilt on
                // each read.
                if (!string.IsNullOrEmpty(Subjectslogid))
                    return Globals.ApiUrl + "Subjectslog/Image?id=" + Subjectslogid;
                else return null;

            }
        }
    }
}
