/*
 * Handles SQLite database files by name: opening an async connection, optionally with a second
 * attached database, plus create, drop, exists, promote-from-temp, backup, raw non-query execution
 * and closing connections.
 */
using SQLite;

namespace Lorlatro.Common.Interfaces
{
    public interface ISQLite
    {
        SQLiteAsyncConnection GetAsyncConnection(string databaseName, string attachedDatabaseName = null);

        string GetPath();
        bool Exists(string database);
        void Create(string database);
        void Drop(string database);
        void Promote(string tempFileName, string liveFileName);
        void Backup(string originalFileName, string backupFileName);
        void ExecuteNonQuery(string databaseName, string text);
        void CloseDatabaseConnections();
    }
}
