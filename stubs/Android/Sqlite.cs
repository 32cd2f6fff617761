// A stand-in of the Android host for running the app on a plain .NET machine: Mono.Data.Sqlite,
// the ADO.NET SQLite provider of Xamarin.Android, handing on to Microsoft.Data.Sqlite. Only the
// members the app calls are here.
using System.Data;
using System.Data.Common;

namespace Mono.Data.Sqlite
{
    public sealed class SqliteConnection : DbConnection
    {
        readonly Microsoft.Data.Sqlite.SqliteConnection inner;

        static SqliteConnection()
        {
            SQLitePCL.Batteries_V2.Init();
        }

        public SqliteConnection(string connectionString)
        {
            inner = new Microsoft.Data.Sqlite.SqliteConnection(Translate(connectionString));
        }

        /// <summary>Creates an empty database file (replacing any file there).</summary>
        public static void CreateFile(string databaseFileName)
        {
            System.IO.File.WriteAllBytes(databaseFileName, new byte[0]);
        }

        /// <summary>
        /// Keeps the keys Microsoft.Data.Sqlite knows (Data Source, ...); Version is Mono's own.
        /// Pooling is off, as Mono's default: a pooled connection would outlive a database file
        /// that the app deletes and creates again.
        /// </summary>
        static string Translate(string connectionString)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = connectionString ?? string.Empty };
            var target = new Microsoft.Data.Sqlite.SqliteConnectionStringBuilder { Pooling = false };
            foreach (string key in source.Keys)
            {
                if (string.Equals(key, "version", System.StringComparison.OrdinalIgnoreCase))
                    continue;
                target[key] = source[key];
            }
            return target.ConnectionString;
        }

        public override string ConnectionString
        {
            get => inner.ConnectionString;
            set => inner.ConnectionString = Translate(value);
        }

        public override string Database => inner.Database;
        public override string DataSource => inner.DataSource;
        public override string ServerVersion => inner.ServerVersion;
        public override ConnectionState State => inner.State;

        public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);
        public override void Open() => inner.Open();
        public override void Close() => inner.Close();

        public new DbCommand CreateCommand() => inner.CreateCommand();

        protected override DbCommand CreateDbCommand() => inner.CreateCommand();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => inner.BeginTransaction(isolationLevel);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
