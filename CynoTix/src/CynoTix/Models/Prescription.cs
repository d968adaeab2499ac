/*
 * Stores photographed prescriptions in the Prescriptions table and searches them by description,
 * newest photo first. The image path and the send-date display text are derived from stored
 * columns on each read.
 */
using BelriTro.Models.Base;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CynoTix.Models
{
    [Table("Prescriptions")]
    public class Prescription : BaseModelCynoTix
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Description { get; set; }
        public DateTime PhotoDate { get; set; }
        public DateTime? SendDate { get; set; }
        public string PrescriptionImageName { get; set; }
        /// <summary>
        /// Relative path under pictures/ built from the stored name, so "abc" gives
        /// "pictures/abc.jpg".
        /// </summary>
        public string PrescriptionImagePath { get { return "pictures/" + PrescriptionImageName + ".jpg"; } }

        /// <summary>
        /// Formats SendDate as day/month/year hours:minutes, and returns a fixed not-sent label
        /// while SendDate is null.
        /// </summary>
        public string SendDateString { get { return SendDate != null ? ((DateTime)SendDate).ToString("dd/MM/yyyy HH:mm") : "Non inviato"; } }

        public static async Task InitData()
        {
            var conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<Prescription>();
        }

        /// <summary>
        /// Returns at most 20 prescriptions, newest PhotoDate first. Null or empty text returns the
        /// latest 20 unfiltered.
        /// </summary>
        public static async Task<List<Prescription>> FindByDescription(string text)
        {
            var conn = await Globals.Db.GetConnection();

            if (string.IsNullOrEmpty(text))
            {
                return await conn.Table<Prescription>().OrderByDescending(x => x.PhotoDate).Take(20).ToListAsync();
            }
            else
            {
                // Both the description and the search text are lowered, so "ASPIRIN" matches a
                // description containing "aspirin".
                return await conn.Table<Prescription>().Where(x => x.Description.ToLower().Contains(text.ToLower())).
                    OrderByDescending(x => x.PhotoDate).Take(20).ToListAsync();
            }
        }
    }
}
