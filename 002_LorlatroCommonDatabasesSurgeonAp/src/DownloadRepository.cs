/*
 * Keeps a record of downloaded assets in a dedicated SQLite downloads database, behind
 * IDownloadRepository. The constructors take the ISQLite and IDevice services. The first instance
 * built while the static connection is still null opens an async connection that all later
 * instances share, and adding, removing and listing assets all go through it. Database creation
 * and update scripts use ISQLite's synchronous calls on the downloads database name. Listing
 * assets can upgrade an older schema in place by running an update script and retrying, while
 * refresh, delete and promote throw NotImplementedException.
 */
using Lorlatro.Common.Databases.SurgeonApp.Helpers;
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using SQLite;

namespace Lorlatro.Common.Databases.SurgeonApp
{
    /// <summary>
    /// This repository is standalone. This is becuase it's used in a common library for background processes.
    /// Infrequent installation instances do not make it worthwhile to associate the 2 libraries with a shared 
    /// interface.
    /// </summary>
    public class DownloadRepository : IDownloadRepository
    {
        /// <summary>
        /// Shared by every instance and assigned only in the constructor while still null, so the
        /// ISQLite given to the first instance decides the connection used by all later ones.
        /// </summary>
        private static SQLiteAsyncConnection ASYNC_CONNECTION;
        private SQLiteAsyncConnection _dbAsync;
        readonly ISQLite sqlite;
        IDevice localization;

        /// <summary>
        /// Opens its own connection to the downloads database on first read and reuses it
        /// afterwards; it is a separate object from the static connection.
        /// </summary>
        SQLiteAsyncConnection DbAsync
        {
            get
            {
                if (_dbAsync == null)
                {
                    _dbAsync = sqlite.GetAsyncConnection(DatabaseNames.DOWNLOADS_DATABASE_NAME);
                }
                return _dbAsync;
            }
        }
        /// <summary>
        /// This form pulls both dependencies from the service locator, so a locator must be
        /// configured before it is called.
        /// </summary>
        public DownloadRepository()
            :
                this(ServiceLocator.Current.GetInstance<ISQLite>(),
                     ServiceLocator.Current.GetInstance<IDevice>())
        {
        }

        public DownloadRepository(ISQLite sqlite , IDevice localization)
        {
            this.sqlite = sqlite;
            this.localization = localization;
            if (ASYNC_CONNECTION == null)
            {
                ASYNC_CONNECTION = this.sqlite.GetAsyncConnection(DatabaseNames.DOWNLOADS_DATABASE_NAME);
            }
        }

        public bool Exists
        {
            get
            {
                return this.sqlite.Exists(DatabaseNames.DOWNLOADS_DATABASE_NAME);
            }
        }

        /// <inheritdoc/>
        public bool BackupExists
        {
            // Checks for the temporary downloads database file, not the main one.
            get
            {
                return this.sqlite.Exists(DatabaseNames.TEMP_DOWNLOADS_DATABASE_NAME);
            }
        }


        public async Task CreateDatabaseAsync(CancellationToken ct)
        {
            try
            {
                // The file is created before the create script runs, since the script needs the
                // database to exist; both steps run on a thread-pool thread.
                await Task.Run(() =>
                {
                    sqlite.Create(DatabaseNames.DOWNLOADS_DATABASE_NAME);
                    sqlite.ExecuteNonQuery(DatabaseNames.DOWNLOADS_DATABASE_NAME, Sql.CreateDownloadDatabase);
                });
            }
            catch (Exception ex)
            {
                // The original exception is only logged; callers see an ApiException carrying the
                // GENERIC_ERROR key instead.
                Logging.Shared.Error(ex);
                throw new ApiException("GENERIC_ERROR");
            }
        }

        /// <summary>
        /// Refresh, delete, temp-delete and promote are not supported for downloads, so calling any
        /// of them through the interface fails at run time.
        /// </summary>
        public Task RefreshDatabaseAsync(CancellationTokenSource cts)
        {
            throw new NotImplementedException("RefreshDatabaseAsync not supported for download repository");
        }

        public Task DeleteDatabaseAsync(CancellationToken ct)
        {
            throw new NotImplementedException("DeleteDatabaseAsync not supported for download repository");
        }

        /// <inheritdoc/>
        public Task DeleteTempDatabaseAsync(CancellationToken ct)
        {
            throw new NotImplementedException("DeleteTempDatabaseAsync not supported for download repository");
        }

        public Task PromoteDatabaseAsync(CancellationToken ct, bool delete)
        {
            throw new NotImplementedException("PromoteDatabaseAsync not supported for download repository");
        }

        public bool RunUpdateScript(string sqlFileName)
        {
            // Blocks the caller until the script finishes by waiting on Result; errors are logged
            // with the script name and reported as false rather than thrown.
            return Task.Run(() =>
            {
                try
                {
                    sqlite.ExecuteNonQuery(DatabaseNames.DOWNLOADS_DATABASE_NAME, Sql.Read(sqlFileName));
                    return true;
                }
                catch (Exception ex)
                {
                    Logging.Shared.Error(ex, sqlFileName);
                    return false;
                }
            }).Result;
        }

        /// <inheritdoc />
        public async Task<bool> AddAsync(DownloadedAssetItem assetItem)
        {
            try
            {
                // The timestamp is local time in the current culture's default format, the status
                // enum is stored as its integer value, and the last argument is always an empty
                // string.
                string query = Sql.sa_insertOrReplaceDownloadedAsset(assetItem.Id,
                                                                     assetItem.Hash,
                                                                     assetItem.FileSize,
                                                                     DateTime.Now.ToString(),
                                                                     (int)assetItem.DownloadStatus,
                                                                     String.Empty);

                // Returns true when the statement affected at least one row.
                var result = await ASYNC_CONNECTION.ExecuteAsync(query).ConfigureAwait(false);
                if (result >= 1)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <inheritdoc />
        public async Task<bool> RemoveAsync(string id)
        {
            var query = Sql.sa_deleteDownloadedAsset(id);
            // A missing id gives zero affected rows and so false, not an exception.
            var affectedRows = await ASYNC_CONNECTION.ExecuteAsync(query).ConfigureAwait(false);
            if (affectedRows >= 1)
            {
                return true;
            }
            return false;
        }


        /// <inheritdoc />
        public async Task<IList<DownloadedAssetItem>> DownloadedAssets(string downloadStatus = "1,3,4")
        {
            try
            {
                // The downloadStatus argument is a comma-separated list handed straight to the
                // query builder; passing another list changes which rows come back.
                return await ASYNC_CONNECTION.QueryAsync<DownloadedAssetItem>(Sql.ak_downloadedAssets(downloadStatus)).ConfigureAwait(false);
            }
            catch (SQLiteException sqlex)
            {
                // The match is on exact message text, so a differently worded error skips the
                // upgrade. If the update script fails, or the error is any other SQLite error, the
                // query text is logged and the exception rethrown.
                if (sqlex.Message == "no such column: downloadstatus" && RunUpdateScript("1_4_0_Update.sql"))
                {
                    return await DownloadedAssets(downloadStatus).ConfigureAwait(false); // try calling again after altering the table
                }
                Logging.Shared.Error(sqlex, Sql.ak_downloadedAssets(downloadStatus));

                throw;
            }
            catch (Exception ex)
            {
                Logging.Shared.Error(ex, nameof(DownloadedAssets));
                throw;
            }
        }
    }
}
