/*
 * Table class mapped to the DevicesLog table, holding a single Name column.
 */
using System;
using System.Threading.Tasks;
using BelriTro;
using Newtonsoft.Json;
using SQLite;

namespace CynoTix.Models
{
    [Table("DevicesLog")]
    public class DevicesLogCynoTix
    {
        public string Name { get; set; }
        /// <summary>
        /// Creates the DevicesLog table, or updates its columns, and must complete before any read
        /// or write on it.
        /// </summary>
        public static async Task InitData()
        {
            var conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<DevicesLogCynoTix>();
        }
    }
}
