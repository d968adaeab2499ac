/*
 * Extends ApiResult with a total payment count, a success count and a list of message strings.
 */
using System.Collections.Generic;

namespace IxreLio.Models
{
    public class PaymentsSDDResult : ApiResult
    {
        public int PaymentsCount { get; set; }
        public int SuccessCount { get; set; }
        public List<string> Messages { get; set; }
        public PaymentsSDDResult() { }
    }
}
