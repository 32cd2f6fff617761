/*
 * Keeps the recent-search list in the support SQLite database and can create that database from
 * its script. There are two connections. One is static, opened by the first constructor call and
 * shared by every instance, and all recent-search methods use it. The other is DbAsync, opened
 * lazily for each instance. Only AddRecentSearch takes the static AsyncLock; the other queries run
 * without it. SQL errors are logged with the statement text and rethrown. The refresh, delete and
 * promote members of the repository contract throw NotImplementedException.
 */
using static Lorlatro.Common.Databases.SurgeonApp.Helpers.Logging;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Newtonsoft.Json;
using SQLite;
using SurgeonApp.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lorlatro.Common.Databases.SurgeonApp
{
	public partial class SupportRepository : ISupportRepository, IRepository
	{
        /// <summary>
        /// Opened by the first SupportRepository constructed and then shared by all instances, and
        /// every recent-search method goes through this connection.
        /// </summary>
        static SQLiteAsyncConnection ASYNC_CONNECTION;

        SQLiteAsyncConnection _dbAsync;

        /// <summary>
        /// Opens its connection on first read and keeps it for this instance, separate from
        /// ASYNC_CONNECTION.
        /// </summary>
        SQLiteAsyncConnection DbAsync
        {
            get
            {
                if (this._dbAsync == null)
                {
                    this._dbAsync = sqlite.GetAsyncConnection(Lorlatro.Common.Helpers.DatabaseNames.SUPPORT_DATABASE_NAME);
                }
                return this._dbAsync;
            }
        }

        /// <summary>
        /// The parameterless form resolves ISQLite from the service locator, so a registration must
        /// exist before this constructor runs.
        /// </summary>
        public SupportRepository() : this(ServiceLocator.Current.GetInstance<ISQLite>()) { }
        public SupportRepository(ISQLite sqlite)
        {
            this.sqlite = sqlite;

            // Because of the null check, later instances reuse the first connection even if they
            // receive a different ISQLite.
            if (ASYNC_CONNECTION == null)
                ASYNC_CONNECTION = this.sqlite.GetAsyncConnection(DatabaseNames.SUPPORT_DATABASE_NAME);
        }

        // Internal services that will get injected
        readonly ISQLite sqlite;

        // Mutex
        static readonly AsyncLock Mutex = new AsyncLock();

        public bool Exists
        {
            get
            {
                return this.sqlite.Exists(Lorlatro.Common.Helpers.DatabaseNames.SUPPORT_DATABASE_NAME);
            }
        }

        /// <summary>
        /// Checks the backup db
        /// </summary>
        public bool BackupExists
        {
            get
            {
                return this.sqlite.Exists(DatabaseNames.TEMP_SUPPORT_DATABASE_NAME);
            }
        }

        /// <summary>
        /// Creates the file and runs the creation script on a worker thread. Any failure is logged
        /// and replaced by ApiException "GENERIC_ERROR", so callers never see the original
        /// exception type.
        /// </summary>
        public async Task CreateDatabaseAsync(CancellationToken ct)
        {
            // No DBAsync here because we want to guarantee we are CREATING the DB on the filesystem here.

            try
            {
                await Task.Run(() =>
                {
                    this.sqlite.Create(Lorlatro.Common.Helpers.DatabaseNames.SUPPORT_DATABASE_NAME);
                    // do anything else necessary to get the new db ready, white glove style
                    sqlite.ExecuteNonQuery(DatabaseNames.SUPPORT_DATABASE_NAME, Scripts.Sql.CreateSupportDatabase);
                });
            }
            catch (System.Exception e)
            {
                e.Error();
                throw new ApiException("GENERIC_ERROR");
            }
        }

        /// <summary>
        /// These members exist to satisfy the repository contract, and each one throws for this
        /// database.
        /// </summary>
        public Task RefreshDatabaseAsync(CancellationTokenSource cts)
        {
            throw new System.NotImplementedException("RefreshDatabaseAsync not supported for support repository");
        }

        public Task DeleteDatabaseAsync(CancellationToken ct)
        {
            throw new System.NotImplementedException("DeleteDatabaseAsync not supported for support repository");
        }

        public Task DeleteTempDatabaseAsync(CancellationToken ct)
        {
            throw new System.NotImplementedException("DeleteTempDatabaseAsync not supported for support repository");
        }

        public Task PromoteDatabaseAsync(CancellationToken ct, bool delete)
        {
            throw new System.NotImplementedException("PromoteDatabaseAsync not supported for support repository");
        }

        /// <summary>
        /// Reads the named script and runs it against the support database. It returns true on both
        /// the success path and the exception path.
        /// </summary>
        public bool RunUpdateScript(string sqlFileName)
        {
            try
            {
                Scripts.Sql.Read(sqlFileName);
                sqlite.ExecuteNonQuery(DatabaseNames.SUPPORT_DATABASE_NAME, Scripts.Sql.Read(sqlFileName));
                return true;
            }
            catch (System.Exception)
            {
                // file probably isn't there
                return true;
            }
        }

        /// <summary>
        /// Add a new recent search to the database, replacing an existing entry with the same query.
        /// </summary>
        /// <param name="recentSearch"></param>
        /// <returns></returns>
        public async Task AddRecentSearch(RecentSearch recentSearch)
        {
            // A null entry is ignored rather than reported.
            if (recentSearch == null) return;

            try
            {
                // The static lock keeps the removal and the insertion together, so two locked adds
                // of the same query cannot interleave and both insert.
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Removing any row with the same query first makes this an upsert: adding
                    // "knee" twice leaves one row carrying the newer date.
                    await ASYNC_CONNECTION.ExecuteAsync(Scripts.Sql.sa_removeRecentSearch(recentSearch.Query)).ConfigureAwait(false);

                    // The fields go to Sql.sa_insertRecentSearch, which builds the statement text,
                    // and Date travels as its ToString() string.
                    int result = await ASYNC_CONNECTION.ExecuteAsync(Scripts.Sql.sa_insertRecentSearch(
                                recentSearch.Query,
                                recentSearch.Text1,
                                recentSearch.Text2,
                                recentSearch.Date.ToString())).ConfigureAwait(false);
                }
            }
            catch (System.Exception) { throw; }
            return;
        }

        /// <summary>
        /// Clear the entire recent search table
        /// </summary>
        /// <returns></returns>
        public async Task<int> ClearRecentSearch()
        {
            try
            {
                // Returns the number of rows removed, as reported by ExecuteAsync, and runs
                // without taking the lock.
                return await ASYNC_CONNECTION.ExecuteAsync(Scripts.Sql.sa_clearRecentSearch()).ConfigureAwait(false);
            }
            catch (SQLiteException exc)
            {
                // The statement is rebuilt so the log shows the SQL that failed; other exceptions
                // are logged without it.
                exc.Error(Scripts.Sql.sa_clearRecentSearch());
                throw;
            }
            catch (System.Exception exc)
            {
                exc.Error();
                throw;
            }
        }

        /// <summary>
        /// Deletes a search entry from the repository
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<int> DeleteRecentSearch(string id)
        {
            try
            {
                // Deletes by id rather than by query text and returns the affected row count,
                // which is 0 when no row matches.
                return await ASYNC_CONNECTION.ExecuteAsync(Scripts.Sql.sa_deleteRecentSearchById(id)).ConfigureAwait(false);
            }
            catch (SQLiteException exc)
            {
                exc.Error(Scripts.Sql.sa_deleteRecentSearchById(id));
                throw;
            }
            catch (System.Exception exc)
            {
                exc.Error();
                throw;
            }
        }

        /// <summary>
        /// Delete the N oldest recent entries
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public async Task<int> PurgeRecentSearch(int count)
        {
            try
            {
                // count is interpreted inside the statement that sa_deleteRecentSearch builds, and
                // the return value is how many rows it removed.
                return await ASYNC_CONNECTION.ExecuteAsync(Scripts.Sql.sa_deleteRecentSearch(count)).ConfigureAwait(false);
            }
            catch (SQLiteException exc)
            {
                exc.Error(Scripts.Sql.sa_deleteRecentSearch(count));
                throw;
            }
            catch (System.Exception exc)
            {
                exc.Error();
                throw;
            }
        }

        /// <summary>
        /// Search the recent search table and return matching results
        /// </summary>
        /// <param name="query"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public async Task<IList<RecentSearch>> GetRecentSearch(string query, int count)
        {
            try
            {
                // Returns whatever rows the built query yields, or an empty list when none match,
                // with query and count interpreted by sa_recentSearch.
                return await ASYNC_CONNECTION.QueryAsync<RecentSearch>(Scripts.Sql.sa_recentSearch(query, count)).ConfigureAwait(false);

            }
            catch (SQLiteException exc)
            {
                exc.Error(Scripts.Sql.sa_recentSearch(query, count));
                throw;
            }
            catch (System.Exception exc)
            {
                exc.Error();
                throw;
            }
        }
    }
}
