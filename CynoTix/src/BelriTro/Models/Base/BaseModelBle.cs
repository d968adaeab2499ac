/*
 * Sends the inherited BaseModel CRUD to the Globals.Ble database: each parameterless Create,
 * Update or Delete awaits GetConnection and passes that connection to the BaseModel overload.
 */
using SQLite;
using System.Threading.Tasks;

namespace BelriTro.Models.Base
{
    /// <summary>
    /// Model base for the Globals.Ble database; WorkoutsLog uses this one.
    /// </summary>
    public abstract class BaseModelBle : BaseModel
    {
        public static async Task<SQLiteAsyncConnection> GetConnection()
        {
            return await Globals.Ble.GetConnection();
        }

        /// <summary>
        /// Virtual so subclasses such as WorkoutsLog can set Updatedate before the insert.
        /// </summary>
        public virtual async Task Create()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await Create(conn);
        }

        public virtual async Task Update()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            // Update(conn) is also virtual, so a subclass override of the connection overload
            // still runs.
            await Update(conn);
        }

        public virtual async Task Delete()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await Delete(conn);
        }
    }
}
