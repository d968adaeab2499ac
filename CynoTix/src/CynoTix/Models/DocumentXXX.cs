/*
 * Row type for the Documents table, where each record stores a name, file name, timestamp, notes
 * and type text under an auto-increment key.
 */
using BelriTro.Models;
using BelriTro.Models.Base;
using IxreLio.Models;
using SQLite;
using System;
using System.Threading.Tasks;


namespace CynoTix.Models
{
    [Table("Documents")]
    public class DocumentXXX : BaseModelCynoTix
    {
        /// <summary>
        /// Assigned by SQLite on insert, so new rows leave it at zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Filename { get; set; }
        public DateTime Timestamp { get; set; }
        public string Notes { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Creates or updates the Documents table and must finish before documents are read or
        /// written.
        /// </summary>
        public static async Task InitData()
        {
            var conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<DocumentXXX>();
        }
    }
}
