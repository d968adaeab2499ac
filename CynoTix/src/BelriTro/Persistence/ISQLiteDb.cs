using SQLite;

namespace BelriTro.Persistence
{
    /// <summary>
    /// Platform service (DependencyService) that opens the SQLite file of the given name.
    /// </summary>
    public interface ISQLiteDb
    {
        SQLiteAsyncConnection GetConnection(string dbName);
    }
}
