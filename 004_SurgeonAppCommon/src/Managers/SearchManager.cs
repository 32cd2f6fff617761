/*
 * Wraps two stores behind ISearchManager: a recent-search store over SQLite and an asset
 * repository for keyword searches, both created lazily on first use. Every public method returns
 * an AsyncResponse and turns exceptions into ApiException errors instead of throwing. The offline
 * and online asset searches record their keywords as a recent search when the result has at least
 * one item, without waiting for that write.
 */
namespace SurgeonApp.Common.Managers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Lorlatro.Common.Databases.SurgeonApp;
    using Lorlatro.Common.Interfaces;
    using Lorlatro.Common.Models;
    using Lorlatro.Common.Helpers;
    using SurgeonApp.Common.Interfaces;

    using GalaSoft.MvvmLight.Ioc;
    using CommonServiceLocator;

    public class SearchManager : ManagerBase<SearchManager>, ISearchManager
    {
        /// <summary>
        /// Static lock shared by all instances; it serialises the lazy creation of both repository
        /// fields.
        /// </summary>
        private static object locker = new object();
        private ISupportRepository _supportRepository;
        private IReadOnlyAssetRepository _assetRepository;

        private readonly IApiParameters parameters;

        private readonly ISQLite sqlite;

        /// <summary>
        /// Creates the SupportRepository over the injected SQLite connection on first access and
        /// returns the same one afterwards.
        /// </summary>
        private ISupportRepository supportRepository
        {
            get
            {
                lock (locker)
                {
                    if (this._supportRepository == null)
                    {
                        this._supportRepository = new SupportRepository(this.sqlite);
                    }
                }

                return this._supportRepository;
            }
        }
        private IReadOnlyAssetRepository assetRepository
        {
            get
            {
                lock (locker)
                {
                    if (this._assetRepository == null)
                    {
                        // Each manager gets one asset repository, built with its own new
                        // CancellationTokenSource.
                        this._assetRepository = new Repository(new System.Threading.CancellationTokenSource());
                    }
                }

                return this._assetRepository;
            }
        }

        /// <summary>
        /// Parameterless path resolves both dependencies through the service locator.
        /// </summary>
        public SearchManager()
            : this(ServiceLocator.Current.GetInstance<ISQLite>(), ServiceLocator.Current.GetInstance<IApiParameters>())
        {
        }

        /// <summary>
        /// Marks this constructor for the MvvmLight container to use when it builds the manager.
        /// </summary>
        [PreferredConstructor]
        public SearchManager(ISQLite sqlite, IApiParameters parameters)
        {
            this.sqlite = sqlite;
            this.parameters = parameters;
        }

        #region ISearchManager implementation

        public async Task<AsyncResponse<bool>> AddRecentSearch(RecentSearch recentSearch)
        {
            // On success ResponseObject is true; any exception is discarded and replaced by an
            // error response carrying the localized "ERROR" text as both arguments.
            var res = new AsyncResponse<bool>();
            try
            {
                await this.supportRepository.AddRecentSearch(recentSearch).ConfigureAwait(false);
                res.ResponseObject = true;
            }
            catch
            {
                return new AsyncResponse<bool>(new ApiException(this.device.GetString("ERROR"), this.device.GetString("ERROR")));
            }

            return res;
        }

        public async Task<AsyncResponse<int>> ClearRecentSearch()
        {
            var res = new AsyncResponse<int>();
            try
            {
                // The repository's count of deleted rows becomes the response value.
                var deletedItemsCount = await this.supportRepository.ClearRecentSearch().ConfigureAwait(false);
                res.ResponseObject = deletedItemsCount;
            }
            catch
            {
                return new AsyncResponse<int>(new ApiException(this.device.GetString("ERROR"), this.device.GetString("ERROR")));
            }

            return res;
        }

        public async Task<AsyncResponse<bool>> DeleteRecentSearch(string id)
        {
            var res = new AsyncResponse<bool>();
            try
            {
                await this.supportRepository.DeleteRecentSearch(id).ConfigureAwait(false);
                res.ResponseObject = true;
            }
            catch
            {
                return new AsyncResponse<bool>(new ApiException(this.device.GetString("ERROR"), this.device.GetString("ERROR")));
            }

            return res;
        }

        public async Task<AsyncResponse<bool>> PurgeRecentSearch(int count)
        {
            var res = new AsyncResponse<bool>();
            try
            {
                await this.supportRepository.PurgeRecentSearch(count).ConfigureAwait(false);
                res.ResponseObject = true;
            }
            catch
            {
                // This error uses the literal "ERROR" text, not the localized string the other
                // recent-search methods use.
                return new AsyncResponse<bool>(new ApiException("ERROR"));
            }

            return res;
        }

        public async Task<PagableListAsyncResponse<IList<RecentSearch>>> GetRecentSearch(string query, int count)
        {
            try
            {
                var recentSearchList = await this.supportRepository.GetRecentSearch(query, count).ConfigureAwait(false);
                // Only the list is set; Count keeps its default.
                PagableListAsyncResponse<IList<RecentSearch>> res = new PagableListAsyncResponse<IList<RecentSearch>>
                {
                    ResponseObject = recentSearchList
                };
                return res;
            }
            catch
            {
                return new PagableListAsyncResponse<IList<RecentSearch>>(new ApiException("ERROR"));
            }
        }

        public async Task<PagableListAsyncResponse<IList<RecentSearch>>> GetSuggestiveSearch(string query, int count)
        {
            try
            {
                // The repository's response is returned as is; the suggestions always come from
                // the first page, with count as the page size.
                return await this.assetRepository.SuggestiveKeywordSearchAsync(this.parameters.Get(), query, 1, count, null).ConfigureAwait(false);
            }
            catch (Exception)
            {
                return new PagableListAsyncResponse<IList<RecentSearch>>(new ApiException("ERROR"));
            }
        }

        /// <summary>
        /// Searches Assets Async offline
        /// </summary>
        public async Task<PagableListAsyncResponse<IList<AssetItem>>> OfflineSearchAssetsAsync(string keywords, int page, int perPage, ViewType viewType)
        {
            try
            {
                // Fetches one page of matches, then a separate total count so callers can page;
                // the locale is passed only to the page query.
                IList<AssetItem> assetList = await this.assetRepository.KeywordSearchAssetsAsync(keywords, page, perPage, viewType, Settings.Locale).ConfigureAwait(false);
                int count = await this.assetRepository.KeywordSearchAssetsCountAsync(keywords, viewType).ConfigureAwait(false);
                var assetResponse = new PagableListAsyncResponse<IList<AssetItem>>
                {
                    Count = count,
                    ResponseObject = assetList
                };

                // Keywords are saved only when there is no error and this page holds at least one
                // item, so a page past the end saves nothing.
                if (this.AsyncResponseHasData(assetResponse))
                {
                    this.saveRecentSearch(keywords);
                }

                return assetResponse;
            }
            catch (Exception)
            {
                return new PagableListAsyncResponse<IList<AssetItem>>(new ApiException(this.device.GetString("ERROR"), this.device.GetString("ERROR")));
            }
        }

        /// <summary>
        /// Searches Assets Async online
        /// </summary>
        public async Task<PagableListAsyncResponse<IList<AssetItem>>> OnlineSearchAssetsAsync(string keywords, int page, int perPage, AssetListFilters assetListFilters)
        {
            try
            {
                // An ApiException from the repository passes through unchanged below; any other
                // exception becomes the generic localized error.
                PagableListAsyncResponse<IList<AssetItem>> response = await this.assetRepository.KeywordSearchAssetsAsync(this.parameters.Get(), keywords, page, perPage, assetListFilters).ConfigureAwait(false);
                if (this.AsyncResponseHasData(response))
                {
                    this.saveRecentSearch(keywords);
                }

                return response;

            }
            catch (ApiException se)
            {
                return new PagableListAsyncResponse<IList<AssetItem>>(se);
            }
            catch (Exception)
            {
                return new PagableListAsyncResponse<IList<AssetItem>>(new ApiException(this.device.GetString("ERROR"), this.device.GetString("ERROR")));
            }
        }

        #endregion

        #region Private Methods

        private void saveRecentSearch(string keywords)
        {
            // Text1 and Query both hold the raw keywords, stamped with UTC time.
            var recentSearch = new RecentSearch();
            recentSearch.Text1 = keywords;
            recentSearch.Query = keywords;
            recentSearch.Date = DateTime.UtcNow;

            // Not awaited, so the search returns at once; AddRecentSearch catches its own
            // exceptions, so a failed save ends as an error response nobody reads rather than a
            // faulted task.
            var ignoredAsync = this.AddRecentSearch(recentSearch);
        }

        private bool AsyncResponseHasData<T>(AsyncResponse<IList<T>> response)
        {
            bool dataPresent = false;

            // HasError is checked first, so an errored response's ResponseObject is never read; an
            // error or an empty list both give false.
            if (!response.HasError && response.ResponseObject.Count > 0)
            {
                dataPresent = true;
            }

            return dataPresent;
        }
        #endregion
    }
}
