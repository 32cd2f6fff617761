/*
 * Builds and refreshes local SQLite asset databases from a remote API. Most populate methods fetch
 * one entity set through a lazily created API client and bulk-insert it into the temp database.
 * The current-feature path instead writes to the main database, and it fetches a single asset or
 * collection only when a read-only repository reports it missing. RefreshDatabaseAsync starts
 * every entity populate at once and awaits them together; the Insert helpers take a static
 * AsyncLock so their writes to the temp connection run one at a time. Each populate logs failures
 * through HandleException, sends a timing on success and rethrows, so one failing set faults the
 * whole refresh, which then cancels outstanding requests.
 */
using Lorlatro.Common.Databases.SurgeonApp.Dtos;
using Lorlatro.Common.Databases.SurgeonApp.Helpers;
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Databases.SurgeonApp.Services;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SurgeonApp.Common;
using AssetType = Lorlatro.Common.Databases.SurgeonApp.Dtos.AssetType;
using Feature = Lorlatro.Common.Databases.SurgeonApp.Dtos.Feature;

namespace Lorlatro.Common.Databases.SurgeonApp
{
    /// <summary>
    /// Only the single-argument constructor assigns device, and PopulateAssetTypesAsync reads
    /// device to title the virtual collections type, so a full refresh needs an instance built that
    /// way.
    /// </summary>
    public class SyncRepository : IAssetRepository
    {
        /// <summary>
        /// Static, so it is shared by every SyncRepository instance: database creation and all
        /// Insert helpers in any instance wait on the same lock, not just those of one object.
        /// </summary>
        static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Backing field for TempDbAsync; stays null until the first temp-database access opens the
        /// connection.
        /// </summary>
        private SQLite.SQLiteAsyncConnection _tempDbAsync;
        /// <summary>
        /// Backing field for DbAsync, the main database connection, opened on first use in the same
        /// way.
        /// </summary>
        private SQLite.SQLiteAsyncConnection _dbAsync;
        private LorlatroApiClient _apiClient;
        private IReadOnlyAssetRepository _assetRepository;
        /// <summary>
        /// Supplies the settings the API client is built from; it is read once, when apiClient is
        /// first accessed.
        /// </summary>
        private readonly IApiParameters parameters;
        private readonly IAnalytics analytics;
        private readonly ISQLite sqlite;
        private readonly ILog log;
        /// <summary>
        /// Either the caller's token source or a fresh one; it is handed to the API client on
        /// construction, so that client's cancellation follows this source rather than the one
        /// passed to RefreshDatabaseAsync.
        /// </summary>
        private readonly CancellationTokenSource cts;
        private readonly IDevice device;

        /// <summary>
        /// Category under which every populate method reports its elapsed time to analytics.
        /// </summary>
        private const string ANALYTIC_CATEGORY = "Asset_Database_Builder";

        /// <summary>
        /// Asset type id to filter order, applied by UpdateAssetTypesFilterOrder after asset types
        /// are inserted. The first key is the id of the virtual root type that
        /// PopulateAssetTypesAsync adds, so it always exists in the table and receives order 1; a
        /// key with no matching row updates nothing.
        /// </summary>
        private static Dictionary<string, int> filterOrders = new Dictionary<string, int>
        {
            { "SURGEON_APP_COLLECTIONS", 1 },
            { "VID", 2 },
            { "ANI", 3 },
            { "PRE", 4 },
            { "PDV", 5 },
            { "PEA", 6 },
            { "SUT", 7 },
            { "BRO", 8 },
            { "SUN", 9 }
        };

        /// <summary>
        /// Opened through ISQLite on first access and cached for the life of the instance; every
        /// temp-database write in this class goes through it.
        /// </summary>
        private SQLite.SQLiteAsyncConnection TempDbAsync => _tempDbAsync ?? (_tempDbAsync = sqlite.GetAsyncConnection(DatabaseNames.TEMP_DATABASE_NAME));
        /// <summary>
        /// Main-database connection, used only by the current-feature path, which inserts single
        /// features, assets and collections.
        /// </summary>
        private SQLite.SQLiteAsyncConnection DbAsync => _dbAsync ?? (_dbAsync = sqlite.GetAsyncConnection(DatabaseNames.DATABASE_NAME));
        /// <summary>
        /// Created on first use from parameters.Get() and the constructor's token source, then
        /// reused; CancelAllRequests in RefreshDatabaseAsync acts on this same instance.
        /// </summary>
        private LorlatroApiClient apiClient => _apiClient ?? (_apiClient = new LorlatroApiClient(parameters.Get(), cts, log));

        /// <summary>
        /// Built on first access with a null argument and cached; only PopulateCurrentFeatureAsync
        /// uses it, for the count lookups that decide whether a row must be fetched.
        /// </summary>
        private IReadOnlyAssetRepository assetRepository => _assetRepository = _assetRepository ?? new Repository(null);
        private CancellationTokenSource cancellationTokenSource => cts;

        /// <summary>
        /// Resolves every dependency from the service locator, so the locator must be configured
        /// before construction; device is resolved here as well.
        /// </summary>
        public SyncRepository(CancellationTokenSource cts)
            : this(ServiceLocator.Current.GetInstance<ISQLite>(), ServiceLocator.Current.GetInstance<IAnalytics>(), ServiceLocator.Current.GetInstance<IApiParameters>(), ServiceLocator.Current.GetInstance<ILog>(), cts)
        {
            device = ServiceLocator.Current.GetInstance<IDevice>();
        }

        /// <summary>
        /// A null sqlite, analytics or parameters argument throws ArgumentException; a null log
        /// falls back to Logging.Shared and a null token source is replaced by a new one, so
        /// neither later needs a null check.
        /// </summary>
        public SyncRepository(ISQLite sqlite, IAnalytics analytics, IApiParameters parameters, ILog log, CancellationTokenSource cts)
        {
            this.sqlite = sqlite ?? throw new ArgumentException("ISqlite not provided");
            this.analytics = analytics ?? throw new ArgumentException("IAnalytics not provided");
            this.parameters = parameters ?? throw new ArgumentException("IApiParameters not provided");
            this.log = log ?? Logging.Shared;
            this.cts = cts ?? new CancellationTokenSource();
        }
        #region overrides
        /// <summary>
        /// The finalizer only logs and drops the reference when an API client was created; it does
        /// not close either database connection.
        /// </summary>
        ~SyncRepository()
        {
            if (_apiClient != null)
            {
                Logging.Shared.Info("Finalizing Repository");
                _apiClient = null;
            }
        }
        #endregion overrides
        #region Check DB Exists
        /// <summary>
        /// Checks for the main database; BackupExists below checks for the temp database that the
        /// refresh fills.
        /// </summary>
        public bool Exists => sqlite.Exists(DatabaseNames.DATABASE_NAME);
        public bool BackupExists => sqlite.Exists(DatabaseNames.TEMP_DATABASE_NAME);
        #endregion Check DB Exists

        #region Database Management

        /// <summary>
        /// Creates a new AssetDatabase
        /// </summary>
        /// <returns></returns>
        public async Task CreateDatabaseAsync(CancellationToken ct)
        {
            // Any failure is logged and then replaced by ApiException("GENERIC_ERROR"), so callers
            // see only that code and not the original exception.
            try
            {
                // Runs the synchronous ISQLite calls on the thread pool; the token parameter is
                // not passed in, so the work is not cancelled by it.
                await Task.Run(async () =>
                {
                    // Holding the shared lock keeps schema creation from interleaving with Insert
                    // helpers that may already be writing to the temp database.
                    using (await Mutex.LockAsync().ConfigureAwait(false))
                    {
                        // Creates the temp database, not the main one, and then runs the schema
                        // script against it; refresh data is written there.
                        sqlite.Create(DatabaseNames.TEMP_DATABASE_NAME);
                        sqlite.ExecuteNonQuery(DatabaseNames.TEMP_DATABASE_NAME, Sql.CreateAssetDatabase);
                    }
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw new ApiException("GENERIC_ERROR");
            }
        }

        /// <summary>
        /// Deletes the main database
        /// </summary>
        /// <returns></returns>
        public async Task DeleteDatabaseAsync(CancellationToken ct)
        {
            // Same wrapping as CreateDatabaseAsync: failures are logged and surface as
            // ApiException("GENERIC_ERROR"). No lock is taken here.
            try
            {
                await Task.Run(() =>
                {
                    sqlite.Drop(DatabaseNames.DATABASE_NAME);
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw new ApiException("GENERIC_ERROR");
            }
        }

        /// <summary>
        /// Deletes the temp database
        /// </summary>
        /// <returns></returns>
        public async Task DeleteTempDatabaseAsync(CancellationToken ct)
        {
            // Drops the temp database; like the main-database delete, it runs on the thread pool
            // without the shared lock.
            try
            {
                await Task.Run(() =>
                {
                    sqlite.Drop(DatabaseNames.TEMP_DATABASE_NAME);
                });
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw new ApiException("GENERIC_ERROR");
            }
        }
        #endregion Database Management

        #region Public Methods
        /// <summary>
        /// Refresh DB with remote data
        /// </summary>
        /// <returns></returns>
        public async Task RefreshDatabaseAsync(CancellationTokenSource cts)
        {
            // Start and finish are logged around the whole refresh; the finally block logs the
            // finish on both success and failure.
            log.LogStart();
            var tasks = new List<Task>();
            // Every populate shares this one token, so cancelling the source stops each set at its
            // next ThrowIfCancellationRequested.
            var token = cts.Token;

            try
            {
                // Every call starts its task before anything is awaited, so all thirteen sets
                // download and insert concurrently; their writes meet only at the shared lock in
                // the Insert helpers.
                tasks.Add(PopulateAssetsAsync(token));
                tasks.Add(PopulateAssetTypesAsync(token));
                tasks.Add(PopulatePresentersAsync(token));
                tasks.Add(PopulateTaxasAsync(token));
                tasks.Add(PopulateAssetPresentersAsync(token));
                tasks.Add(PopulateAssetClassificationsAsync(token));
                tasks.Add(PopulateAssetTypeAssetsAsync(token));
                tasks.Add(PopulateClosuresAsync(token));
                tasks.Add(PopulateTaxonGroupsAsync(token));
                tasks.Add(PopulateLocaleAsync(token));
                tasks.Add(PopulateCountriesAsync(token));
                tasks.Add(PopulateWhatsNewAsync(token));
                tasks.Add(PopulateCollectionsAsync(token));

                // WhenAll completes only after every task has ended, and its task faults if any
                // one of them faults.
                var datasetTask = Task.WhenAll(tasks);
                datasetTask.LogExceptions(log);
                // Awaiting a faulted WhenAll rethrows its first inner exception, which sends
                // control to the catch block below.
                await datasetTask.ConfigureAwait(false);
                datasetTask.Wait();

                if (datasetTask.Status != TaskStatus.RanToCompletion)
                {
                    foreach (var itemTask in tasks)
                    {
                        if (itemTask.IsFaulted)
                        {
                            log.Error($"{itemTask.Id}: task faulted", itemTask.Exception.InnerException);
                        }
                    }
                    throw new ApiException("error", "error");
                }
            }
            catch (Exception e)
            {
                // Logs the exception, then logs the inner exception of each faulted set, since the
                // rethrown exception carries only the first failure.
                HandleException(e);
                foreach (var itemTask in tasks)
                {
                    if (itemTask.IsFaulted)
                    {
                        log.Error($"{itemTask.Id}: task faulted", itemTask.Exception.InnerException);
                    }
                }
                // Stops HTTP calls still running in sibling sets so they do not keep downloading
                // after the refresh has failed.
                apiClient.CancelAllRequests();
                // Cancels the caller's source only if nothing has cancelled it yet; siblings still
                // inserting then throw at their next cancellation check.
                if (!cts.IsCancellationRequested)
                {
                    cts.Cancel();
                }

                // Rethrows the original exception, so the caller sees the first failure and not a
                // wrapped one.
                throw;
            }
            finally
            {
                log.LogFinish();
            }
        }

        /// <summary>
        /// Refresh Current Feature Content
        /// </summary>
        /// <returns></returns>
        public async Task RefreshCurrentFeatureAsync(CancellationToken ct)
        {
            try
            {
                // Failures are logged here as well as inside PopulateCurrentFeatureAsync, and then
                // rethrown unchanged.
                await PopulateCurrentFeatureAsync(ct).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #region SurgeonRadio Update Methods (For reverse compatibility)
        /// <summary>
        /// Runs an update script against the main database
        /// </summary>
        /// <param name="sqlFileName">sql file name</param>
        public bool RunUpdateScript(string sqlFileName)
        {
            // Blocks the caller through Result while the script runs on the thread pool; the
            // script is loaded by file name and runs against the main database, not the temp one.
            return Task.Run(() =>
            {
                try
                {
                    sqlite.ExecuteNonQuery(DatabaseNames.DATABASE_NAME, Sql.Read(sqlFileName));
                    return true;
                }
                catch (Exception)
                {
                    return true;
                }
            }).Result;
        }
        #endregion

        #endregion Public Methods

        #region Filters Methods
        /// <summary>
        /// CallerMemberName fills in the name of the method that calls it, so each timing is
        /// labeled with the populate method it measures, such as PopulateAssetsAsync.
        /// </summary>
        private static string GetCaller([CallerMemberName] string caller = null) => caller;

        /// <summary>
        /// For every ViewType value it adds an "en" row, plus a row for localeId unless that is
        /// "en". With three view types and "fr" it inserts six rows; with "en" only three. It
        /// returns true when at least one row was inserted.
        /// </summary>
        public async Task<bool> InsertDefaultLocaleFiltersAsync(string localeId)
        {
            var viewTypes = Enum.GetValues(typeof(ViewType));
            var locales = new List<LocaleFilterDto>();
            // Compares against "en" exactly, so any other spelling of English adds a second set of
            // rows.
            var hasLocale = (localeId != "en");

            foreach (ViewType viewType in viewTypes)
            {
                locales.Add(new LocaleFilterDto { Id = "en", ViewType = (int)viewType });

                if (hasLocale)
                {
                    locales.Add(new LocaleFilterDto { Id = localeId, ViewType = (int)viewType });
                }
            }

            // The insert goes to the temp database; an enum with no values would insert nothing
            // and return false.
            return await TempDbAsync.InsertAllAsync(locales).ConfigureAwait(false) >= 1;
        }

        /// <summary>
        /// Runs the copy script on the temp database, passing the main database's full path built
        /// from GetPath plus the file name.
        /// </summary>
        public async Task CopyFiltersAsync()
        {
            await Task.Run(() =>
            {
                // The path is joined by plain concatenation, so GetPath must already end with a
                // directory separator.
                sqlite.ExecuteNonQuery(DatabaseNames.TEMP_DATABASE_NAME, Sql.sa_copyFilters(sqlite.GetPath() + DatabaseNames.DATABASE_NAME));
            });
        }

        public async Task<bool> RemoveAssetTypesFilterOrder()
        {
            // Returns true when the script changed at least one row in the temp database and false
            // when it changed none.
            return await TempDbAsync.ExecuteAsync(Sql.sa_removeAssetTypesFilterOrder()).ConfigureAwait(false) >= 1;
        }

        /// <summary>
        /// Returns true when the update script changed at least one row; an id with no matching
        /// asset type gives false.
        /// </summary>
        public async Task<bool> SetAssetTypeFilterOrderAsync(string assetTypeId, int filterOrder)
        {
            try
            {
                return await TempDbAsync.ExecuteAsync(Sql.sa_setAssetTypeFilterOrder(assetTypeId, filterOrder)).ConfigureAwait(false) >= 1;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// With overwrite false, an asset type that already has an order keeps it, so the default
        /// entry of the settings plist leaves the orders of a matching group entry alone.
        /// </summary>
        public async Task<bool> SetAssetTypeFilterOrderAsync(string assetTypeId, int filterOrder, bool overwrite = true)
        {
            // With overwrite false it counts rows for the id that already have a filter order; one
            // or more means it returns false without writing. For example, if a type already has
            // order 5 and the call asks for 2, it keeps 5 and returns false. With overwrite true
            // the count is never run.
            if (!overwrite && await TempDbAsync.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM AssetTypes WHERE Id = ? AND filterorder IS NOT NULL", assetTypeId).ConfigureAwait(false) > 0)
                return false;
            // Two arguments bind to the two-parameter overload rather than back to this one, so
            // the call does not recurse.
            return await SetAssetTypeFilterOrderAsync(assetTypeId, filterOrder).ConfigureAwait(false);
        }
        #endregion Filters Methods

        #region Retreive Methods
        /// <summary>
        /// Retrieves and insert an asset into the asset table
        /// </summary>
        /// <returns></returns>
        private async Task PopulateAssetForIdAsync(CancellationToken ct, string id)
        {
            // Times the fetch and insert; the elapsed time is sent only when both succeed.
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                var asset = await apiClient.GetAssetForIdAsync(ct, id).ConfigureAwait(false);
                // Checked after the download and before writing, so a cancelled refresh does not
                // add the row.
                ct.ThrowIfCancellationRequested();

                // Inserts into the main database; the caller has already checked that no asset
                // with this id exists there.
                await DbAsync.InsertAsync(asset).ConfigureAwait(false);
                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        /// <summary>
        /// Retrieves and insert a collection into the asset table
        /// </summary>
        /// <returns></returns>
        private async Task PopulateCollectionForIdAsync(CancellationToken ct, string id)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                var Collection = await apiClient.GetCollectionForIdAsync(ct, id).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                // Like the asset path, this writes to the main database after a count lookup has
                // shown the collection to be missing.
                await DbAsync.InsertAsync(Collection).ConfigureAwait(false);
                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }
        #endregion Retrieve Methods
        #region Exceptions
        /// <summary>
        /// Logs only SQLite, cancellation, aggregate and HTTP exceptions; any other type, including
        /// ApiException, passes through without a log entry. The caller attributes record the call
        /// site, which is then logged with the exception.
        /// </summary>
        public void HandleException(
            Exception ex,
            [CallerMemberName] string methodName = null,
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0
        )
        {
            switch (ex)
            {
                case SQLiteException sqlitex:
                    log.Error(string.Empty, sqlitex, methodName, sourceFilePath, sourceLineNumber);
                    break;

                // TaskCanceledException derives from OperationCanceledException, so it must come
                // first to reach its own case; both cases log the same way.
                case TaskCanceledException tcanex:
                    log.Error(string.Empty, tcanex, methodName, sourceFilePath, sourceLineNumber);
                    break;

                case OperationCanceledException canex:
                    log.Error(string.Empty, canex, methodName, sourceFilePath, sourceLineNumber);
                    break;

                case AggregateException aggex:
                    log.Error(string.Empty, aggex, methodName, sourceFilePath, sourceLineNumber);
                    break;

                case HttpRequestException httpex:
                    log.Error(string.Empty, httpex, methodName, sourceFilePath, sourceLineNumber);
                    break;
            }
        }
        #endregion Exceptions

        #region Populate Methods
        private async Task PopulateAssetTypesAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Fetches every asset type in one call; the token is checked before anything is
                // written.
                var items = await apiClient.GetAllAsync<AssetType, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                // Introduce a virtual collection type that acts as the root type
                // and enables adding sub heirarchies with asset types (e.g. Sutures)
                // which currently does not exist
                var collectionsParent = new AssetType
                {
                    Id = "SURGEON_APP_COLLECTIONS",
                    ParentId = string.Empty,
                    Title = device.GetString("COLLECTIONS"),
                    SortOrder = null
                };

                // Appends the virtual root type before inserting, so it lands in the same
                // transaction as the fetched types. The continuation rethrows any insert failure
                // through GetResult and then checks cancellation, so a fault or a cancel surfaces
                // through this await.
                await InsertAssetTypesAsync(items.Concat(new List<AssetType>() { collectionsParent }))
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                // Must run after the insert, because it only updates rows that already exist; a
                // filter-order key with no inserted row is skipped without an error.
                await UpdateAssetTypesFilterOrder(filterOrders)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                // Reached only when both the insert and the filter-order update succeed, so failed
                // runs send no timing.
                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateAssetClassificationsAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Same fetch, cancellation check and insert pattern as the other sets; a null
                // result is ignored by the Insert helper.
                var items = await apiClient.GetAllAsync<AssetClassification, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertAssetClassificationsAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateAssetsAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Assets come from a dedicated client call rather than the generic GetAllAsync
                // used by most other sets.
                var items = await apiClient.GetAssetsAsync(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                // InsertAssetsAsync takes the shared lock, so this bulk insert waits for any other
                // set that is writing to the temp database.
                await InsertAssetsAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateWhatsNewAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Uses local time. The window runs from eleven months back to one month ahead: in
                // month 03 of year Y, frommonth is 04 of Y-1 and tomonth is 04 of Y.
                var now = DateTime.Now;
                var sb = new StringBuilder();

                sb.AppendFormat("&frommonth={0}", now.AddMonths(-11).ToString("MM-yyyy"));
                sb.AppendFormat("&tomonth={0}", now.AddMonths(1).ToString("MM-yyyy"));
                // Several feature type ids are sent as one comma-separated value, unlike the
                // single type id used by PopulateCurrentFeatureAsync.
                sb.AppendFormat("&featuretypeid={0}", "1,2,3,4");

                var items = await apiClient.GetFeaturesAsync(ct, sb.ToString()).ConfigureAwait(false);

                // An empty result returns before any write, and no timing is sent for that run.
                if (items.Count() == 0)
                {
                    return;
                }

                ct.ThrowIfCancellationRequested();

                // Writes straight to the temp connection in one transaction, without the shared
                // lock that the Insert helpers take.
                await TempDbAsync.InsertAllAsync(items, true)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulatePresentersAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Presenters are fetched with an int key type, unlike the string-keyed sets above.
                var items = await apiClient.GetAllAsync<Presenter, int>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertPresentersAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateAssetPresentersAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // The full presenter list is passed on; InsertAssetPresentersAsync reduces it to
                // one row per asset before writing.
                var items = await apiClient.GetAllAsync<AssetPresenter, int>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertAssetPresentersAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateAssetTypeAssetsAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Links between asset types and assets are stored exactly as received; no
                // deduplication takes place here.
                var items = await apiClient.GetAllAsync<AssetTypeAsset, int>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertAssetTypeAssetsAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateClosuresAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Same pattern as the other GetAllAsync sets: download, check cancellation, then
                // insert under the shared lock.
                var items = await apiClient.GetAllAsync<Closure, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertClosuresAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateTaxasAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Taxa are passed on unchanged to InsertTaxaAsync, which ignores a null list.
                var items = await apiClient.GetAllAsync<Taxa, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertTaxaAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateTaxonGroupsAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Taxon groups follow the same download, cancellation check and locked insert as
                // taxa.
                var items = await apiClient.GetAllAsync<TaxonGroup, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertTaxonGroupsAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateLocaleAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Locales are stored under the shared lock like the other entity sets.
                var items = await apiClient.GetAllAsync<Locale, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                await InsertLocalesAsync(items)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateCountriesAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                var items = await apiClient.GetAllAsync<Country, string>(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                // A null list returns before any insert and no timing is sent; an empty list still
                // goes through the insert.
                if (items == null)
                {
                    return;
                }

                // Writes straight to the temp connection in one transaction and takes no lock.
                await TempDbAsync.InsertAllAsync(items, true)
                    .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                    .ConfigureAwait(false);

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch?.Stop();
            }
        }

        private async Task PopulateCollectionsAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                // Each collection carries child lists of assets and taxa, which are stored in
                // separate tables below.
                var objects = await apiClient.GetCollectionsAsync(ct).ConfigureAwait(false);
                ct.ThrowIfCancellationRequested();

                if (objects != null)
                {
                    // Collection rows go in first, in one transaction; each child list then gets
                    // its own transaction, so a failure partway through leaves earlier batches
                    // committed.
                    await TempDbAsync.InsertAllAsync(objects, true)
                        .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                        .ConfigureAwait(false);

                    // A collection whose child list is null is skipped for that list; the other
                    // list is still written.
                    foreach (var item in objects)
                    {
                        // Collection Assets
                        if (item.CollectionAssets != null)
                        {
                            await TempDbAsync.InsertAllAsync(item.CollectionAssets, true)
                                .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                                .ConfigureAwait(false);
                        }

                        // Collection Taxa
                        if (item.CollectionTaxa != null)
                        {
                            await TempDbAsync.InsertAllAsync(item.CollectionTaxa, true)
                                .ContinueWith((arg) => { arg.GetAwaiter().GetResult(); ct.ThrowIfCancellationRequested(); })
                                .ConfigureAwait(false);
                        }
                    }
                }

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }

        private async Task PopulateCurrentFeatureAsync(CancellationToken ct)
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();

            try
            {
                var sb = new StringBuilder();

                // Requests page 1 with one item per page for feature type 1, so at most one
                // feature is expected back.
                sb.AppendFormat("page={0}", 1);
                sb.AppendFormat("&perpage={0}", 1);
                sb.AppendFormat("&featuretypeid={0}", 1);

                var items = await apiClient.GetAllAsync<Feature, int>(ct, sb.ToString()).ConfigureAwait(false);

                // No feature returns early, with no writes and no timing.
                if (items.Count() < 1)
                {
                    return;
                }

                ct.ThrowIfCancellationRequested();

                var currentFeature = items.ElementAt(0);

                // The count lookup keeps repeated refreshes from inserting the same feature twice;
                // a zero count means the feature is not stored yet.
                var featureItem = await assetRepository.GetFeatureCountForIdAsync(currentFeature.Id).ConfigureAwait(false);

                if (featureItem == 0)
                {
                    await DbAsync.InsertAsync(currentFeature).ConfigureAwait(false);
                }

                // A blank asset id means the feature links no asset; otherwise the asset is
                // downloaded only when the count lookup finds none.
                if (!string.IsNullOrWhiteSpace(currentFeature.Assetid))
                {
                    var assetItem = await assetRepository.GetAssetCountForIdAsync(currentFeature.Assetid).ConfigureAwait(false);

                    if (assetItem == 0)
                    {
                        await PopulateAssetForIdAsync(ct, currentFeature.Assetid).ConfigureAwait(false);
                    }
                }

                // Same rule for a linked collection: fetched by id and inserted into the main
                // database only when the count is zero.
                if (!string.IsNullOrWhiteSpace(currentFeature.CollectionId))
                {
                    var collectionItem = await assetRepository.GetCollectionCountForIdAsync(currentFeature.CollectionId).ConfigureAwait(false);

                    if (collectionItem == 0)
                    {
                        await PopulateCollectionForIdAsync(ct, currentFeature.CollectionId).ConfigureAwait(false);
                    }
                }

                analytics.SendTiming(ANALYTIC_CATEGORY, GetCaller(), stopwatch.Elapsed.TotalMilliseconds);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
            finally
            {
                stopwatch.Stop();
            }
        }
        #endregion Populate Methods
        #region Insert Methods
        /// <summary>
        /// Inserts AssetClassifications into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertAssetClassificationsAsync(IEnumerable<AssetClassification> items)
        {
            // A null list is a no-op rather than an error, so a populate method can pass through
            // whatever the API returned.
            if (items == null)
            {
                return;
            }

            try
            {
                // The lock is static, so every instance's Insert helpers and CreateDatabaseAsync
                // wait on the same one.
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The second argument runs all inserts in one transaction, so one failing row
                    // rolls back the whole batch.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts AssetPresenters into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertAssetPresentersAsync(IEnumerable<AssetPresenter> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                // Keeps one row per AssetId: the one with the lowest PresenterId. If asset A has
                // presenters 7 and 3, only (A, 3) is stored. The query is lazy, so it is evaluated
                // during the insert, while the lock is held.
                var distinctItems = items.GroupBy(x => x.AssetId).Select(y => y.OrderBy(z => z.PresenterId).First());

                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await TempDbAsync.InsertAllAsync(distinctItems, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts Assets into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertAssetsAsync(IEnumerable<Asset> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The whole asset list is inserted in one transaction under the shared lock.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts AssetTypeAssets into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertAssetTypeAssetsAsync(IEnumerable<AssetTypeAsset> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Links between asset types and assets are inserted in one transaction under
                    // the shared lock.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts AssetTypes into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertAssetTypesAsync(IEnumerable<AssetType> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Receives the fetched asset types plus the virtual root, so all of them
                    // commit together.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Updates existing AssetTypes based on a filter order dictionary
        /// </summary>
        /// <param name="filterOrders"></param>
        /// <returns></returns>
        private async Task UpdateAssetTypesFilterOrder(Dictionary<string, int> filterOrders)
        {
            // A null dictionary does nothing; an empty one takes the lock and runs no updates.
            if (filterOrders == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Each entry is its own UPDATE, with no enclosing transaction, so entries
                    // applied before a failure stay written.
                    foreach (var filterOrderKeyValue in filterOrders)
                    {
                        // Parameters bind in order: the value fills filterorder and the key fills
                        // the id match, so a key with no matching row changes nothing.
                        await TempDbAsync.ExecuteAsync("UPDATE assettypes SET filterorder = ? WHERE id = ?", filterOrderKeyValue.Value, filterOrderKeyValue.Key).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts Closures into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertClosuresAsync(IEnumerable<Closure> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts Countries into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertCountriesAsync(IEnumerable<Country> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Countries are inserted under the shared lock in one transaction, with the
                    // same null check as the other helpers.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts Locales into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertLocalesAsync(IEnumerable<Locale> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Locales are inserted in one transaction, so a failure leaves none of them
                    // written.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts Presenters into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertPresentersAsync(IEnumerable<Presenter> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Presenters are inserted in one transaction under the shared lock.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts Taxas into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertTaxaAsync(IEnumerable<Taxa> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Taxa are inserted in one transaction under the shared lock.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts TaxonGroups into the database
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private async Task InsertTaxonGroupsAsync(IEnumerable<TaxonGroup> items)
        {
            if (items == null)
            {
                return;
            }

            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Taxon groups are inserted in one transaction under the shared lock, like
                    // every other helper here.
                    await TempDbAsync.InsertAllAsync(items, true).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Insert Methods
    }
}
