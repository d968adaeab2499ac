using BelriTro.Models.Base;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    /// <summary>
    /// A stay near another device, read from an F device's workout log (events 34 in, 35 out);
    /// stored in the BLE database. The table is named ProximitiesLogs, the name ResetDb truncates.
    /// </summary>
    [Table("ProximitiesLogs")]
    public class ProximitiesLog : BaseModelBle
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// The near device, as DevicesLog.Mac2Guid of its MAC.
        /// </summary>
        public Guid DevicesLogId { get; set; }
        public DateTime TimestampIn { get; set; }
        public DateTime? TimestampOut { get; set; }

        [Ignore]
        public string Mac => DevicesLog.Guid2Mac(DevicesLogId);

        /// <summary>
        /// The latest stays first, at most limit of them.
        /// </summary>
        public static async Task<List<ProximitiesLog>> GetAll(int limit)
        {
            SQLiteAsyncConnection conn = await GetConnection();
            return await conn.Table<ProximitiesLog>().OrderByDescending(x => x.TimestampIn).Take(limit).ToListAsync();
        }
    }
}
