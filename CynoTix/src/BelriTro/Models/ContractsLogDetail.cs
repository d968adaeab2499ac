/*
 * Data holder for one contract log detail: a log id, a name, an optional date range and notes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;

namespace BelriTro.Models
{
    public class ContractsLogDetail
    {
        public System.Guid ContractsLogId { get; set; }

        public string Name1 { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Notes1 { get; set; }
    }
}
