/*
 * Shows recent searches and suggestions while the user types, and turns a tapped entry into a
 * keyword search. The host must implement three listener interfaces, or attach throws.
 * InitViewModel gets a suggestions view model, loads it, and tells the host the suggestions are
 * ready. From then on the host forwards typed text through OnKeywordInput, which reloads
 * suggestions for that text. A tap starts a search through the navigation listener and logs
 * whether the entry was recent or suggested, along with its list position.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;

using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.Fragments;
using System;
using System.Collections.Generic;
using Android.Text;

namespace SurgeonApp.Droid.Fragments
{
    public class SearchSuggestionsFragment : BaseListFragment<SearchListAdapter, RecentSearch, SearchSuggestionsViewModel>, IKeywordInputListener
    {
        private ISearchNavigationListener searchNavigationListener;
        private ISearchSuggestionsReadyListener searchSuggestionsReadyListener;

		public override string NavigationTitle => ViewModel.NavigationTitle;
		public override string TAG => "SearchSuggestionFragment";
        protected override int LayoutResource => Resource.Layout.fragment_listsearchassets;
		public override string AnalyticsKey
		{
			get => Common.Constants.Strings.AnalyticsScreenSuggest;
			set { }
		}

		// Newinstance constructor for creating fragment with arguments
		public static SearchSuggestionsFragment NewInstance()
        {
            var fragment = new SearchSuggestionsFragment();
            var args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // The checks run in a fixed order, and the first interface the host lacks throws. For
            // example, a host without ISearchSuggestionsReadyListener fails before its asset
            // listener is ever checked.
            if (context is ISearchNavigationListener)
            {
                this.searchNavigationListener = (ISearchNavigationListener)context;
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement ISearchNavigationListener");
            }

            if (context is ISearchSuggestionsReadyListener)
            {
                this.searchSuggestionsReadyListener = (ISearchSuggestionsReadyListener)context;
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IOnSearchSuggestionsReadyListener");
            }

            if (context is IOnAssetSelectedListener)
            {
                // The asset listener is held weakly, and ItemClicked does nothing once it has been
                // collected.
                weakListenerReference = new System.WeakReference((IOnAssetSelectedListener)context);
            }
            else
            {
                throw new NotSupportedException(context.ToString() + " must implement IOnAssetSelectedListener");
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        protected override void InitState(Bundle savedInstanceState)
        {
        }

        protected override void InitAdapter()
        {
        }

        protected override void InitViewModel()
        {
            ViewModel = ViewModelLocator.Shared.SearchSuggestions();
            ViewModel.RefreshData();

            // The host is told about readiness only after RefreshData has been called.
            searchSuggestionsReadyListener.OnSearchSuggestionsReady();
        }

        protected override void RefreshAdapter(IList<RecentSearch> items)
        {
            if (adapter == null)
            {
                // The adapter is created once, with the SuggestionIndicator view type, and
                // re-attached on each refresh.
                adapter = new SearchListAdapter(ViewType.SuggestionIndicator, ItemClicked, false, false);
            }
            mAssetRecyclerView.SetAdapter(adapter);
            adapter.SetItems(items, false);
        }

        private void ItemClicked(RecentSearch recentSearch, ActionType actionType)
        {
            // Taps are ignored completely once the weakly held host is gone, including the search
            // and the analytics event.
            if (weakListenerReference.IsAlive)
            {
                if (actionType != ActionType.Clicked)
                    return;

                // The search starts with Text1 before the event is logged. Recent entries and
                // suggestions differ only in the analytics action they report.
                PerformSearch(recentSearch.Text1);

                if (recentSearch.Type == SearchType.Recent)
				{

					// The event carries the entry's position from adapter.ItemPosition, so
					// analytics records where in the list the tap landed.
					ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionRecent, Common.Constants.Strings.LabelForSearchTermWithInput(recentSearch.Text1, recentSearch.Query), adapter.ItemPosition(recentSearch));
				}
                else
				{
					ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionSuggestion, Common.Constants.Strings.LabelForSearchTermWithInput(recentSearch.Text1, recentSearch.Query), adapter.ItemPosition(recentSearch));
				}
			}
        }

        private void PerformSearch(string keywords)
        {
            searchNavigationListener.OnKeywordSearch(keywords);
        }

		/// <summary>
		/// Tells the observer that the user has input text
		/// </summary>
		/// <param name="keywords"></param>
		public void OnKeywordInput(string keywords)
		{
			// Call Search and refresh the UI
			if (ViewModel != null)
			{
				// The host can deliver input before InitViewModel has set ViewModel. Input that
				// arrives then is dropped.
				ViewModel.RefreshData(keywords);
			}
		}

		public int ItemCount()
		{
			// This returns 0 until the first RefreshAdapter has created the adapter.
			if (adapter != null)
			{
				return adapter.ItemCount;
			}
			return 0;
		}
	}
}
