using static Lorlatro.Common.Databases.SurgeonApp.Helpers.Logging;
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Databases.SurgeonApp.Services;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SQLite;
using SurgeonApp.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lorlatro.Common.Databases.SurgeonApp
{
	public partial class FavoritesRepository : IFavoritesRepository
	{
        // Constant strings used for analytics 
		const string ANALYTIC_CATEGORY = "Favorites_Database_Builder";
		
        // Database names
		static string DATABASE_NAME = "LorlatroAppCollections.db";
		/// <summary>
		/// The new database is built and filled under this name, then promoted to DATABASE_NAME.
		/// </summary>
		static string TEMP_DATABASE_NAME = "backup_LorlatroAppCollections.db";
		
        // Active database instances for async connection
		SQLiteAsyncConnection _dbAsync;
		SQLiteAsyncConnection _queryDB;

        // Internal services that will get injected
		readonly ISQLite sqlite;
		readonly IDevice localization;
		readonly ApiClientParameters apiClientParameters;
		readonly IAnalytics analytics;
		readonly ILog log;

		// Lock mutex 
		static readonly AsyncLock Mutex = new AsyncLock();

		#region Properties
		/// <summary>
		/// Opened lazily on the backup file. Every read and write in this class that goes through
		/// it hits the backup, not the live database.
		/// </summary>
		SQLiteAsyncConnection DbAsync
		{
			get
			{
				if (this._dbAsync == null)
				{
					this._dbAsync = this.sqlite.GetAsyncConnection(TEMP_DATABASE_NAME);
				}
				return this._dbAsync;
			}
		}

		/// <summary>
		/// Opened lazily on the live database file.
		/// </summary>
		SQLiteAsyncConnection QueryDB
		{
			get
			{
				if (this._queryDB == null)
				{
					this._queryDB = this.sqlite.GetAsyncConnection(DATABASE_NAME);
				}
				return this._queryDB;
			}
		}
		#endregion

		#region Constructor
		public FavoritesRepository(ISQLite sqlite, IDevice localization, IAnalytics analytics, IApiParameters apiClientParameters, ILog log)
		{
			this.sqlite = sqlite;
			this.localization = localization;
			this.analytics = analytics;
			this.log = log;
			this.apiClientParameters = apiClientParameters.Get();
		}

		~FavoritesRepository()
		{ }

		public bool Exists
		{
			get
			{
				return this.sqlite.Exists(DATABASE_NAME);
			}
		}

		public bool BackupExists
		{
			get
			{
				return this.sqlite.Exists(TEMP_DATABASE_NAME);
			}
		}
		#endregion

		/// <summary>
		/// Creates the backup file and its schema on a pool thread. Any failure is logged and
		/// rethrown as ApiException GENERIC_ERROR.
		/// </summary>
		public async Task CreateDatabaseAsync(CancellationToken ct)
		{
			// No DBAsync here because we want to guarantee we are CREATING the DB on the filesystem here.

			try
			{
				await Task.Run(() =>
				{
					this.sqlite.Create(TEMP_DATABASE_NAME);

					// do anything else necessary to get the new db ready, white glove style
					sqlite.ExecuteNonQuery(TEMP_DATABASE_NAME, Sql.CreateFavoritesDatabase);

				}).ConfigureAwait(false);
			}
			catch (Exception e)
			{
				e.Error();
				throw new ApiException("GENERIC_ERROR");
			}
		}

		public async Task RefreshDatabaseAsync(CancellationTokenSource cts)
		{
			List<Task> tasks = new List<Task>();

			CancellationToken localToken = cts.Token;
			try
			{	// Fill all the tables.

                // The token only keeps the task from starting. Once running,
                // PopulateCollectionsAsync never sees it.
                tasks.Add(Task.Run(PopulateCollectionsAsync, localToken));

                // Wait until all task are completed to continue.
                await Task.WhenAll(tasks).ConfigureAwait(false);
			}
			catch (OperationCanceledException)
			{ throw; }
			catch (Exception e)
			{
				// Cancels the caller's source so other work tied to it stops as well. An
				// ApiException passes through unchanged; anything else becomes GENERIC_ERROR.
				if ((!cts.IsCancellationRequested))
				{
					cts.Cancel();
				}
				if (e is ApiException) {
					throw;
				} 
				else {
					throw new ApiException("GENERIC_ERROR");
				}
			}
		}

		public async Task DeleteDatabaseAsync(CancellationToken ct)
		{
            // No DBAsync here because we want to guarantee we are DELETING the DB on the filesystem here.

			try
			{
                this.sqlite.Drop(DATABASE_NAME);
			}
			catch
			{
				throw new ApiException("GENERIC_ERROR");
			}

		}

        public async Task DeleteTempDatabaseAsync(CancellationToken ct)
		{
            // No DBAsync here because we want to guarantee we are DELETING the DB on the filesystem here.

			try
			{
                this.sqlite.Drop(TEMP_DATABASE_NAME);
			}
			catch
			{
				throw new ApiException("GENERIC_ERROR");
			}

		}

		/// <summary>
		/// The backup should be fully built before this runs. When delete is true, the backup file
		/// is dropped after promotion.
		/// </summary>
		public async Task PromoteDatabaseAsync(CancellationToken ct, bool delete)
		{
            // No DBAsync here because we want to guarantee we are working on the DB on the filesystem here.

			try
			{
				this.sqlite.Promote(TEMP_DATABASE_NAME, DATABASE_NAME);

				if (delete)
				{
					this.sqlite.Drop(TEMP_DATABASE_NAME);
				}
			}
			catch
			{
				throw new ApiException("GENERIC_ERROR");
			}

		}

		/// <summary>
		/// The whole table is read under the lock and then paged in memory. For example, rows 50
		/// with skip 50 returns items 51 to 100.
		/// </summary>
		public async Task<IList<Collection>> GetCollectionsAsync(int rows = 50, int skip = 0)
        {
            List<Collection> collections;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                collections = await DbAsync.QueryAsync<Collection>(Sql.Collections()).ConfigureAwait(false);
            }

            return collections.Skip(skip).Take(rows).ToList();
        }

        /// <summary>
        /// Adds the collection, or replaces the one that has its id, where GetCollectionsAsync
        /// reads them.
        /// </summary>
        public async Task SaveCollectionAsync(Collection collection)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Keyed on id, so saving an existing id overwrites that row instead of adding a
                // second one.
                await DbAsync.ExecuteAsync("INSERT OR REPLACE INTO collections (id, title, content, creationdate, editdate, url, thumbnail, image) VALUES (?, ?, ?, ?, ?, ?, ?, ?)",
                    collection.Id, collection.Title, collection.Content, collection.CreationDate, collection.EditDate, collection.Url, collection.Thumbnail, collection.Image).ConfigureAwait(false);
            }
        }

        public async Task DeleteCollectionAsync(Collection collection)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Assets are removed first so that no asset row is left referring to a removed
                // collection.
                await DbAsync.ExecuteAsync("DELETE FROM collectionassets WHERE collectionid = ?", collection.Id).ConfigureAwait(false);
                await DbAsync.ExecuteAsync("DELETE FROM collections WHERE id = ?", collection.Id).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns true even when the script cannot be read or fails to run, so callers cannot tell
        /// whether it was applied.
        /// </summary>
        public bool RunUpdateScript(string sqlFileName)
		{
			try
			{
				Sql.Read(sqlFileName);
				this.sqlite.ExecuteNonQuery(DATABASE_NAME, Sql.Read(sqlFileName));
				return true;
			}
			catch (Exception)
			{ // file probably isn't there
				return true;
			}
		}
    }
}
