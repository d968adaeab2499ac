/*
 * Base class for one SQLite database. Connect gets a connection by name from the platform
 * ISQLiteDb service, stores it in _connection, and then runs the subclass's InitDb. Every other
 * member depends on Connect having run first. Subclasses supply DbName and the init and reset
 * steps. The shared helpers run raw SQL over the same connection, and the last sync time is kept
 * in app config under a key built from DbName.
 */
using System;
using System.Threading.Tasks;
using BelriTro.Persistence;
using SQLite;
using Xamarin.Forms;
using CynoTix;
using CynoTix.assets.resources;

namespace BelriTro.Services.Database
{
    /// <summary>
    /// To implement for each database
    /// </summary>
    public abstract class BaseDbController
    {
        /// <summary>
        /// Assigned only by Connect and null until then, so the helpers below throw on the null if
        /// they are called earlier.
        /// </summary>
        protected SQLiteAsyncConnection _connection;

        /// <summary>
        /// Chooses which database the platform service opens and prefixes the last-sync config key,
        /// so two subclasses with the same name would share both.
        /// </summary>
        protected abstract string DbName { get; }
        public async Task<SQLiteAsyncConnection> GetConnection()
        {
            return _connection;
        }

        public async Task Reset()
        {
            await ResetDb();
        }

        public async Task Connect()
        {
            var dbService = DependencyService.Get<ISQLiteDb>();
            _connection = dbService.GetConnection(DbName);
            // InitDb runs only after _connection is assigned, so it can already use the
            // connection.
            await InitDb();
        }

        public async Task Disconnect()
        {
            try
            {
                // Clears the library's shared connection pool before closing. Any exception,
                // including a null _connection before Connect, goes to Globals.ManageException
                // instead of propagating.
                SQLiteAsyncConnection.ResetPool();
                await _connection.CloseAsync();
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }

        protected abstract Task ResetDb();
        protected abstract Task InitDb();

        public async Task<bool> TableExists(string tableName)
        {
            // Counts sqlite_master rows of type table with this name, with tableName bound as a
            // parameter.
            var tableCount = await _connection.ExecuteScalarAsync<long>("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = ?", tableName);
            if (tableCount == 0)
                return false;

            if (tableCount == 1)
                return true;

            throw new Exception(Languages.more_than_one_table_by_the_name_of + tableName + Languages.exists_in_the_database);
        }

        public async Task Truncate(string tableName)
        {
            var tableExists = await TableExists(tableName);
            // A missing table is skipped silently. DELETE without WHERE removes every row but
            // keeps the table.
            if (tableExists)
                await _connection.ExecuteAsync("DELETE FROM " + tableName);
        }

        public async Task<int> Count(string tableName, string term, string[] fields, string compareOperator)
        {
            var sql = "";
            object[] values = null;

            // Builds one OR-joined condition per field. For example, fields {"Name","City"} with
            // term "ab" and operator LIKE give " WHERE Name LIKE ? OR City LIKE ? " with both
            // values "%ab%". Any other operator binds term unchanged.
            if (fields != null && fields.Length > 0)
            {
                values = new object[fields.Length];

                for (int i = 0; i < fields.Length; i++)
                {
                    sql += (i == 0 ? " WHERE " : " OR ") + fields[i] + " " + compareOperator + " ? ";
                    values[i] = compareOperator.Equals("LIKE") ? "%" + term + "%" : term;
                }

                return await _connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM " + tableName + sql, values);
            }
            else
                return await _connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM " + tableName);
        }

        public async Task<DateTime> GetLastSync()
        {
            var lastSync = await Globals.AppConfig.GetValue<DateTime>(DbName + "_lastSync");        //app config value for lastsync
            // An unset config value comes back as default(DateTime) and is replaced by a DateTime
            // built from Globals.FIRST_TICK.
            return lastSync == default(DateTime) ? new DateTime(Globals.FIRST_TICK) : lastSync;
        }

        public async Task SetLastSync()
        {
            // Stored as the current-culture string of UtcNow, which GetLastSync reads back through
            // GetValue<DateTime>.
            await Globals.AppConfig.SetValue(DbName + "_lastSync", DateTime.UtcNow.ToString());
        }


    }
}
