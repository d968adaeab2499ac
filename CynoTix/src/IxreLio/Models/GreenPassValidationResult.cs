/*
 * Extends ApiResult with an expiration moment, an access flag and a message explaining that flag.
 */
using System;

namespace IxreLio.Models
{
    public class GreenPassValidationResult : ApiResult
    {
        public DateTimeOffset ExpirationDate { get; set; }
        public bool CanAccess { get; set; }
        public string CanAccessMessage { get; set; }

        public GreenPassValidationResult() { }
    }
}
