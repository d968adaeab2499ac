/*
 * Holds a document header with its id, nullable subscription, signature and cancellation dates,
 * subject and referral ids with raw JSON payloads, notes and four money totals, plus the list of
 * its detail rows.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxreLio.Models
{
    public class Documentslog
    {
        public List<Documentsdetailslog> DocumentsDetailsLogs;

        public Guid Id { get; set; }

        public DateTime? Subscriptiondate { get; set; }

        public DateTime? Signaturedate { get; set; }
        public string Subscriptionoperatorsid { get; set; }

        public DateTime? Cancellationdate { get; set; }

        public string Cancellationoperatorsid { get; set; }

        public string Subjectslogid { get; set; }

        public JObject Subjectslogpayload { get; set; }

        public string Referalslogid { get; set; }

        public JObject Referalslogpayload { get; set; }

        public string Notes1 { get; set; }

        public string Notes2 { get; set; }

        public DateTime Updatedate { get; set; }

        public string Updateoperatorslogid { get; set; }

        public string Name1 { get; set; }

        public Int16 Ontologiesid { get; set; }

        /// <summary>
        /// The four totals are plain public fields, not properties. Newtonsoft still reads and
        /// writes them, and each is 0 when absent from the JSON.
        /// </summary>
        public Double TotalAmountPayed;

        public Double TotalAmount;

        public Double TotalAmountExpiredDue;

        public Double TotalAmountNextDue;
    }
}
