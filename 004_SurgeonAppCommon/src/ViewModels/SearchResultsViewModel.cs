/*
 * Runs a paged keyword search over assets, twenty per page. It searches online through the search
 * manager with the loaded filters, or offline against local data by view type, and also refreshes
 * the base class's collections for the same keywords. RefreshData resets paging and Items and
 * loads page one. ViewMore loads the next page through the same fetch, and CanLoadMore compares
 * the reported total with what has been shown. Each fetch cancels the previous fetch's token, so a
 * superseded response is dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using System.Threading;
using Plugin.Connectivity.Abstractions;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Common.ViewModels
{
    public class SearchResultsViewModel :BaseListWithCollectionViewModel<AssetItem>
    {
		private const int ITEMS_PER_PAGE = 20;

        /// <summary>
        /// Set at construction and on each connectivity change, and forced to false by
        /// SwitchToOfflineAndRefreshData.
        /// </summary>
        private bool isOnlineSearch = false;
        private int _displayCount = 0;
        private int _page { get; set; }
        public int Page
        {
            get
            {
                return _page;
            }
        }

        private int _totalNumberOfItems { get; set; }

        private readonly ISearchManager searchManager;

		public bool CanRefreshData
		{ 
			get
			{ 
				// True whenever searching offline; an online search also needs CanConnectToAPI to
				// return true.
				return ((!isOnlineSearch) || (isOnlineSearch && CanConnectToAPI()));
			}
		}

        public SearchResultsViewModel(IDevice device) : base(device)
        {
            searchManager = ManagerBase<SearchManager>.Shared;
            ViewType = ViewType.SearchResults;
            SupportsSearch = false;
			isOnlineSearch = SearchHelper.IsOnlineSearchAvailable();
        }

        protected override void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            isOnlineSearch = SearchHelper.IsOnlineSearchAvailable();
        }

        #region IPageableListView implementation

		Task refreshTask;

        /// <summary>
        /// Refreshes the data.
        /// </summary>
        public override Task RefreshData()
        {
            base.RefreshData();

			if(refreshTask?.IsCompleted ?? true)
			{
				_page = 0;
				_totalNumberOfItems = 0;
				_displayCount = 0;

				Items = null;

				refreshTask = refreshData();
			}
			return refreshTask;
        }

        async Task refreshData()
        {
            // The page number advances only after a fetch that was not cancelled completes. A
            // failed page is therefore requested again with the same number next time.
            var tempPage = _page + 1;
            Message = "";
            if (!SearchHelper.IsOnlineSearchAvailable())
            {
                Message = Device.GetString("CONNECT_TO_INTERNET_FOR_SEARCH");
            }
            // When IsBusy is already true the call returns here, before the previous token is
            // cancelled or replaced.
            if (IsBusy) return;
            mIsBusySubject.OnNext(true);


            if (refreshDataTokenSource != null)
            {
                refreshDataTokenSource.Cancel();
            }

            refreshDataTokenSource = new CancellationTokenSource();

            var token = refreshDataTokenSource.Token;

            token.ThrowIfCancellationRequested();

            try
            {
                PagableListAsyncResponse<IList<AssetItem>> response = null;
                if (isOnlineSearch)
                {
                    response = await searchManager.OnlineSearchAssetsAsync(Keywords, tempPage, ITEMS_PER_PAGE, _assetListFilters).ConfigureAwait(false);
                }
                else
                {
                    response = await searchManager.OfflineSearchAssetsAsync(Keywords, tempPage, ITEMS_PER_PAGE, ViewType).ConfigureAwait(false);
                }

                // suppress errors if the token was cancelled.
                if (response.HasError && !token.IsCancellationRequested)
                {
                    ApiError = response.Error;
                    mIsListEmptySubject.OnNext(true);
                    mIsBusySubject.OnNext(false);
                    return;
                }

                if (!token.IsCancellationRequested)
                {
                    // The total comes from the response count and falls back to 0 when the
                    // response has none, which makes CanLoadMore false.
                    _totalNumberOfItems = response.Count.HasValue ?  response.Count.Value : 0;

					if (response.ResponseObject is List<AssetItem> && response.ResponseObject.Count > 0)
                    {
                        var items = new List<AssetItem>();
						response.ResponseObject.ForEach(r =>
						{
							items.Add(r);
						});
                        _displayCount += items.Count;
                        // Only this page's items are emitted and the Items property is not
                        // changed, so subscribers receive each page on its own.
                        mItemsSubject.OnNext(items);
                        mIsListEmptySubject.OnNext(false);
                    }
                    else
                    {
                        // An empty first page logs a no-results analytics event for the keywords
                        // and marks the list empty. An empty later page leaves the shown list as
                        // it is.
                        if(tempPage == 1)
                        {
						    LogManagerShared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), Strings.AnalyticsActionSearchNoResults, Strings.LabelForSearchTerm(Keywords));
                            mIsListEmptySubject.OnNext(true);
                        }
                    }
                    _page = tempPage;
                    mIsBusySubject.OnNext(false);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        public bool CanLoadMore
        {
            get
            {
                // Example: with a total of 45 and pages of 20, the displayed count goes 20, 40,
                // 45, so more can load after the first two pages but not after the third.
                return _totalNumberOfItems > _displayCount;
            }
        }

        public void SwitchToOfflineAndRefreshData()
        {
            isOnlineSearch = false;
            RefreshData();
        }

        Task loadMoreTask;

        /// <summary>
        /// Calls the fetch without resetting paging, so it requests the page after the last one
        /// loaded. It uses its own task field, separate from RefreshData's.
        /// </summary>
        public Task ViewMore()
        {
            if (loadMoreTask?.IsCompleted ?? true)
            {

                loadMoreTask = refreshData();
            }
            return loadMoreTask;
        }
	}
}
