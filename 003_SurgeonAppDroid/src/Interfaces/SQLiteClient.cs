/*
 * Opens and manages SQLite database files kept in the IDevice database folder, obtained from the
 * service locator. The static constructor reads that folder once, so an IDevice must be registered
 * before this class is first used. Every method then joins the folder with a bare file name.
 * GetAsyncConnection can attach a second database under an alias built from its file name. Backup
 * and Promote copy files over one another within the same folder.
 */
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using System;
using SQLite;
using System.Data;
using Mono.Data.Sqlite;
using Android.Util;
using System.Threading.Tasks;

namespace SurgeonApp.Droid.Interfaces
{
    public class SQLiteClient : ISQLite
    {
        private static readonly string path;
        private static IDevice __device = null;
        private static IDevice device
        {
            get
            {
                if (__device == null)
                {
                    __device = ServiceLocator.Current.GetInstance<IDevice>();
                }

                return __device;
            }
        }

        private static string __databaseFolder;
        /// <summary>
        /// Read lazily from the same DatabasePath as path, which ends in a slash, so file names are
        /// appended directly.
        /// </summary>
        private static string databaseFolder
        {
            get
            {
                if (string.IsNullOrEmpty(__databaseFolder))
                {
                    __databaseFolder = device.DatabasePath;
                }

                return __databaseFolder;
            }
        }

        static SQLiteClient()
        {
            path = device.DatabasePath;
        }

        public SQLiteAsyncConnection GetAsyncConnection(string databaseName, string attachedDatabaseName)
        {
            // Create opens the file or makes it if missing; SharedCache lets connections to the
            // same file share one cache.
            var connection = new SQLiteAsyncConnection(string.Format("{0}{1}", path, databaseName)
                                           , SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.NoMutex);
            // With an attached name, the attach runs synchronously before the connection is
            // returned.
            if (string.IsNullOrEmpty(attachedDatabaseName))
                return connection;

            AttachDatabase(connection, attachedDatabaseName);
            return connection;
        }

        public string GetPath()
        {
            return path;
        }

        public void Create(string databaseName)
        {
            // Makes an empty database file at the folder path plus name.
            SqliteConnection.CreateFile(string.Format("{0}{1}", path, databaseName));
        }

        public bool Exists(string databaseName)
        {
            try
            {
                // Only a file with content counts: for a missing file, Length throws and the catch
                // returns false, and an empty file returns false too.
                System.IO.FileInfo fInfo = new System.IO.FileInfo(string.Format("{0}{1}", path, databaseName));
                if (fInfo != null && fInfo.Length > 0)
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Drop(string databaseName)
        {
            System.IO.File.Delete(string.Format("{0}{1}", path, databaseName));
        }

        public void Backup(string originalFileName, string backupFileName)
        {
            // A missing original is skipped; an existing backup file is overwritten.
            if (System.IO.File.Exists(databaseFolder + originalFileName))
            {
                System.IO.File.Copy(databaseFolder + originalFileName, databaseFolder + backupFileName, true);
            }
        }

        public void Promote(string tempFileName, string liveFileName)
        {
            // Overwrites the live file with the temporary one; the temporary file stays in place.
            System.IO.File.Copy(databaseFolder + tempFileName, databaseFolder + liveFileName, true);
        }

        /// <summary>
        /// The file path is bound to the ? parameter; only the alias is formatted into the text as
        /// a quoted identifier.
        /// </summary>
        private const string attachQuery = "ATTACH DATABASE ? AS \"{0}\";";
        public bool AttachDatabase(SQLiteAsyncConnection connection, string databaseName)
        {
            // Runs the async attach on the thread pool and blocks on Result, so the method returns
            // only after the attach finishes.
            return Task.Run(async () => {
                // The alias is the file name up to its first dot, with inner quotes doubled:
                // "content.db" gives ATTACH DATABASE ? AS "content".
                var query = string.Format(attachQuery,
                            databaseName.Split('.')[0].Replace("\"", "\"\""));
                try
                {
                    // Binds the full path: database folder plus file name.
                    if (await connection.ExecuteAsync(query, GetPath() + databaseName).ConfigureAwait(false) >= 0)
                        return true;

                    return false;
                }
                catch(SQLiteException e)
                {
                    //Database is already attached. pretend all is well.
                    if (e.HResult == -2146233088)
                        return true;

                    return false;
                }
                catch(Exception e)
                {
                    return false;
                }
            }).Result;
        }

        public void ExecuteNonQuery(string databaseName, string text)
        {
            // Uses a separate Mono.Data.Sqlite connection, opened and closed for this one
            // statement, rather than the async connections.
            using (IDbConnection dbConnection = new SqliteConnection(string.Format("Data Source={0};Version=3;", path + databaseName)))
            {
                dbConnection.Open();

                using (IDbCommand dbCmd = ((SqliteConnection)dbConnection).CreateCommand())
                {
                    dbCmd.CommandText = text;
                    dbCmd.CommandType = CommandType.Text;
                    dbCmd.ExecuteNonQuery();
                }
                dbConnection.Close();
            }
        }

        public void CloseDatabaseConnections()
        {
            SQLiteAsyncConnection.ResetPool();
        }
    }
}
