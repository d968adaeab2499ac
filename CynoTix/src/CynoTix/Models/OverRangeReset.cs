/*
 * Persists timestamped records for each measure id in the OverRangeResets table and reads back the
 * newest record for a given measure.
 */
using BelriTro.Models.Base;
using SQLite;
using System;
using System.Threading.Tasks;

namespace CynoTix.Models
{
    [Table("OverRangeResets")]
    public class OverRangeReset : BaseModelCynoTix
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte MeasuresId { get; set; }
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Creates the table if needed, and must run before GetLastByMeasureId queries it.
        /// </summary>
        public static async Task InitData()
        {
            var conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<OverRangeReset>();
        }

        /// <summary>
        /// Filters by measure id, sorts by Timestamp with the newest first and takes the first row,
        /// so it returns the latest record, or null when the measure has none.
        /// </summary>
        public static async Task<OverRangeReset> GetLastByMeasureId(byte measureId)
        {
            var conn = await Globals.Db.GetConnection();

            return await conn.Table<OverRangeReset>().
                            Where(x => x.MeasuresId == measureId).
                            OrderByDescending(x => x.Timestamp).
                            FirstOrDefaultAsync();
        }
    }
}
