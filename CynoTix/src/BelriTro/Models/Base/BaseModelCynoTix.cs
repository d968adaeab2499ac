/*
 * Adds parameterless Create, Update and Delete that await the connection from Globals.Db and
 * forward to the BaseModel overloads taking a connection. Because they are virtual, a subclass can
 * run its own steps before the save.
 */
using SQLite;
using System.Threading.Tasks;

namespace BelriTro.Models.Base
{
    public abstract class BaseModelCynoTix : BaseModel
    {
        public static async Task<SQLiteAsyncConnection> GetConnection()
        {
            return await Globals.Db.GetConnection();
        }

        public virtual async Task Create()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await Create(conn);
        }

        public virtual async Task Update()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await Update(conn);
        }

        public virtual async Task Delete()
        {
            SQLiteAsyncConnection conn = await GetConnection();
            await Delete(conn);
        }
    }
}
