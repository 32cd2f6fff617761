/*
 * Shows the ten most recent searches and lets the user delete one or clear them all. Refresh first
 * clears the filters for the search view type, then fetches the recent searches. Clearing and
 * deleting call the search manager and then update Items and the empty flag. Refresh and clear
 * each reuse a task still running, while Delete starts a new request on every call. Each operation
 * cancels the shared token source and replaces it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;

namespace SurgeonApp.Common.ViewModels
{
	public class SearchViewModel : BaseListViewModel<RecentSearch>
	{
		const int RECENT_SEARCH_ITEMS_COUNT = 10;
		readonly ISearchManager searchManager;
		Task refreshTask;
		Task clearTask;

		public override string NavigationTitle
		{
			get
			{
				return Device.GetString("SEARCH");
			}
		}

		public override string NoResultsText
		{
			get
			{
				return Device.GetString("SEARCH_DESCRIPTION");
			}
		}

		public SearchViewModel(IDevice device) : base(device)
		{
			ViewType = ViewType.Search;
			// Bound once at construction to the shared search manager.
			searchManager = SearchManager.Shared;
		}

		public override Task RefreshData()
		{
			if (refreshTask?.IsCompleted ?? true)
				refreshTask = refreshData();

			return refreshTask;
		}

		async Task refreshData()
		{
			mIsBusySubject.OnNext(true);
			// Filters are reset before every load of recent searches.
			await AssetManager.Shared.ClearFilters(ViewType).ConfigureAwait(false);
			if (refreshDataTokenSource != null)
				refreshDataTokenSource.Cancel();
			refreshDataTokenSource = new CancellationTokenSource();
			var t = refreshDataTokenSource.Token;
			t.ThrowIfCancellationRequested();

			var response = await searchManager.GetRecentSearch("", RECENT_SEARCH_ITEMS_COUNT).ConfigureAwait(false);
			if (response.HasError || response.ResponseObject == null)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				var items = response.ResponseObject;

				// An empty result only raises the empty flag; Items keep their previous contents.
				mIsListEmptySubject.OnNext(items.Count == 0);

				if (items.Count != 0)
					Items = items;

				mIsBusySubject.OnNext(false);
			}
		}

		public Task ClearAllRecentSearches()
		{
			if (clearTask?.IsCompleted ?? true)
				clearTask = clearAllRecentSearches();

			return clearTask;
		}

		async Task clearAllRecentSearches()
		{
			mIsBusySubject.OnNext(true);
			if (refreshDataTokenSource != null)
				refreshDataTokenSource.Cancel();
			refreshDataTokenSource = new CancellationTokenSource();
			var t = refreshDataTokenSource.Token;
			t.ThrowIfCancellationRequested();

			var response = await searchManager.ClearRecentSearch().ConfigureAwait(false);
			if (response.HasError)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				// On success the list becomes an empty one locally instead of being reloaded.
				var items = new List<RecentSearch>();

				mIsListEmptySubject.OnNext(items.Count == 0);
				Items = items;
				mIsBusySubject.OnNext(false);
			}
		}

		public async Task Delete(RecentSearch recentSearch)
		{
			mIsBusySubject.OnNext(true);
			if (refreshDataTokenSource != null)
				refreshDataTokenSource.Cancel();
			refreshDataTokenSource = new CancellationTokenSource();
			var t = refreshDataTokenSource.Token;

			var response = await searchManager.DeleteRecentSearch(recentSearch.Id).ConfigureAwait(false);
			if (response.HasError)
			{
				mIsBusySubject.OnNext(false);
				mIsListEmptySubject.OnNext(true);
			}
			else
			{
				mIsBusySubject.OnNext(false);
				// Calls the inner refresh directly, so this reload starts even while another
				// refresh runs, and it clears the filters again.
				await refreshData();
			}
		}
	}
}
