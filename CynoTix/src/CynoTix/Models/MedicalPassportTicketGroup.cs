/*
 * List of tickets that also carries a key naming the group.
 */
using System.Collections.Generic;

namespace CynoTix.Models
{
    public class MedicalPassportTicketGroup : List<MedicalPassportTicket>
    {
        public string Key { get; set; }
    }
}
