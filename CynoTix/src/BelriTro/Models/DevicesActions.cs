/*
 * Lookup table of device action kinds with id and name. The two constants are action codes used
 * when logging device events, and InitData creates the table on the Globals.Db connection.
 */
using BelriTro.Models.Base;
using SQLite;
using System;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    [Table("DevicesActions")]
    public class DevicesActions : BaseModelCynoTix
    {
        public const byte DISABILITAZIONE = 3;
        public const byte ASSEGNAZIONE = 11;
        public byte Id { get; set; }
        public string Name1 { get; set; }
        public static async Task InitData()
        {
            var conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<DevicesActions>();
        }
    }
}
