/*
 * Document kind record with an auto-increment id and a description; InitData creates its table on
 * the Globals.Db connection and must run before the table is queried.
 */
using BelriTro.Models.Base;
using SQLite;
using System.Threading.Tasks;

namespace BelriTro.Models
{
    [Table("Documents")]
    public class Documents: BaseModelCynoTix
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Description { get; set; }

        public static async Task InitData()
        {
            SQLiteAsyncConnection conn = await Globals.Db.GetConnection();
            await conn.CreateTableAsync<Documents>();
        }
    }
}
