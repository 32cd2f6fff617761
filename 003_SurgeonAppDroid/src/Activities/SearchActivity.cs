/*
 * Search screen that moves between three fragments as the user types: an empty search screen, live
 * suggestions and results. SearchState records which one is showing. OnQueryTextChange,
 * OnQueryTextSubmit and the back key drive the transitions through the showSearch,
 * showSearchSuggestions and showSearchResults helpers. Each helper either replaces the current
 * fragment or adds the change to the back stack, depending on where the state came from.
 * keywordInputListener points at the suggestions fragment only while it is showing, so typed text
 * is forwarded only there. Selections from the result lists open the collection or asset detail
 * screens with Search as their parent tag.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Java.Lang;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Fragments;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Activities
{
    [Activity(Name = "com.Lorlatro.SurgeonApp.SearchActivity", Label = "SearchActivity", ParentActivity = typeof(MainActivity), LaunchMode = Android.Content.PM.LaunchMode.SingleTask, WindowSoftInputMode = SoftInput.StateAlwaysHidden, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize, Theme ="@style/SearchTheme")]
    public partial class SearchActivity : BaseActivity, IOnAssetSelectedListener, IOnCollectionSelectedListener, IOnFeatureSelectedListener, IAssetListNavigationListener, ISearchNavigationListener, ISearchSuggestionsReadyListener, Android.Support.V7.Widget.SearchView.IOnQueryTextListener
    {
        #region Search States
        /// <summary>
        /// The helpers compare states by value, so the order matters: Unknown is -1, Search 0,
        /// Suggest 1 and Result 2. A move to a later state replaces the fragment, while a move back
        /// to an earlier or equal state is pushed on the back stack.
        /// </summary>
        enum SearchState
        {
            Unknown = -1,
            Search,
            Suggest,
            Result
        }
        #endregion

        #region Life cycle
        const string BUNDLE_SEARCH_INPUT = "search_input";
        const string BUNDLE_SEARCH_STATE = "search_state";
        /// <summary>
        /// Unknown until the first fragment is shown, so that first fragment replaces without a
        /// back stack entry.
        /// </summary>
        private SearchState searchState = SearchState.Unknown;

        public static Intent GetStartIntent(Android.Content.Context context)
        {
            return new Intent(context, typeof(SearchActivity));
        }

        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_search; }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            if(toolbar != null){
                toolbar.ContentInsetStartWithNavigation = 0;
            }

            rootView = FindViewById<LinearLayout>(Resource.Id.root_view);
            searchBar = FindViewById<Android.Support.V7.Widget.SearchView>(Resource.Id.searchView_general);

            if (savedInstanceState == null)
            {
                showSearch();
            }
            else
            {
                // The query is restored before OnResume attaches the listener, so it triggers no
                // text change. A restored state the switch does not list shows nothing, and an
                // unknown state shows the search screen.
                string search_input = savedInstanceState.GetString(BUNDLE_SEARCH_INPUT, "");
                searchBar.SetQuery(search_input, false);

                SearchState restoredState = (SearchState) savedInstanceState.GetInt(BUNDLE_SEARCH_STATE, (int) SearchState.Unknown);
                switch (restoredState)
                {
                    case SearchState.Unknown:
                    case SearchState.Search:
                        showSearch();
                        break;
                    case SearchState.Suggest:
                        showSearchSuggestions();
                        break;
                    case SearchState.Result:
                        showSearchResults(search_input);
                        break;
                }
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The query listener is attached only while resumed and detached in OnPause, so text
            // changes while paused are not handled.
            searchBar.SetOnQueryTextListener(this);
        }

        protected override void OnPause()
        {
            base.OnPause();
            searchBar.SetOnQueryTextListener(null);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(BUNDLE_SEARCH_INPUT, searchBar.Query);
            outState.PutInt(BUNDLE_SEARCH_STATE, (int) searchState);
        }
        #endregion

        #region Base Overrides


        public override bool OnSupportNavigateUp()
        {

            // Up first unwinds fragments pushed by the show helpers or by
            // OnViewAllCollectionsSelected; only with an empty back stack does it leave the
            // activity.
            if (SupportFragmentManager.BackStackEntryCount > 0)
            {
                SupportFragmentManager.PopBackStack();
                return true;
            }
            else
            {
                return base.OnSupportNavigateUp();
            }
        }

        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                // From results, back closes the screen outright, even if earlier states are on the
                // back stack.
                if (searchState == SearchState.Result)
                {
                    Finish();
                }
                else if (SupportFragmentManager.BackStackEntryCount > 0)
                {
                    // Returning from suggestions that were pushed over results: the listener is
                    // cleared before the query is reset. SetQuery can fire OnQueryTextChange, and
                    // while the state is still Suggest that call would otherwise push the old
                    // keywords into the suggestions fragment being popped. For example, after
                    // searching "knee" and then typing "kn", back restores "knee" and marks the
                    // state as Result again.
                    bool backToResults = searchState == SearchState.Suggest && previousSearchInput != null;
                    SupportFragmentManager.PopBackStack();
                    if (backToResults)
                    {
                        keywordInputListener = null;
                    }
                    setSearchQuery(previousSearchInput);
                    if (backToResults)
                    {
                        searchState = SearchState.Result;
                    }
                }
                else
                {
                    Finish();
                }
                return true;
            }
            else
            {
                return base.OnKeyDown(keyCode, e);
            }
        }
        #endregion

        #region SearchView.IOnQueryTextListener
        IKeywordInputListener keywordInputListener = null;
        string previousSearchInput = null;
        LinearLayout rootView;
        Android.Support.V7.Widget.SearchView searchBar;

        public bool OnQueryTextChange(string newText)
        {
            // A null text yields a null length, which is not greater than zero, so null is treated
            // like an empty query.
            if (newText?.Length > 0)
            {
                showSearchSuggestions();
            }
            else
            {
                showSearch();
            }

            if (keywordInputListener != null)
            {
                keywordInputListener.OnKeywordInput(newText);
            }

            return true;
        }
        public bool OnQueryTextSubmit(string query)
        {
            if (keywordInputListener != null){
                // keywordInputListener is non-null only while suggestions are shown, so the
                // analytics event with its item count is sent only for searches submitted from the
                // suggestions list.
                LogManager.Shared?.SendEvent(Strings.AnalyticsScreenSuggest, Strings.AnalyticsActionSearch, Strings.LabelForSearchTerm(query), keywordInputListener.ItemCount());
            }
         
            OnKeywordSearch(query);
            return true;
        }

        #endregion

        #region Public API
        public string SearchBarInput()
        {
            if (searchBar != null)
            {
                return searchBar.Query;
            }

            return "";
        }
        #endregion

        #region ISearchNavigationListener
        public void OnKeywordSearch(string keywords)
        {
            setSearchQuery(keywords);
            showSearchResults(keywords);
        }
        #endregion

        #region ISearchSuggestionsReadyListener
        /// <summary>
        /// Called by the suggestions fragment once its data is loaded. It replays the current
        /// non-blank query so text typed before loading is applied.
        /// </summary>
        public void OnSearchSuggestionsReady()
        {
            if (!string.IsNullOrWhiteSpace(searchBar.Query) && keywordInputListener != null)
            {
                keywordInputListener.OnKeywordInput(searchBar.Query);
            }
        }
        #endregion

        #region Helpers
        private void setSearchQuery(string query)
        {
            searchBar.SetQuery(query, false);
        }

        private void closeKeyboard()
        {
            // Focus moves to the root view so the search bar does not take it back. The keyboard
            // is hidden using the window token of the view that had focus.
            View currentFocus = CurrentFocus;
            if (currentFocus != null)
            {
                currentFocus.ClearFocus();
                rootView.RequestFocus();
                ((InputMethodManager)GetSystemService(InputMethodService)).HideSoftInputFromWindow(currentFocus.WindowToken, 0);
            }
        }

        private void showKeyboard()
        {
            searchBar.RequestFocus();
            var imm = GetSystemService(InputMethodService) as InputMethodManager;
            imm.ShowSoftInput(searchBar, ShowFlags.Forced);
            imm.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
        }
        #endregion

        #region Show fragments
        private void showSearch()
        {
            if (searchState == SearchState.Search)
            {
                return;
            }
            SearchFragment searchFragment = SearchFragment.NewInstance();
            // Only the very first fragment replaces without history. Later returns to the search
            // screen, from Suggest or Result, are pushed on the back stack.
            if (searchState == SearchState.Unknown)
            {
                ReplaceFragment(searchFragment, Java.Lang.Class.FromType(searchFragment.GetType()).Name);
            }
            else
            {
                ReplaceFragmentAddToBackStack(searchFragment, Java.Lang.Class.FromType(searchFragment.GetType()).Name);
            }
            keywordInputListener = null;
            searchState = SearchState.Search;
        }

        private void showSearchSuggestions()
        {
            if (searchState == SearchState.Suggest)
            {
                return;
            }

            SearchSuggestionsFragment suggestionsFragment = SearchSuggestionsFragment.NewInstance();
            // From Unknown or Search the suggestions replace the current fragment. From Result
            // they are pushed, so back can return to the results.
            if (searchState < SearchState.Suggest)
            {
                ReplaceFragment(suggestionsFragment, Java.Lang.Class.FromType(suggestionsFragment.GetType()).Name);
            }
            else
            {
                ReplaceFragmentAddToBackStack(suggestionsFragment, Java.Lang.Class.FromType(suggestionsFragment.GetType()).Name);
            }
            keywordInputListener = suggestionsFragment;
            searchState = SearchState.Suggest;
        }

        private void showSearchResults(string keywords)
        {
            // Kept for OnKeyDown, which restores these keywords in the search bar when going back.
            previousSearchInput = keywords;
            SearchResultsWithCollectionsFragment searchResultFragment;
            // A first search from search or suggestions replaces the fragment. A new search while
            // results are already showing is pushed on the back stack.
            if (searchState < SearchState.Result)
            {
                searchResultFragment = SearchResultsWithCollectionsFragment.NewInstance(keywords);
                ReplaceFragment(searchResultFragment, Java.Lang.Class.FromType(searchResultFragment.GetType()).Name);
            }
            else
            {
                searchResultFragment = SearchResultsWithCollectionsFragment.NewInstance(keywords);
                ReplaceFragmentAddToBackStack(searchResultFragment, Java.Lang.Class.FromType(searchResultFragment.GetType()).Name);
            }
            closeKeyboard();
            keywordInputListener = null;
            searchState = SearchState.Result;
        }
        #endregion



        public void OnDisplayCollectionSelected(Collection collection)
        {
            // The Search tag makes CollectionDetailActivity's back navigation return to this
            // activity.
            Intent intent = CollectionDetailActivity.GetStartIntent(this, collection.Id, "Search");
            StartActivity(intent);
        }

        public void OnViewAllCollectionsSelected(ViewType viewType = ViewType.Default)
        {
            // Pushed on the back stack, so up or back returns to the previous fragment;
            // searchState is not changed here.
            CollectionGroupListFragment fragment = CollectionGroupListFragment.NewInstance(viewType, Resources.GetString(Resource.String.collections_navigation_title_collections));
            ReplaceFragmentAddToBackStack(fragment, Java.Lang.Class.FromType(fragment.GetType()).Name);
        }

        public void OnDisplayAssetDetailSelected(AssetItem asset, ViewType viewType)
        {
            Intent intent = AssetDetailActivity.GetStartIntent(this, asset.Id, asset.Position, "Search", false);
            StartActivity(intent);
        }

    }
}
