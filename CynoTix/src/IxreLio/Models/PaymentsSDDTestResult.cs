/*
 * Extends ApiResult with a payment count, four string lists, an amount and a date. The lowercase
 * property names are serialized exactly as written.
 */
using System;
using System.Collections.Generic;

namespace IxreLio.Models
{
    public class PaymentsSDDTestResult : ApiResult
    {
        public int PaymentsCount { get; set; }
        public List<string> effettuati { get; set; }
        public List<string> daeffettuare { get; set; }
        public List<string> nontrovati { get; set; }
        public List<string> datidiversi { get; set;  }

        public double amount { get; set; }
        public DateTime date { get; set; }
        public PaymentsSDDTestResult() { }
    }
}
