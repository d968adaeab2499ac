/*
 * Key/value entry carrying a maximum length and the name of the group it belongs to.
 */
using BelriTro.Models.Base;
using SQLite;

namespace CynoTix.Models
{
    public class MedicalPassportTicket : BaseModelCynoTix
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public double MaxLength { get; set; }
        public string Group { get; set; }
    }
}
