/*
 * Fetches up to ten search suggestions for the current keywords. It uses the online suggestive
 * search when the keywords are long enough and the service is available, and recent searches
 * otherwise. RefreshData(string) sets Keywords and starts a fetch on each call, cancelling the
 * previous one. List, busy and error updates are made on the UI thread through the device.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Extensions;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Interfaces;
using System.Threading;

namespace SurgeonApp.Common.ViewModels
{
	public class SearchSuggestionsViewModel : BaseListViewModel<RecentSearch>
	{
		private const int MAX_RESULTS = 10;
		private const int SUGGESTIVE_SEARCH_THRESHOLD = 3;

		private readonly ISearchManager searchManager;

		public override string NavigationTitle
		{
			get
			{
				return "";
			}
		}

		public SearchSuggestionsViewModel(IDevice device) : base(device)
		{
			SupportsSearch = false;
			NoResultsText = "";
			searchManager = ManagerBase<SearchManager>.Shared;
		}

		#region IPageableListView implementation
		Task refreshTask;

		/// <summary>
		/// Refreshes the data.
		/// </summary>
		public override Task RefreshData()
		{
			if (refreshTask?.IsCompleted ?? true)
			{
				refreshTask = refreshData();
			}
			return refreshTask;
		}

		async Task refreshData()
		{
			// Keywords that are empty or whitespace end the fetch without touching the list or the
			// busy state.
			if (string.IsNullOrWhiteSpace(Keywords))
			{
				return; 
			}

			if (refreshDataTokenSource != null)
			{
				refreshDataTokenSource.Cancel();
			}

			refreshDataTokenSource = new CancellationTokenSource();

			var token = refreshDataTokenSource.Token;

            // Clears the previous results and any error and shows busy before the request, so the
            // previous query's suggestions are gone while the new one loads.
            Device.InvokeOnUiThread(() => {
                ApiError = null;
                IsBusy = true;
                Items = null;
                IsListEmpty = false;
            });

			token.ThrowIfCancellationRequested();

			try
			{
				AsyncResponse<IList<RecentSearch>> response;

				// Example: two-letter keywords are below the threshold of 3, so recent searches
				// are used. Three letters go to the online suggestive search only if the user has
				// access and online search is available.
				if ((Keywords.Length >= SUGGESTIVE_SEARCH_THRESHOLD) && SearchHelper.UserHasAcceessToSearchService() && SearchHelper.IsOnlineSearchAvailable())
				{
					response = await searchManager.GetSuggestiveSearch(Keywords, MAX_RESULTS).ConfigureAwait(false);
				}
				else
				{
					response = await searchManager.GetRecentSearch(Keywords, MAX_RESULTS).ConfigureAwait(false);
				}

				// suppress errors if the token was cancelled.
				if (response.HasError && !token.IsCancellationRequested)
				{
					Device.InvokeOnUiThread(() => {
						IsListEmpty = true; 
						IsBusy = false; 
					});
					return;
				}

				// A cancelled fetch applies nothing and leaves busy as the newer fetch set it.
				if (!token.IsCancellationRequested)
				{
                    Device.InvokeOnUiThread(() => {
                        // A response that is not a List<RecentSearch> leaves Items at the null set
                        // before the request.
                        if (response.ResponseObject is List<RecentSearch>)
                        {
                            Items = (List<RecentSearch>)response.ResponseObject; 
                        }
						IsBusy = false; 
					});
					return;
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

		public void RefreshData(string keywords)
		{
			if (string.IsNullOrWhiteSpace(keywords)) 
			{
				return;
			}

			// Setting Keywords also clears Items, updates the title and enables filtering through
			// the base setter.
			Keywords = keywords;

			if (string.IsNullOrWhiteSpace(Keywords))
			{
				clearData();
				return;
			}

			// New keywords start their own fetch, even while one runs; that one is cancelled.
			refreshTask = refreshData();
		}

		/// <summary>
		/// On the UI thread, empties the current list instance, marks the list empty and then
		/// replaces Items with a new empty list.
		/// </summary>
		void clearData()
		{
			Device.InvokeOnUiThread(() =>
				{
				    Items.Clear();
				    IsListEmpty = true;
				    Items = new List<RecentSearch>();
                });
		}
	}
}
