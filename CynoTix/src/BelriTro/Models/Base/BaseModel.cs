/*
 * Abstract base for SQLite-net models. Create, Update and Delete pass the instance to the given
 * async connection, so the table and key come from the subclass's mapping attributes. ToJsonString
 * serializes the instance with Newtonsoft.
 */
using Newtonsoft.Json.Linq;
using SQLite;
using System;
using System.Threading.Tasks;

namespace BelriTro.Models.Base
{
    public abstract class BaseModel
    {

        public virtual async Task Create(SQLiteAsyncConnection connection)
        {
            await connection.InsertAsync(this);
        }

        public virtual async Task Update(SQLiteAsyncConnection connection)
        {
            await connection.UpdateAsync(this);
        }

        public virtual async Task Delete(SQLiteAsyncConnection connection)
        {
            await connection.DeleteAsync(this);
        }

        public string ToJsonString()
        {
            return JObject.FromObject(this).ToString();
        }
    }
}
