/*
 * Reads assets, collections, features and taxonomy from a local SQLite database, stores per-view
 * filter selections there, and runs keyword searches through a remote search service whose hits
 * are matched back to local asset rows. Every database call goes through one static, lazily opened
 * async connection, and a static lock guards its creation. Promoting the temporary database closes
 * all connections and clears that cached connection, so the next access opens a new one. Most list
 * queries run in two stages: first the asset-type groups, then a capped list of items for each
 * group, newest revision first. The filter builder methods turn filter lists into comma-separated
 * parameters for the remote search.
 */
using Lorlatro.Common.Databases.SurgeonApp.Scripts;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Lorlatro.Common.Extensions;
using System.Text;
using System.Runtime.CompilerServices;

namespace Lorlatro.Common.Databases.SurgeonApp
{
    /// <summary>
    /// Implements both repository interfaces. Each instance holds only a logger and a token source;
    /// the connection and its lock are static, so every instance shares them.
    /// </summary>
    public class Repository : IReadOnlyAssetRepository, IUpdateRepository
    {

        // This is a temp hard-coded fix so that if we use the upper case "VID" in
        // the callid when we write sas files, then we won't break during surgeon sas
        // file processing
        private const string SAVideoFileTypeId = "vid";

        // We have issues of some assettypes not being capital characters in the sas file,
        // so hard code what we think they should be.  The round trip correction not only
        // had some assettypes lower case, but also had the wrong message types.
        private const string SAImplantAssetTypeId = "IMP";
        /// <summary>
        /// Fixed asset type id that GetLatestTechniqueGuidesAsync passes to the latest-assets
        /// query.
        /// </summary>
        private const string SASurgicalTechniqueGuideAssetTypeId = "SUT";
        /// <summary>
        /// Fixed asset type id that GetLatestPatientEducationAnimationAsync passes to the
        /// latest-assets query.
        /// </summary>
        private const string SAPatientEducationAnimationAssetTypeId = "PEA";

        /// <summary>
        /// Never null after construction: a null argument is replaced by a new source. It is
        /// reachable only through the cancellationTokenSource property.
        /// </summary>
        readonly CancellationTokenSource cts;
        readonly ILog log;

        /// <summary>
        /// Static, so one lock serializes lazy connection creation and database promotion across
        /// all Repository instances.
        /// </summary>
        static object locker = new object();
        /// <summary>
        /// Row type for the file-type group query: it receives that query's id, title and count
        /// columns, which GetAllAssetByFileTypeAsync copies into an AssetGroup.
        /// </summary>
        public class FilteredTypesForFileType
        {
            public string id { get; set; }
            public string title { get; set; }
            public int count { get; set; }
        }

        /// <summary>
        /// Chains to the token-source constructor with null, so a fresh CancellationTokenSource is
        /// created and the logger comes from the service locator.
        /// </summary>
        public Repository()
            : this((CancellationTokenSource)null)
        {
        }

        /// <summary>
        /// Resolves ILog from the global ServiceLocator. That locator must already be configured,
        /// or this constructor fails before any query runs.
        /// </summary>
        public Repository(CancellationTokenSource cts)
            : this(ServiceLocator.Current.GetInstance<ILog>(), cts)
        {
        }

        /// <summary>
        /// Both constructors above end here. This is the only place that enforces a logger, and the
        /// only place that defaults the token source.
        /// </summary>
        public Repository(ILog log, CancellationTokenSource cts)
        {
            // A null logger throws ArgumentException rather than ArgumentNullException, so callers
            // that catch by type must expect that.
            this.log = log ?? throw new ArgumentException("ILog not provided");
            this.cts = cts ?? new CancellationTokenSource();
        }

        /// <summary>
        /// Row type for the feature-months query. GetAllWhatsNewAsync reads each month string and
        /// uses it both as a query argument and as the group title.
        /// </summary>
        class MonthRow
        {
            public string month { get; set; }
        }

        /// <summary>
        /// Resets filters for one view type in two waves. All three clears must finish before any
        /// locale is re-enabled; otherwise an insert could run before a delete and be wiped out.
        /// </summary>
        async public Task ClearFilters(ViewType viewType, string deviceLocale)
        {
            var tasks = new List<Task>();
            // These three deletes run concurrently on the same shared connection. Each touches a
            // different filter kind, so their order relative to each other does not matter.
            tasks.Add(this.ClearLocaleFiltersAsync(viewType));
            tasks.Add(this.ClearAssetTypeFiltersAsync(viewType));
            tasks.Add(this.ClearTaxaFiltersAsync(viewType));
            await Task.WhenAll(tasks).ConfigureAwait(false);
            tasks.Clear();
            // The English locale filter is always switched back on after a clear, so a view is
            // never left with no locale selected.
            tasks.Add(this.SetLocaleFilterOnAsync(new LocaleFilter { Id = "en" }, viewType));
            // The device locale is added only when it is non-blank and not English, which avoids
            // inserting the English filter twice. For example, "de" leaves both "en" and "de" on,
            // while "en" or "" leaves only "en".
            if (!string.IsNullOrWhiteSpace(deviceLocale) && deviceLocale != "en")
                tasks.Add(this.SetLocaleFilterOnAsync(new LocaleFilter { Id = deviceLocale }, viewType));
            await Task.WhenAll(tasks).ConfigureAwait(false);
        }

        /// <summary>
        /// Obtains the name of the caller.
        /// </summary>
        /// <returns>The caller.</returns>
        /// <param name="caller">Caller.</param>
        static string GetCaller([CallerMemberName]string caller = null)
        {
            // The CallerMemberName attribute makes the compiler supply the calling member's name,
            // so calling GetCaller() with no argument returns the name of the method that made the
            // call.
            return caller;
        }



        /// <summary>
        /// Replaces the main database with the temporary one on a thread-pool thread, holding the
        /// static lock so that no connection can be lazily created halfway through. The result is
        /// always true; failures surface only as exceptions from the awaited task.
        /// </summary>
        public async Task<bool> PromoteDatabaseAsync(CancellationToken ct, bool delete = false)
        {
            await Task.Run(() =>
           {
               lock (locker)
               {
                   var iSQLite = ServiceLocator.Current.GetInstance<ISQLite>();
                   // Promote takes the temporary name as the source and the main name as the
                   // target; the optional drop removes the temporary copy only after the
                   // promotion.
                   iSQLite.Promote(DatabaseNames.TEMP_DATABASE_NAME, DatabaseNames.DATABASE_NAME);
                   if (delete)
                   {
                       iSQLite.Drop(DatabaseNames.TEMP_DATABASE_NAME);
                   }
                   // Closing connections and then clearing the cached field forces the next
                   // ASYNC_CONNECTION read to open a new connection. Without this, later queries
                   // would keep using a handle opened before the promotion.
                   iSQLite.CloseDatabaseConnections();
                   ASYNC_CONNECTION = null;
               }

           });
            return true;
        }

        /// <summary>
        /// Backing field for the shared connection. It is null until first use and again after each
        /// promotion.
        /// </summary>
        static SQLiteAsyncConnection __ASYNC_CONNECTION;
        /// <summary>
        /// Lazily opens the async connection over the main and downloads database names on first
        /// read, then returns the same instance to every caller until it is reset.
        /// </summary>
        static SQLiteAsyncConnection ASYNC_CONNECTION
        {
            get
            {
                // Locking here keeps two threads that read a null field at the same time from each
                // opening a separate connection.
                lock (locker)
                {
                    if (__ASYNC_CONNECTION == null)
                    {
                        __ASYNC_CONNECTION = ServiceLocator.Current.GetInstance<ISQLite>().GetAsyncConnection(DatabaseNames.DATABASE_NAME,
                                                                                                              DatabaseNames.DOWNLOADS_DATABASE_NAME
                                                                                                             );
                    }
                }
                return __ASYNC_CONNECTION;

            }
            // The only writer shown is PromoteDatabaseAsync, which sets null while it already
            // holds the lock.
            set
            {
                __ASYNC_CONNECTION = value;
            }
        }

        /// <summary>
        /// Read-only alias for the token source passed in at construction or created there.
        /// </summary>
        CancellationTokenSource cancellationTokenSource
        {
            get
            {
                return cts;
            }
        }

        /// <summary>
        /// Handle Exceptions
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="methodName"></param>
        /// <param name="sourceFilePath"></param>
        /// <param name="sourceLineNumber"></param>
        public void HandleException(Exception ex, [CallerMemberName]string methodName = null, [CallerFilePath]string sourceFilePath = "", [CallerLineNumber]int sourceLineNumber = 0)
        {
            // Logs only SQLite, task-cancelled, operation-cancelled, aggregate and HTTP request
            // exceptions, each with an empty message plus the caller's member name, file and line.
            // Any other exception type falls through the switch without being logged. The method
            // never rethrows, so callers that want to propagate must rethrow themselves.
            switch (ex)
            {
                case SQLiteException t:
                    log.Error("", t, methodName, sourceFilePath, sourceLineNumber);
                    break;
                // TaskCanceledException derives from OperationCanceledException, so this case has
                // to come before the OperationCanceledException case; in the opposite order the
                // compiler rejects this one as already handled by the previous case.
                case TaskCanceledException t:
                    log.Error("", t, methodName, sourceFilePath, sourceLineNumber);
                    break;
                case OperationCanceledException t:
                    log.Error("", t, methodName, sourceFilePath, sourceLineNumber);
                    break;
                case AggregateException t:
                    log.Error("", t, methodName, sourceFilePath, sourceLineNumber);
                    break;
                case HttpRequestException t:
                    log.Error("", t, methodName, sourceFilePath, sourceLineNumber);
                    break;
            }
        }

        #region iReadOnlyAssetRepository

        #region Surgical Filters

        /// <summary>
        /// Sets the taxa surgicalFilter off asynchronous.
        /// </summary>
        /// <returns>The taxa surgicalFilter off asynchronous.</returns>
        /// <param name="assetTypeFilter">Asset type surgicalFilter.</param>
        public async Task<bool> SetTaxaFilterOffAsync(TaxaFilter assetTypeFilter, ViewType viewType)
        {

            // Deletes one taxa filter row for the view. The result is true only when at least one
            // row was affected, so switching off a filter that was not on returns false.
            return await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_deleteTaxaFilter(assetTypeFilter.Id, (int)viewType)).ConfigureAwait(false) >= 1;
        }

        /// <summary>
        /// Sets the taxa surgicalFilter off asynchronous.
        /// </summary>
        /// <returns>The taxa surgicalFilter on asynchronous.</returns>
        /// <param name="assetTypeFilter">Asset type surgicalFilter.</param>
        public async Task<bool> SetTaxaFilterOnAsync(TaxaFilter assetTypeFilter, ViewType viewType)
        {
            // Inserts one taxa filter row. Success means at least one row was affected; what
            // happens on a duplicate insert depends on the SQL and the table's constraints.
            var success = await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_insertTaxaFilter(assetTypeFilter.Id, (int)viewType)).ConfigureAwait(false) >= 1;
            return success;
        }

        /// <summary>
        /// Clears the taxa surgicalFilter asynchronous.
        /// </summary>
        /// <returns>The taxa surgicalFilter asynchronous.</returns>
        public async Task<bool> ClearTaxaFiltersAsync(ViewType viewType)
        {

            // Removes every taxa filter for the view type. It returns false when there was nothing
            // to delete, so false here does not mean the call failed.
            return await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_deleteTaxaFiltersForViewType((int)viewType)).ConfigureAwait(false) >= 1;
        }

        /// <summary>
        /// Gets the asset type and locale surgicalFilter settings.
        /// </summary>
        /// <returns>The surgicalFilter settings asynchronous.</returns>
        public async Task<AssetListFilters> GetAssetListFiltersAsync(ViewType viewType, FilterType filterType)
        {
            // Which filter lists get filled depends on filterType. Lists that are not requested
            // stay at whatever AssetListFilters initializes them to, and an unlisted FilterType
            // value returns the object untouched.
            var assetListFilters = new AssetListFilters();
            switch (filterType)
            {
                case FilterType.AssetTypeAndLocales:
                    // The awaits run one after another on the shared connection, so a Complete
                    // request costs three sequential queries.
                    assetListFilters.AssetTypeFilters = await AssetTypeFiltersAsync(viewType).ConfigureAwait(false);
                    assetListFilters.LocaleFilters = await LocaleFiltersAsync(viewType).ConfigureAwait(false);
                    break;
                case FilterType.Complete:
                    assetListFilters.AssetTypeFilters = await AssetTypeFiltersAsync(viewType).ConfigureAwait(false);
                    assetListFilters.LocaleFilters = await LocaleFiltersAsync(viewType).ConfigureAwait(false);
                    assetListFilters.TaxaFilters = await TaxaFilterAsync(viewType).ConfigureAwait(false);
                    break;
                case FilterType.Locales:
                    assetListFilters.LocaleFilters = await LocaleFiltersAsync(viewType).ConfigureAwait(false);
                    break;
                case FilterType.Taxa:
                    assetListFilters.TaxaFilters = await TaxaFilterAsync(viewType).ConfigureAwait(false);
                    break;
                case FilterType.TaxaAndLocales:
                    assetListFilters.LocaleFilters = await LocaleFiltersAsync(viewType).ConfigureAwait(false);
                    assetListFilters.TaxaFilters = await TaxaFilterAsync(viewType).ConfigureAwait(false);
                    break;
            }

            return assetListFilters;
        }

        #endregion

        #region Asset Filters

        /// <summary>
        /// Sets the asset type surgicalFilter off asynchronous.
        /// </summary>
        /// <returns>The asset type surgicalFilter off asynchronous.</returns>
        /// <param name="assetTypeFilter">Asset type surgicalFilter.</param>
        public async Task<bool> SetAssetTypeFilterOffAsync(AssetTypeFilter assetTypeFilter, ViewType viewType)
        {
            // Returns true when the delete removed at least one asset type filter row for this
            // view.
            return
                await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_deleteAssetTypeFilter(assetTypeFilter.Id, (int)viewType)).ConfigureAwait(false) >= 1;

        }

        /// <summary>
        /// Sets the asset type surgicalFilter on asynchronous.
        /// </summary>
        /// <returns>The asset type surgicalFilter on asynchronous.</returns>
        /// <param name="assetTypeFilter">Asset type surgicalFilter.</param>
        public async Task<bool> SetAssetTypeFilterOnAsync(AssetTypeFilter assetTypeFilter, ViewType viewType)
        {
            // Returns true when the insert affected at least one row; the filter id and the view
            // type are both part of the row.
            return
                await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_insertAssetTypeFilter(assetTypeFilter.Id, (int)viewType)).ConfigureAwait(false) >= 1;

        }

        /// <summary>
        /// Clears the asset type surgicalFilter asynchronous.
        /// </summary>
        /// <returns>The asset type surgicalFilter asynchronous.</returns>
        public async Task<bool> ClearAssetTypeFiltersAsync(ViewType viewType)
        {
            // Clears all asset type filters for the view. It returns false when none existed, so
            // callers such as ClearFilters must not treat false as an error.
            return
                await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_deleteAssetTypeFiltersForViewType((int)viewType)).ConfigureAwait(false) >= 1;

        }

        #endregion

        #region Locale Filters

        /// <summary>
        /// Sets the locale surgicalFilter off asynchronous.
        /// </summary>
        /// <returns>The locale surgicalFilter off asynchronous.</returns>
        /// <param name="localeFilter">Locale surgicalFilter.</param>
        public async Task<bool> SetLocaleFilterOffAsync(LocaleFilter localeFilter, ViewType viewType)
        {
            // Switches one locale filter off for the view; the result is false when that locale
            // was not on.
            return
                await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_deleteLocaleFilter(localeFilter.Id, (int)viewType)).ConfigureAwait(false) >= 1;
        }

        /// <summary>
        /// Sets the locale surgicalFilter on asynchronous.
        /// </summary>
        /// <returns>The locale surgicalFilter on asynchronous.</returns>
        /// <param name="localeFilter">Locale surgicalFilter.</param>
        public async Task<bool> SetLocaleFilterOnAsync(LocaleFilter localeFilter, ViewType viewType)
        {
            // ClearFilters calls this to restore English and the device locale after it has
            // cleared the locale filters.
            return
                await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_insertLocaleFilter(localeFilter.Id, (int)viewType)).ConfigureAwait(false) >= 1;
        }

        /// <summary>
        /// Clears the locale surgicalFilter asynchronous.
        /// </summary>
        /// <returns>The locale surgicalFilter asynchronous.</returns>
        public async Task<bool> ClearLocaleFiltersAsync(ViewType viewType)
        {
            // Deletes every locale filter row for the view type; the result is true only when at
            // least one row was removed.
            return
                await ASYNC_CONNECTION.ExecuteAsync(Sql.sa_deleteLocaleFiltersForViewType((int)viewType)).ConfigureAwait(false) >= 1;
        }

        #endregion

        #region Content Navigation

        /// <summary>
        /// Gets the specialties asynchronous.
        /// </summary>
        /// <returns>The specialties asynchronous.</returns>
        public async Task<IList<Taxa>> GetSpecialtiesAsync()
        {
            // Top level of the taxonomy navigation: the returned specialties supply the Taxa ids
            // that GetTaxonGroupsAsync and GetTaxasAsync take.
            return await ASYNC_CONNECTION.QueryAsync<Taxa>(Sql.sa_specialties()).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the taxon groups asynchronous.
        /// </summary>
        /// <returns>The taxon groups asynchronous.</returns>
        /// <param name="taxa">Taxon.</param>
        public async Task<IList<TaxonGroup>> GetTaxonGroupsAsync(Taxa taxa)
        {
            // Second level: groups under one taxa. A null taxa throws NullReferenceException
            // before any query runs.
            return await ASYNC_CONNECTION.QueryAsync<TaxonGroup>(Sql.sa_taxonGroupsForTaxa(taxa.Id)).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the sub specialties asynchronous.
        /// </summary>
        /// <returns>The sub specialties asynchronous.</returns>
        /// <param name="taxa">Taxon.</param>
        /// <param name="taxonGroup">Taxon group.</param>
        public async Task<IList<Taxa>> GetTaxasAsync(Taxa taxa, TaxonGroup taxonGroup)
        {
            // Third level: the taxa that fall under both the parent taxa and the chosen group;
            // both ids are needed to build the query.
            string queryString = Sql.sa_taxasForTeamAndTaxonGroup(taxa.Id, taxonGroup.Id);
            var result = await ASYNC_CONNECTION.QueryAsync<Taxa>(queryString).ConfigureAwait(false);
            return result;
        }

        #endregion

        #region My Resources

        /// <summary>
        /// Gets the downloaded assets asynchronous.
        /// </summary>
        /// <returns>The downloaded assets asynchronous.</returns>
        public async Task<IList<AssetItem>> GetDownloadedAssetsAsync(int count, List<DownloadStatus> downloadStatus = null)
        {
            try
            {
                // A null or empty status list falls back to downloaded, downloading and paused, so
                // by default the list includes items still in progress and items that are paused.
                if (downloadStatus == null || downloadStatus.Count() < 1) downloadStatus = new List<DownloadStatus> { DownloadStatus.Downloaded, DownloadStatus.Downloading, DownloadStatus.Paused };
                // The statuses are joined as their integer enum values separated by commas. For
                // example, enum values 2 and 4 become "2,4", which the Sql helper places into the
                // query.
                string queryString = Sql.sa_downloadedAssets(string.Join(",", from d in downloadStatus select (int)d));
                var result = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
                return result;
            }
            catch (Exception ex)
            {
                // Logs through HandleException, then rethrows with throw; so the caller still sees
                // the original exception and its stack trace.
                HandleException(ex);
                throw;
            }
        }
        #endregion

        #endregion

        #region What's New

        /// <summary>
        /// Gets all what's new asynchronous.
        /// </summary>
        /// <returns>The all what's new asynchronous.</returns>
        /// <param name="assetType">Asset type.</param>
        public async Task<IList<FeatureGroup>> GetAllWhatsNewAsync(AssetType assetType, ViewType viewType, int rows, bool filtered = false)
        {
            // Only a null assetType is accepted; any non-null value throws before the database is
            // touched.
            if (assetType != null)
                throw new NotImplementedException();

            string queryString = Sql.sa_featureMonths();

            // Fetches the month list first, then runs one query per month, so N months cost N + 1
            // queries on the shared connection.
            var resultMonth = await ASYNC_CONNECTION.QueryAsync<MonthRow>(queryString).ConfigureAwait(false);
            var groupedFeatures = new List<FeatureGroup> { };
            foreach (MonthRow monthRow in resultMonth)
            {
                // Each month is guarded on its own: a failing month is logged and skipped, and the
                // remaining months are still returned.
                try
                {
                    queryString = Sql.sa_filteredWhatsNewItemsForMonth((int)viewType, monthRow.month);
                    var result = await ASYNC_CONNECTION.QueryAsync<Feature>(queryString).ConfigureAwait(false);
                    // Months with no matching features are left out, so the result holds only
                    // non-empty groups, in the order the month query returned them.
                    if (result.Count() > 0)
                    {
                        // Title is the raw month string from the database, and TotalCount is the
                        // number of items actually returned for that month.
                        groupedFeatures.Add(new FeatureGroup { Items = result.ToList(), TotalCount = result.Count(), Title = monthRow.month });
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                }
            }
            return groupedFeatures;
        }

        /// <summary>
        /// Gets the whats new asynchronous.
        /// </summary>
        /// <returns>The whats new asynchronous.</returns>
        /// <param name="rows">Rows.</param>
        public async Task<IList<Feature>> GetFeaturesAsync(ViewType viewType, int featureType, int rows)
        {
            // Fetches features of the given type, newest date first, with offset 0 and the given
            // row limit. The sort is passed as SQL text.
            string queryString = Sql.sa_featuredItemsForFeatureType((int)viewType, featureType, rows, 0, "F.date DESC");
            return await ASYNC_CONNECTION.QueryAsync<Feature>(queryString).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the view all whats new asynchronous.
        /// </summary>
        /// <returns>The view all whats new asynchronous.</returns>
        /// <param name="assetType">Asset type.</param>
        /// <param name="date">Date.</param>
        public async Task<IList<FeatureGroup>> GetViewAllFeaturesAsync(AssetType assetType, ViewType viewtype, DateTime date, int featureType, int rows)
        {
            // Loads every feature of the type by passing int.MaxValue as the row limit, then
            // groups them in memory by year and month without zero padding: March 2021 gives
            // "2021-3" and December gives "2021-12". GroupBy keeps the order in which keys first
            // appear, and the input is sorted by date descending, so the newest month comes first.
            // A feature with a null Date throws InvalidOperationException.
            return (from f in await GetFeaturesAsync(viewtype, featureType, int.MaxValue).ConfigureAwait(false)
                    group f by $"{f.Date.Value.Year}-{f.Date.Value.Month}"
                    into g
                    select new FeatureGroup
                    {
                        Items = g.ToList(),
                        TotalCount = g.Count(),
                        Title = g.Key
                    }).ToList();
        }

        /// <summary>
        /// Gets the whats new asynchronous.
        /// </summary>
        /// <returns>The whats new asynchronous.</returns>
        /// <param name="rows">Rows.</param>
        public async Task<IList<Feature>> GetWhatsNewAsync(int rows, ViewType viewType)
        {
            // Same query as GetFeaturesAsync with the feature type fixed at 1.
            string queryString = Sql.sa_featuredItemsForFeatureType((int)viewType, 1, rows, 0, "F.date DESC");
            return await ASYNC_CONNECTION.QueryAsync<Feature>(queryString).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the feature count for identifier asynchronous.
        /// </summary>
        /// <returns>The feature count for identifier asynchronous.</returns>
        /// <param name="id">Identifier.</param>
        public async Task<int> GetFeatureCountForIdAsync(int id)
        {
            // Count queries map to Scalar rows. The first row's Count is the answer, and an empty
            // or null result gives 0.
            string queryString = Sql.sa_featureCountForId(id);
            var result = await ASYNC_CONNECTION.QueryAsync<Scalar>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0].Count;
            else
                return 0;
        }

        #endregion

        #region Related Assets

        /// <summary>
        /// Gets the releated assets asynchronous.
        /// </summary>
        /// <returns>The releated assets asynchronous.</returns>
        /// <param name="assetId">Asset identifier.</param>
        public async Task<IList<AssetItem>> GetReleatedAssetsAsync(string assetId, string deviceLocale, int rows, ViewType viewType)
        {
            // Related assets are limited by the device locale, the row count and the view type,
            // all passed to the query builder.
            return await ASYNC_CONNECTION.QueryAsync<AssetItem>(Sql.sa_relatedAssets(assetId, deviceLocale, rows, (int)viewType)).ConfigureAwait(false);
        }

        #endregion

        #region Latest Videos

        /// <summary>
        /// Gets the latest resources asynchronous.
        /// </summary>
        /// <returns>The latest resources asynchronous.</returns>
        public async Task<IList<AssetItem>> GetLatestVideosAsync(int rows, string deviceLocale, string[] assettypes)
        {
            // Takes several asset type ids in one call, unlike the two single-type methods below,
            // which pass their fixed constants.
            return await ASYNC_CONNECTION.QueryAsync<AssetItem>(
                Sql.sa_latestAssetsOfAssetTypes(
                    assettypes, deviceLocale, rows)).ConfigureAwait(false);
        }
        /// <summary>
        /// Gets the latest techniques asynchronous.
        /// </summary>
        /// <returns>The latest techniques asynchronous.</returns>
        public async Task<IList<AssetItem>> GetLatestTechniqueGuidesAsync(int rows, string deviceLocale)
        {
            // Uses the fixed upper-case technique guide id rather than a caller-supplied value.
            return await ASYNC_CONNECTION.QueryAsync<AssetItem>(
                Sql.sa_latestAssetsOfAssetType(
                    SASurgicalTechniqueGuideAssetTypeId, deviceLocale, rows)).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the latest PEAs asynchronous.
        /// </summary>
        /// <returns>The latest PEAs asynchronous.</returns>
        public async Task<IList<AssetItem>> GetLatestPatientEducationAnimationAsync(int rows, string deviceLocale)
        {
            // Uses the fixed upper-case animation id, which makes this a single-type case of the
            // latest-assets query.
            return await ASYNC_CONNECTION.QueryAsync<AssetItem>(
                Sql.sa_latestAssetsOfAssetType(
                    SAPatientEducationAnimationAssetTypeId, deviceLocale, rows)).ConfigureAwait(false);
        }
        #endregion


        /// <summary>
        /// Asset types the filters asynchronous.
        /// </summary>
        /// <returns>The filters asynchronous.</returns>
        /// <param name="viewType">View type.</param>
        private async Task<List<AssetTypeFilter>> AssetTypeFiltersAsync(ViewType viewType)
        {
            // Filter lists for one view, read straight from the filter tables that the Set/Clear
            // methods write.
            return await ASYNC_CONNECTION.QueryAsync<AssetTypeFilter>(Sql.sa_assetTypeFilters((int)viewType)).ConfigureAwait(false);

        }

        /// <summary>
        /// Locales the filters asynchronous.
        /// </summary>
        /// <returns>The filters asynchronous.</returns>
        /// <param name="viewType">View type.</param>
        private async Task<List<LocaleFilter>> LocaleFiltersAsync(ViewType viewType)
        {
            // Locale filter rows for the view; GetAssetListFiltersAsync loads these for every
            // filter type except Taxa.
            return await ASYNC_CONNECTION.QueryAsync<LocaleFilter>(Sql.sa_localeFilters((int)viewType)).ConfigureAwait(false);

        }

        /// <summary>
        /// Taxa the filter async.
        /// </summary>
        /// <returns>The filter async.</returns>
        /// <param name="viewType">View type.</param>
        private async Task<List<TaxaFilter>> TaxaFilterAsync(ViewType viewType)
        {
            // Taxa filter rows for the view, loaded only for the Complete, Taxa and TaxaAndLocales
            // filter types.
            return await ASYNC_CONNECTION.QueryAsync<TaxaFilter>(Sql.sa_taxaFilters((int)viewType)).ConfigureAwait(false);
        }

        #region Assets

        /// <summary>
        /// Gets the assets for taxonomy asynchronous.
        /// </summary>
        /// <returns>The assets for taxonomy asynchronous.</returns>
        /// <param name="assetType">Asset type.</param>
        public async Task<IList<AssetGroup>> AssetsForTaxaAsync(Taxa taxa, AssetType assetType, ViewType viewType, int countPerGroup)
        {
            // Stage one: asset type groups for the taxa with no row cap (int.MaxValue), ordered by
            // revision date descending.
            string queryString = Sql.sa_filteredAssetTypesForTaxa(taxa.Id, (int)viewType, 0, int.MaxValue, "A.revisiondate", "DESC");

            var assetGroups = await ASYNC_CONNECTION.QueryAsync<AssetGroup>(queryString).ConfigureAwait(false);
            // Stage two: one query per group fills its Items, capped at countPerGroup, so G groups
            // cost G + 1 queries. TotalCount and Title come from the stage-one row mapping.
            foreach (AssetGroup assetGroup in assetGroups)
            {
                queryString = Sql.sa_filteredAssetsForTaxaAndAssetType(taxa.Id, assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                // Each generated item query is written to the shared info log before it runs.
                Helpers.Logging.Shared.Info(queryString);
                assetGroup.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);

            }
            return assetGroups;
        }

        /// <summary>
        /// Gets the asset groups asynchronous 2.
        /// </summary>
        /// <returns>The asset groups asynchronous 2.</returns>
        /// <param name="taxaId">Taxa identifier.</param>
        /// <param name="assetType">Asset type.</param>
        /// <param name="viewType">View type.</param>
        /// <param name="countPerGroup">Count per group.</param>
        public async Task<IList<AssetGroup>> GetAssetGroupsAsync2(string taxaId, AssetType assetType, ViewType viewType, int countPerGroup)
        {
            // A null assetType means all types, grouped as in AssetsForTaxaAsync. A non-null
            // assetType with a blank Id is rejected with a GENERIC_ERROR ApiException.
            if (assetType == null) // Get all assets
            {
                string queryString = Sql.sa_filteredAssetTypesForTaxa(taxaId, (int)viewType, 0, int.MaxValue, "A.revisiondate", "DESC");

                var assetGroups = await ASYNC_CONNECTION.QueryAsync<AssetGroup>(queryString).ConfigureAwait(false);
                foreach (AssetGroup assetGroup in assetGroups)
                {
                    queryString = Sql.sa_filteredAssetsForTaxaAndAssetType(taxaId, assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                    Helpers.Logging.Shared.Info(queryString);
                    assetGroup.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);

                }
                return assetGroups;
            }
            else if (!string.IsNullOrWhiteSpace(assetType.Id))
            {
                // Single-type branch: one item query capped at countPerGroup, wrapped in one
                // group.
                string queryString = Sql.sa_filteredAssetsForTaxaAndAssetType(taxaId, assetType.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                var assets = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);

                // Here TotalCount is the number of rows returned, so with countPerGroup 10 it is
                // at most 10, not the full number of matching assets.
                var assetGroup = new AssetGroup
                {
                    TotalCount = assets.Count(),
                    Items = assets,
                    Title = assetType.Title,
                    Id = assetType.Id
                };
                return new List<AssetGroup> { assetGroup };
            }
            else
            {
                throw new ApiException("GENERIC_ERROR");
            }


        }

        /// <summary>
        /// Returns all Assets of the specified filetype, grouped by AssetType
        /// </summary>
        /// <param name="fileType">Surgeonapp FileType</param>
        /// <param name="viewType">Viewcontext</param>
        /// <returns>Assetgroup</returns>
        public async Task<IList<AssetGroup>> GetAllAssetByFileTypeAsync(string fileType, ViewType viewType, int countPerGroup)
        {
            // The group query supplies each group's id, title and total count;
            // FilteredTypesForFileType receives these columns.
            string queryString = Sql.sa_filteredAssetTypesForFileType(fileType, (int)viewType, 0, int.MaxValue, "A.revisiondate", "DESC");
            var assetGroups = new List<AssetGroup>();
            try
            {
                var result = await ASYNC_CONNECTION.QueryAsync<FilteredTypesForFileType>(queryString).ConfigureAwait(false);
                foreach (var atype in result)
                {
                    // Unlike the taxa methods, TotalCount here is the count column from the group
                    // query, so it can exceed the number of Items fetched below.
                    AssetGroup group = new AssetGroup() { Id = atype.id, Title = atype.title, TotalCount = atype.count };

                    // Items must match both the group's asset type and the requested file type,
                    // capped at countPerGroup.
                    queryString = Sql.sa_filteredAssetsWithAssetTypeAndFileType(group.Id, fileType, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                    group.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
                    assetGroups.Add(group);
                }

                return assetGroups;
            }
            catch (Exception ex)
            {
                // Logs and rethrows; no partial list is returned if any group query fails midway.
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the assets for taxonomy asynchronous.
        /// </summary>
        /// <returns>The assets for taxonomy asynchronous.</returns>
        /// <param name="assetType">Asset type.</param>
        public async Task<IList<AssetGroup>> GetAssetsForTaxaAsync(string taxa, ViewType viewType, int countPerGroup)
        {
            string queryString;
            // One reserved taxa string switches both stages to the all-assets queries; any other
            // value is treated as a taxa id.
            if (taxa == "lorlatro")
                queryString = Sql.sa_filteredAssetTypesForAll((int)viewType, int.MaxValue, 0, "A.revisiondate", "DESC");
            else
                queryString = Sql.sa_filteredAssetTypesForTaxa(taxa, (int)viewType, 0, int.MaxValue, "A.revisiondate", "DESC");

            var assetGroups = await ASYNC_CONNECTION.QueryAsync<AssetGroup>(queryString).ConfigureAwait(false);
            foreach (AssetGroup assetGroup in assetGroups)
            {
                // This must repeat the same test as above, so that groups built from the
                // all-assets query are also filled with all-assets items.
                if (taxa == "lorlatro")
                    queryString = Sql.sa_filteredAssetsForAllAndAssetType(assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                else
                    queryString = Sql.sa_filteredAssetsForTaxaAndAssetType(taxa, assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");

                Helpers.Logging.Shared.Info(queryString);
                assetGroup.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
                // NumberToShow equals the fetched item count only when there is no cap. For
                // example, countPerGroup 5 gives 5 even if a group has 3 items, while int.MaxValue
                // with 3 items gives 3.
                assetGroup.NumberToShow = countPerGroup == int.MaxValue ? assetGroup.Items.Count() : countPerGroup;
            }
            return assetGroups;
        }

        /// <summary>
        /// Gets the view all asset groups asynchronous.
        /// </summary>
        /// <returns>The view all asset groups asynchronous.</returns>
        /// <param name="assetType">Asset type.</param>
        public async Task<IList<AssetGroup>> GetViewAllAssetGroupsAsync(AssetType assetType, ViewType viewType, int countPerGroup, bool filtered = true)
        {
            // When filtered is true the filtered query variants are used; when false the
            // unfiltered ones are. The choice applies to both stages.
            if (assetType == null) // Get all assets
            {
                string queryString;
                if (filtered)
                    queryString = Sql.sa_filteredAssetTypesForAll((int)viewType, int.MaxValue, 0, "A.revisiondate", "DESC");
                else
                    queryString = Sql.sa_assetTypesForAll((int)viewType, int.MaxValue, 0, "A.revisiondate", "DESC");


                // Groups across all taxa for the view; each group's Items are capped at
                // countPerGroup.
                var assetGroups = await ASYNC_CONNECTION.QueryAsync<AssetGroup>(queryString).ConfigureAwait(false);
                foreach (AssetGroup assetGroup in assetGroups)
                {
                    if (filtered)
                        queryString = Sql.sa_filteredAssetsForAllAndAssetType(assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                    else
                        queryString = Sql.sa_assetsForAllAndAssetType(assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");

                    assetGroup.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
                }
                return assetGroups;
            }
            else if (!string.IsNullOrWhiteSpace(assetType.Id))
            {
                string queryString;
                if (filtered)
                    queryString = Sql.sa_filteredAssetsForAllAndAssetType(assetType.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                else
                    queryString = Sql.sa_assetsForAllAndAssetType(assetType.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");

                var assets = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);

                // A blank title is looked up from the asset type id. This writes the title back
                // into the caller's AssetType object.
                if (string.IsNullOrWhiteSpace(assetType.Title))
                    assetType.Title = await ASYNC_CONNECTION.ExecuteScalarAsync<string>(Sql.sa_titleForAssetType(assetType.Id)).ConfigureAwait(false);

                // NumberToShow follows the same rule as in GetAssetsForTaxaAsync, while TotalCount
                // is the number of rows actually returned.
                var assetGroup = new AssetGroup
                {
                    NumberToShow = countPerGroup == int.MaxValue ? assets.Count() : countPerGroup,
                    TotalCount = assets.Count(),
                    Items = assets,
                    Title = assetType.Title,
                    Id = assetType.Id
                };
                return new List<AssetGroup> { assetGroup };
            }
            else
            {
                throw new ApiException("GENERIC_ERROR");
            }
        }

        /// <summary>
        /// Gets the view all asset groups asynchronous.
        /// </summary>
        /// <returns>The view all asset groups asynchronous.</returns>
        /// <param name="assetTypeIds">Asset type identifiers.</param>
        /// <param name="countPerGroup">Count per group.</param>
        /// <param name="viewType">View type.</param>
        /// <param name="filtered">If set to <c>true</c> filtered.</param>

        public async Task<IList<AssetGroup>> GetViewAllAssetGroupsAsync(string[] assetTypeIds, ViewType viewType, int countPerGroup, bool filtered)
        {
            try
            {

                // Groups are limited to the given asset type ids. The item query for each group
                // has no taxa restriction.
                string queryString;
                if (filtered)
                    queryString = Sql.sa_filteredAssetTypesForAssetTypeIds(assetTypeIds, (int)viewType);
                else
                    queryString = Sql.sa_assetTypesForAssetTypeIds(assetTypeIds, (int)viewType);

                var assetGroups = await ASYNC_CONNECTION.QueryAsync<AssetGroup>(queryString).ConfigureAwait(false);

                foreach (AssetGroup assetGroup in assetGroups)
                {
                    if (filtered)
                        queryString = Sql.sa_filteredAssetsForAllAndAssetType(assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");
                    else
                        queryString = Sql.sa_assetsForAllAndAssetType(assetGroup.Id, (int)viewType, 0, countPerGroup, "A.revisiondate", "DESC");

                    assetGroup.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
                }
                return assetGroups;
            }
            catch (Exception)
            {

                throw;
            }
        }


        /// <summary>
        /// Keywords the search asset groups asynchronous.
        /// </summary>
        /// <returns>The search asset groups asynchronous.</returns>
        /// <param name="keywords">Keywords.</param>
        /// <param name="assetType">Asset type.</param>
        /// <param name="viewType">View type.</param>
        /// <param name="countPerGroup">Count per group.</param>
        public async Task<IList<AssetGroup>> GetKeywordSearchAssetGroupsAsync(string keywords, AssetType assetType, ViewType viewType, int countPerGroup, string deviceLocale = "en")
        {
            if (assetType == null) // Get all assets
            {
                // Groups are the asset types that have matches for the keyword string within the
                // view.
                string queryString = Sql.sa_filteredAssetTypesForSearchString((int)viewType, keywords);
                var assetGroups = await ASYNC_CONNECTION.QueryAsync<AssetGroup>(queryString).ConfigureAwait(false);
                foreach (AssetGroup assetGroup in assetGroups)
                {
                    // This search item query receives countPerGroup before the 0, the reverse of
                    // the order used by the asset queries above.
                    queryString = Sql.sa_filteredAssetsForSearchStringAndAssetType(assetGroup.Id, keywords, (int)viewType, countPerGroup, 0, "A.revisiondate", "DESC");
                    assetGroup.Items = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
                }
                return assetGroups;
            }
            else if (!string.IsNullOrWhiteSpace(assetType.Id))
            {
                // Single-type keyword search: one capped query wrapped in a single group. A blank
                // Id is rejected below.
                string queryString = Sql.sa_filteredAssetsForSearchStringAndAssetType(assetType.Id, keywords, (int)viewType, countPerGroup, 0, "A.revisiondate", "DESC");
                var assets = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);

                var assetGroup = new AssetGroup
                {
                    TotalCount = assets.Count(),
                    Items = assets,
                    Title = assetType.Title,
                    Id = assetType.Id
                };
                return new List<AssetGroup> { assetGroup };
            }
            else
            {
                throw new ApiException("GENERIC_ERROR");
            }
        }

        /// <summary>
        /// Keywords the search assets asynchronous.
        /// </summary>
        /// <returns>The search assets asynchronous.</returns>
        /// <param name="keywords">Keywords.</param>
        public async Task<IList<AssetItem>> KeywordSearchAssetsAsync(string keywords, int page, int perPage, ViewType viewType, string deviceLocale = "en")
        {
            // Pages are 1-based: the pre-decrement turns page into a zero-based index before
            // multiplying. For example, page 3 with perPage 20 gives offset 40.
            string queryString = Sql.sa_filteredAssetsForSearchString((int)viewType, keywords, perPage, (--page) * perPage);
            return await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
        }

        /// <summary>
        /// Counts the keyword search assets asynchronous.
        /// </summary>
        /// <returns>The keyword search assets asynchronous.</returns>
        /// <param name="keywords">Keywords.</param>
        public async Task<int> KeywordSearchAssetsCountAsync(string keywords, ViewType viewType)
        {
            // Total number of keyword matches for the view, read from the first Scalar row; 0 when
            // no row comes back.
            string queryString = Sql.sa_filteredAssetsCountForSearchString((int)viewType, keywords);
            var result = await ASYNC_CONNECTION.QueryAsync<Scalar>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0].Count;
            else
                return 0;
        }

        /// <summary>
        /// Gets the obsolete asset downloads asynchronous.
        /// </summary>
        /// <returns>The obsolete asset downloads asynchronous.</returns>
        public async Task<IList<AssetItem>> GetObsoleteAssetDownloadsAsync()

        {
            try
            {
                // On a SQLite failure the generated SQL is rebuilt and logged along with the
                // exception; other failures are logged without SQL. Both paths rethrow.
                return await ASYNC_CONNECTION.QueryAsync<AssetItem>(Sql.sa_assetsWithObsoleteDownload()).ConfigureAwait(false);
            }
            catch (SQLiteException ex)
            {
                Helpers.Logging.Shared.Error(ex, Sql.sa_assetsWithObsoleteDownload());
                throw;
            }
            catch (Exception ex)
            {
                Helpers.Logging.Shared.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Looks up an asset by its base64 id; the remote search results are matched to local rows
        /// this way. It returns the first row, or null when there is none.
        /// </summary>
        public async Task<AssetItem> GetAssetByBase64IdAsync(string base64Id)
        {
            string queryString = Sql.sa_assetForBase64Id(base64Id);
            var result = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0];
            else
                return null;
        }

        /// <summary>
        /// Gets the asset by identifier asynchronous.
        /// </summary>
        /// <returns>The asset by identifier asynchronous.</returns>
        /// <param name="id">Identifier.</param>
        public async Task<AssetItem> GetAssetByIdAsync(string id)
        {
            // Returns the first matching asset, or null when none matches; callers must handle
            // null rather than an exception.
            string queryString = Sql.sa_assetForId(id);
            var result = await ASYNC_CONNECTION.QueryAsync<AssetItem>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0];
            else
                return null;
        }

        /// <summary>
        /// Number of assets that match the id, taken from the first Scalar row; 0 on an empty
        /// result.
        /// </summary>
        public async Task<int> GetAssetCountForIdAsync(string id)
        {
            string queryString = Sql.sa_assetCountForId(id);
            var result = await ASYNC_CONNECTION.QueryAsync<Scalar>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0].Count;
            else
                return 0;
        }


        /// <summary>
        /// Gets the collection assets asynchronous.
        /// </summary>
        /// <returns>The collection assets asynchronous.</returns>
        /// <param name="collectionId">Collection identifier.</param>
        public async Task<IList<AssetItem>> GetCollectionAssetsAsync(string collectionId)
        {
            try
            {
                // Same logging pattern as GetObsoleteAssetDownloadsAsync: SQL text is logged only
                // for SQLite errors, and both paths rethrow.
                return await ASYNC_CONNECTION.QueryAsync<AssetItem>(Sql.sa_collectionAssets(collectionId)).ConfigureAwait(false);
            }
            catch (SQLiteException ex)
            {
                Helpers.Logging.Shared.Error(ex, Sql.sa_collectionAssets(collectionId));
                throw;
            }
            catch (Exception ex)
            {
                Helpers.Logging.Shared.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the collection by identifier asynchronous.
        /// </summary>
        /// <returns>The collection by identifier asynchronous.</returns>
        /// <param name="id">Identifier.</param>
        public async Task<Collection> GetCollectionByIdAsync(string id)
        {
            string queryString = Sql.sa_collectionForId(id);
            var result = await ASYNC_CONNECTION.QueryAsync<Collection>(queryString).ConfigureAwait(false);
            // Unlike the asset lookups, a missing collection throws KeyNotFoundException instead
            // of returning null.
            if (result != null && result.Count > 0)
                return result[0];
            else throw new KeyNotFoundException();
        }

        /// <summary>
        /// Gets the collection count for identifier asynchronous.
        /// </summary>
        /// <returns>The collection count for identifier asynchronous.</returns>
        /// <param name="id">Identifier.</param>
        public async Task<int> GetCollectionCountForIdAsync(string id)
        {
            string queryString = Sql.sa_collectionCountForId(id);
            var result = await ASYNC_CONNECTION.QueryAsync<Scalar>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0].Count;
            else
                return 0;
        }

        /// <summary>
        /// Gets the curated collections asynchronous.
        /// </summary>
        /// <returns>The curated collections asynchronous.</returns>
        /// <param name="assetType">Asset type.</param>
        /// <param name="viewType">View type.</param>
        /// <param name="taxa">Taxa.</param>
        /// <param name="searchString">Search string.</param>
        /// <param name="count">Count.</param>
        /// <param name="filtered">If set to <c>true</c> filtered.</param>
        public async Task<IList<Collection>> GetCuratedCollectionsAsync(AssetType assetType, ViewType viewType, Taxa taxa, string searchString, int count, bool filtered = false)
        {
            // Every branch sorts by weight descending, then by edit date descending, at offset 0;
            // viewType picks the query family.
            string queryString = "";
            switch (viewType)
            {
                case ViewType.AllLibrary:
                    queryString = Sql.sa_curatedCollections(count, 0, "c.weight DESC, c.editdate DESC");
                    return await ASYNC_CONNECTION.QueryAsync<Collection>(queryString).ConfigureAwait(false);

                // Only the Search view uses searchString; other view types ignore it.
                case ViewType.Search:
                    queryString = Sql.sa_filteredCuratedCollectionsForSearchString(searchString, (int)viewType, count, 0, "c.weight DESC, c.editdate DESC");
                    return await ASYNC_CONNECTION.QueryAsync<Collection>(queryString).ConfigureAwait(false);

                case ViewType.MyResources:
                    // In MyResources, a missing taxa and the IsAll taxa both fall back to the
                    // filtered collection query that the default branch also uses.
                    if (taxa == null)
                    {
                        queryString = Sql.sa_filteredCuratedCollections((int)viewType, count, 0, "c.weight DESC, c.editdate DESC");
                        return await ASYNC_CONNECTION.QueryAsync<Collection>(queryString).ConfigureAwait(false);
                    }
                    if (taxa.IsAll)
                        queryString = Sql.sa_filteredCuratedCollections((int)viewType, count, 0, "c.weight DESC, c.editdate DESC");
                    else
                        queryString = Sql.sa_curatedCollectionsForTaxa(taxa.Id, count, int.MaxValue, 0, "c.weight DESC, c.editdate DESC");

                    return await ASYNC_CONNECTION.QueryAsync<Collection>(queryString).ConfigureAwait(false);
                default:
                    queryString = Sql.sa_filteredCuratedCollections((int)viewType, count, 0, "c.weight DESC, c.editdate DESC");
                    return await ASYNC_CONNECTION.QueryAsync<Collection>(queryString).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets the curated collections count asynchronous.
        /// </summary>
        /// <returns>The curated collections count asynchronous.</returns>
        public async Task<int> GetCuratedCollectionsCountAsync()
        {
            // Counts curated collections with no view or filter arguments; 0 when no row comes
            // back.
            string queryString = Sql.sa_curatedCollectionsCount();
            var result = await ASYNC_CONNECTION.QueryAsync<Scalar>(queryString).ConfigureAwait(false);
            if (result != null && result.Count > 0)
                return result[0].Count;
            else
                return 0;
        }

        /// <summary>
        /// Suggestives keyword search.
        /// </summary>
        /// <returns>The keyword search.</returns>
        /// <param name="keywords">Keywords.</param>
        /// <param name="page">Page.</param>
        /// <param name="perPage">Per page.</param>
        public async Task<PagableListAsyncResponse<IList<RecentSearch>>> SuggestiveKeywordSearchAsync(ApiClientParameters parameters, string keywords, int page, int perPage, AssetListFilters assetListFilters)
        {

            try
            {
                // Stays null when no filters are given, and becomes a possibly empty
                // comma-separated list of locale ids otherwise.
                string strLanguageFilter = null;
                if (assetListFilters != null)
                {
                    strLanguageFilter = getLanguageFilter(assetListFilters);
                }

                var headers = new Dictionary<string, string>();
                // Local function handed to the response header handler; calling it replaces the
                // captured headers dictionary.
                void updateHeaders(Dictionary<string, string> dictionary)
                {
                    headers = dictionary;
                }


                // The client wraps a header-capturing handler, and the JWTConection extension
                // prepares it from the caller's parameters and the language filter.
                var httpClient = new HttpClient(new HttpResponseHeaderHandler(null) { UpdateHeaders = updateHeaders }).JWTConection(parameters, strLanguageFilter);

                // Refit builds a typed client for the search interface over this HttpClient, with
                // Newtonsoft JSON serialization.
                var searchApi = Refit.RestService.For<global::SurgeonApp.Common.Services.ISearchApi>(httpClient, new Refit.RefitSettings(new Refit.NewtonsoftJsonContentSerializer()));

                // Page numbers are sent to the service as strings, together with the caller's
                // country.
                var items = await searchApi.Suggestions(parameters.Country, keywords, page.ToString(), perPage.ToString()).ConfigureAwait(false);

                IList<RecentSearch> recentSearches = new List<RecentSearch>();
                // Suggestions get sequential string ids "1", "2", … in the order the service
                // returned them; these ids are not database keys.
                int temp_id = 1;
                foreach (string item in items)
                {
                    // Each suggestion carries the original query, the current local time, and Type
                    // 1, which marks a suggestion.
                    recentSearches.Add(new RecentSearch
                    {
                        Id = temp_id.ToString(),
                        Text1 = item,
                        Query = keywords,
                        Date = System.DateTime.Now,
                        Type = 1  // Suggestion type is 1
                    });
                    temp_id++;
                }

                return new PagableListAsyncResponse<IList<RecentSearch>>
                {
                    ResponseObject = recentSearches
                };
            }
            catch (Exception)
            {
                // Any failure, including cancellation and HTTP errors, is replaced by a generic
                // ApiException, and the original exception is not attached.
                throw new ApiException("ERROR");
            }


        }


        /// <summary>
        /// Remote keyword search: the server returns matching ids, and each one is loaded from the
        /// local database, so the result holds only assets that exist locally.
        /// </summary>
        public async Task<PagableListAsyncResponse<IList<AssetItem>>> KeywordSearchAssetsAsync(ApiClientParameters parameters, string keywords, int page, int perPage, AssetListFilters assetListFilters)
        {
            try
            {
                string strLanguageFilter = null;
                string strAssetTypeFilter = null;
                string strTaxaFilter = null;
                if (assetListFilters != null)
                {
                    // All three filter strings are built only when filters are given; with null
                    // filters every string stays null.
                    strLanguageFilter = getLanguageFilter(assetListFilters);
                    strAssetTypeFilter = getAssetTypesFilter(assetListFilters);
                    strTaxaFilter = getTaxaFilter(assetListFilters);
                }

                var headers = new Dictionary<string, string>();
                void updateHeaders(Dictionary<string, string> dictionary)
                {
                    headers = dictionary;
                }


                var httpClient = new HttpClient(new HttpResponseHeaderHandler(null) { UpdateHeaders = updateHeaders }).JWTConection(parameters, strLanguageFilter);

                var searchApi = Refit.RestService.For<global::SurgeonApp.Common.Services.ISearchApi>(httpClient, new Refit.RefitSettings(new Refit.NewtonsoftJsonContentSerializer()));

                IList<global::SurgeonApp.Common.Services.dto.SearchResponse> items;
                // An empty asset type filter (no types on, or the all-types sentinel switched on
                // first) calls the endpoint without asset types; otherwise the comma-separated
                // list goes to the type-specific endpoint.
                if (string.IsNullOrWhiteSpace(strAssetTypeFilter))
                    items = await searchApi
                        .Assets(parameters.Country, keywords, page.ToString(), perPage.ToString(), strTaxaFilter)
                        .ConfigureAwait(false);
                else
                    items = await searchApi
                    .AssetsByAssetTypes(parameters.Country, keywords, page.ToString(), perPage.ToString(), strAssetTypeFilter, strTaxaFilter)
                    .ConfigureAwait(false);

                IList<AssetItem> assets = new List<AssetItem>();
                // Count defaults to 0 and changes only when the captured headers include an
                // X-Total-Count value that parses as an integer.
                int? totalCount = 0;
                // Headers are read only after the search call has completed, from whatever
                // dictionary updateHeaders last stored.
                if (headers != null && headers.Count > 0)
                {
                    if (headers.TryGetValue("X-Total-Count", out string totalCountString))
                    {
                        if (int.TryParse(totalCountString, out int tempTotalCount))
                            totalCount = tempTotalCount;

                        // Logs the count after the parse attempt, so an unparsable header still
                        // logs 0.
                        Helpers.Logging.Shared.Info($"X-Total-Count = {totalCount}");
                    }
                }

                // The ids are resolved one at a time, in server order; each one costs a local
                // query.
                foreach (var item in items)
                {
                    // The id we get back from the API is "asset-<base64id>"
                    var base64Id = System.Text.RegularExpressions.Regex.Replace(item.Id, "asset-", "");

                    // Query this item from the database
                    var asset = await GetAssetByBase64IdAsync(base64Id).ConfigureAwait(false);
                    // Ids with no local row are dropped, so a page may hold fewer assets than
                    // perPage while Count still reports the server's total.
                    if (asset != null && asset.Id != null)
                        assets.Add(asset);
                }

                return new PagableListAsyncResponse<IList<AssetItem>>
                {
                    ResponseObject = assets,
                    Count = totalCount
                };
            }
            catch (Refit.ApiException)
            {
                // Refit's own ApiException becomes SERVICE_ERROR. Every other failure, including
                // local database errors during lookup, becomes ERROR.
                throw new ApiException("SERVICE_ERROR");
            }
            catch (Exception)
            {
                throw new ApiException("ERROR");
            }
        }

        #region FilterBuilderMethods

        /// <summary>
        /// Builds a comma-separated list of the Ids of filters that are on. Scanning stops at the
        /// first all-types sentinel that is on. For example, A on, B off, sentinel on, C on gives
        /// "A", and a list that starts with the sentinel on gives "".
        /// </summary>
        private string getAssetTypesFilter(AssetListFilters assetListFilters)
        {
            var sb = new StringBuilder();
            if (assetListFilters != null && assetListFilters.AssetTypeFilters != null)
            {
                foreach (AssetTypeFilter filterItem in assetListFilters.AssetTypeFilters)
                {
                    // break rather than continue: ids collected before the sentinel are kept, and
                    // those after it are ignored.
                    if (filterItem.On && "LorlatroAllAssetTypes".Equals(filterItem.Id))
                    {
                        break;
                    }

                    if (filterItem.On)
                    {
                        sb.Append(filterItem.Id);
                        sb.Append(",");
                    }
                }

                // remove the trailing ","
                if (sb.Length > 0)
                    sb.Length--;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same rule as getAssetTypesFilter, applied to the locale filters with the all-locales
        /// sentinel id.
        /// </summary>
        private string getLanguageFilter(AssetListFilters assetListFilters)
        {
            var sb = new StringBuilder();
            if (assetListFilters != null && assetListFilters.LocaleFilters != null)
            {
                foreach (LocaleFilter filterItem in assetListFilters.LocaleFilters)
                {
                    // A sentinel that is on ends the scan; a sentinel that is off is skipped like
                    // any other filter that is off.
                    if (filterItem.On && "LorlatroAllLocaleFilterId".Equals(filterItem.Id))
                    {
                        break;
                    }

                    if (filterItem.On)
                    {
                        sb.Append(filterItem.Id);
                        sb.Append(",");
                    }
                }

                // remove the trailing ","
                if (sb.Length > 0)
                    sb.Length--;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Same rule again for the taxa filters. The result goes to both search endpoints as the
        /// taxa parameter, empty when nothing is selected.
        /// </summary>
        private string getTaxaFilter(AssetListFilters assetListFilters)
        {
            var sb = new StringBuilder();
            if (assetListFilters != null && assetListFilters.TaxaFilters != null)
            {
                foreach (TaxaFilter filterItem in assetListFilters.TaxaFilters)
                {
                    // Stops at the all-taxa sentinel when it is on, so earlier selections remain
                    // in the list.
                    if (filterItem.On && "LorlatroAllTaxas".Equals(filterItem.Id))
                    {
                        break;
                    }

                    if (filterItem.On)
                    {
                        sb.Append(filterItem.Id);
                        sb.Append(",");
                    }
                }

                // remove the trailing ","
                if (sb.Length > 0)
                    sb.Length--;
            }

            return sb.ToString();
        }

        #endregion

        #endregion
    }
}
