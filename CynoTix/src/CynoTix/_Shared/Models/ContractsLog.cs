/*
 * Plain data holder for a contract entry linked to a subject log, with a name, notes and a start
 * and end date; the subject log id is a string here.
 */
using System;

namespace CynoTix._Shared.Models
{
    public class ContractsLog
    {
        public Guid Id { get; set; }
        public string SubjectsLogId { get; set; }
        public short ContractsId { get; set; }
        public string Name1 { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Notes1 { get; set; }
    }
}
