using Common.Caching;

namespace Common.DependencyServices
{
    /// <summary>
    /// Opens the app's SQLite databases. GetConnection takes a bare name ("main" opens main.db3 in
    /// GetDatabaseFolderPath()); the caller owns the returned connection.
    /// </summary>
    public interface ISQLite
    {
        ExtendedSQLiteConnection GetConnection(string file);
        string GetDatabaseFolderPath();
    }
}
