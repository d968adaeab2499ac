/*
 * Keeps application settings as name and value rows in the SQLite Config table, keyed by Name. The
 * helpers look a row up by name and create it when absent, but return different things:
 * CreateIfMissing gives 2 if the row exists, 1 if it was created and 0 after a handled exception.
 * FindByNameOrDefault returns the stored row or stores the given default, and CreateOrUpdate
 * writes only when the value differs and reports whether it wrote.
 */
using Newtonsoft.Json.Linq;
using BelriTro.Models.Base;
using BelriTro.Services.Cloud;
using System;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace BelriTro.Models
{
    /// <summary>
    /// TABELLA DELLA CONFIGURAZIONE APPLICATIVA
    /// </summary>
    [Table("Config")]
    public class Config : BaseModelCynoTix
    {

        [PrimaryKey]
        public String Name { get; set; }


        public String Value { get; set; }
        public async Task<int> CreateIfMissing()
        {
            try
            {
                // Name is the primary key, so the count is 0 or 1.
                long res = await (await Config.GetConnection()).ExecuteScalarAsync<long>("SELECT COUNT(*) FROM Config WHERE Name = ?", new object[]
                {
                    Name
                });
                int result;
                if (res > 0L)
                {
                    result = 2;
                }
                else
                {
                    await Create();
                    result = 1;
                }
                return result;
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }
            return 0;
        }

        /// <summary>
        /// Null results from a missing connection, a missing row or a handled exception look the
        /// same to callers.
        /// </summary>
        public static async Task<Config> FindByName(String name)
        {
            try
            {
                SQLiteAsyncConnection conn = await Config.GetConnection();
                if (conn == null)
                {
                    return null;
                }
                return await (from x in conn.Table<Config>()
                              where x.Name == name
                              select x).FirstOrDefaultAsync();
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex, "");
            }
            return null;
        }


        /// <summary>
        /// Exceptions here are not caught and reach the caller.
        /// </summary>
        public static async Task<Config> FindByNameOrDefault(String name, String value)
        {
            var config = await (await GetConnection()).Table<Config>().Where(x => x.Name == name).FirstOrDefaultAsync();
            if (config == null)
            {
                config = new Config
                {
                    Name = name,
                    Value = value
                };
                await config.Create();
            }
            return config;
        }

        /// <summary>
        /// UTILITY PER AGGIORNARE PARAMETRI DI CONFIGURAZIONE
        /// </summary>
        public static async Task<bool> CreateOrUpdate(String name, String value)
        {
            var cfg = await FindByName(name);

            if (cfg != null)
            {
                // String.Compare is case-sensitive, so a change of case alone triggers an update.
                if (String.Compare(cfg.Value, value) != 0)
                {
                    cfg.Value = value;
                    await cfg.Update();
                    return true;
                }
            }
            else
            {
                // Also reached when FindByName returned null after a handled exception.
                cfg = new Config() { Name = name, Value = value };
                await cfg.Create();
                return true;
            }
            return false;
        }
    }
}
