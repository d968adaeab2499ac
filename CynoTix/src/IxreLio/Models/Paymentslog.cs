/*
 * Holds one payment of a document detail row, with scheduled and executed method, date and amount,
 * notes and raw JSON payloads.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IxreLio.Models
{
    public class Paymentslog
    {
        public Documentslog Documentslog;

        public Guid Documentslogid { get; set; }
        public Int64 Documentsdetailslogprogressive { get; set; }
        public Int16 Progressive { get; set; }
        
        public Int16? Executionmethod { get; set; }
        public Int16? Installmentontologiesid { get; set; }
        /// <summary>
        /// The scheduled date and amount are non-nullable and default to DateTime.MinValue and 0
        /// when absent, while the execution fields stay null.
        /// </summary>
        public DateTime Scheduleddate { get; set; }
        public DateTime? Executiondate { get; set; }
        public double? Executionamount { get; set; }
        public Int16? Scheduledmethod { get; set; }
        public string Notes1 { get; set; }
        public string Notes2 { get; set; }
        public DateTime Updatedate { get; set; }
        public string Updateoperatorslogid { get; set; }
        public double Scheduledamount { get; set; }
        public JObject Executionpayload { get; set; }
        public JObject Administrativepayload { get; set; }
    }
}
