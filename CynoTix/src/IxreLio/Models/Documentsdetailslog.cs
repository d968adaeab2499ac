/*
 * Holds one detail row of a document, keyed by Documentslogid and Progressive, with ids, notes and
 * several raw JSON payloads, plus links to its parent Documentslog and its payments.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxreLio.Models
{
    public class Documentsdetailslog
    {
        public Documentslog Documentslog;

        public List<Paymentslog> PaymentsLogs;
        public Guid Documentslogid { get; set; }
        public Int16 Promotionslogid { get; set; }
        public Int16 Ontologiesid { get; set; }
        public Int16 Objectslogid { get; set; }
        public JObject Objectslogpayload { get; set; }
        public string Subjectslogid { get; set; }
        public JObject Subjectslogpayload { get; set; }
        public DateTime Updatedate { get; set; }
        public string Updateoperatorslogid { get; set; }
        public Int64 Progressive { get; set; }
        public string Notes1 { get; set; }
        public string Notes2 { get; set; }
        public JObject Executionpayload { get; set; }
        public JObject Monetarypayload { get; set; }
        public JObject Presentationpayload { get; set; }
        public JObject Rulespayload { get; set; }

        public string ToJsonString()
        {
            // Newtonsoft serializes public fields as well as properties, so Documentslog and
            // PaymentsLogs are written nested in the output whenever they are set.
            return JObject.FromObject(this).ToString();
        }
    }
}
