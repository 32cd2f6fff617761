/*
 * Shows the recent-searches list and lets the user rerun, remove or clear entries. It fills the
 * base list fragment's hooks: InitViewModel takes the shared Search view model, RefreshAdapter
 * builds the SearchListAdapter on first use, and OnListEmptyListener hides the parent layout when
 * nothing is listed. Tapping an entry passes its query to the hosting activity through
 * ISearchNavigationListener, which OnAttach requires. Delete and clear-all first open an OK/Cancel
 * dialog and reach the view model only when OK is chosen.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

using Lorlatro.Common.Models;

using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.Adapters;

namespace SurgeonApp.Droid.Fragments {
    public class SearchFragment : BaseListFragment<SearchListAdapter, RecentSearch, Common.ViewModels.SearchViewModel> {

        /// <summary>
        /// Set in OnAttach from the hosting context and used by performSearch to start a keyword
        /// search.
        /// </summary>
        ISearchNavigationListener searchNavigationListener;

        public override string TAG { get { return "SearchFragment"; } }

        /// <summary>
        /// The setter is empty, so the key always comes from Strings.AnalyticsScreenSearch.
        /// </summary>
        public override string AnalyticsKey { get { return Strings.AnalyticsScreenSearch; } set { } }

        static public SearchFragment NewInstance() {
            var fragment = new SearchFragment();
            var args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }

        /// <summary>
        /// Throws NotSupportedException if the host does not implement ISearchNavigationListener,
        /// so performSearch can call the listener without checks.
        /// </summary>
        public override void OnAttach(Context context) {
            base.OnAttach(context);

            if (context is ISearchNavigationListener) {
                searchNavigationListener = context as ISearchNavigationListener;
            } else {
                throw new NotSupportedException(string.Format("{0} must implement ISearchNavigationListener", context.ToString()));
            }
        }

        /// <summary>
        /// RetainInstance keeps this fragment object, including its adapter and listener, across
        /// activity re-creation.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            RetainInstance = true;
            HasOptionsMenu = false;
        }

        protected override int LayoutResource { get { return Resource.Layout.recyclerview_list_fragment; } }

        /// <summary>
        /// Weak handle on the parentView layout found in OnCreateView, so OnListEmptyListener can
        /// toggle it without holding the view alive.
        /// </summary>
        WeakReference view_weak;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState) {
            var v = base.OnCreateView(inflater, container, savedInstanceState);
            var parentView = v.FindViewById<RelativeLayout>(Resource.Id.parentView);
            view_weak = new WeakReference(parentView);
            return v;
        }

        public override void OnResume() {
            base.OnResume();
        }

        /// <summary>
        /// No adapter is made here; RefreshAdapter creates it lazily the first time items arrive.
        /// </summary>
        protected override void InitAdapter() {
            // nothing
        }

        /// <summary>
        /// Uses the app-wide Search view model and reloads its data each time the base calls this
        /// hook.
        /// </summary>
        protected override void InitViewModel() {
            ViewModel = ViewModelLocator.Shared.Search;
            ViewModel.RefreshData();
        }

        /// <summary>
        /// The Clear All text view works as a button and opens the confirmation dialog in
        /// onClearAllClick.
        /// </summary>
        protected override void SetupUI(View view) {
            base.SetupUI(view);
            view.FindViewById<TextView>(Resource.Id.fragmentTitle_ClearAllButton).Click += (sender, e) => {
                onClearAllClick();
            };
        }

        /// <summary>
        /// Gone rather than Invisible, so an empty list leaves no space taken by the parent layout.
        /// The base handler still runs afterwards.
        /// </summary>
        protected override void OnListEmptyListener(bool isListEmpty) {
            if (view_weak.IsAlive) {
                (view_weak.Target as RelativeLayout).Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;
            }
            base.OnListEmptyListener(isListEmpty);
        }

        protected override void InitState(Bundle savedInstanceState) {
            // nothing
        }

        /// <summary>
        /// The first call creates the adapter and attaches it to mAssetRecyclerView. Later calls
        /// only replace its items, so the same adapter instance is kept.
        /// </summary>
        protected override void RefreshAdapter(IList<RecentSearch> items) {
            if (adapter == null) {
                adapter = new SearchListAdapter(Lorlatro.Common.Helpers.ViewType.RecentSearchesList, itemClicked, true, true);
                mAssetRecyclerView.SetAdapter(adapter);
            }
            adapter.SetItems(items);
        }

        /// <summary>
        /// Clicked reruns the stored query. Deleted asks for confirmation, and its analytics event
        /// is sent when the dialog opens, before the user answers. Other action types are ignored.
        /// </summary>
        void itemClicked(RecentSearch item, Lorlatro.Common.Helpers.ActionType actionType) {
            switch (actionType) {
                case Lorlatro.Common.Helpers.ActionType.Clicked:
                    performSearch(item.Query);
                    LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionRecent, Strings.LabelForSearchTerm(item.Query));
                    break;
                case Lorlatro.Common.Helpers.ActionType.Deleted:
                    onDeleteClick(item);
                    LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionRemoveRecent, Strings.LabelForSearchTerm(item.Query));
                    break;
            }
        }

        /// <summary>
        /// Builds a confirmation dialog. OK clears the whole history through the view model, and
        /// Cancel only logs an analytics event.
        /// </summary>
        void onClearAllClick() {
            var dialog = new OKCancelDialogFragment(0);
            dialog.SetMessage(Resources.GetText(Resource.String.ButtonClearRecents));
            dialog.SetOKTitle(Resources.GetText(Resource.String.actionClear));

            dialog.SelectedOK += (sender, e) => {
                performClearAll();
            };
            dialog.SelectedCancel += (sender, e) => {
                LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionCancelClearHistory);
            };

            // The dialog is shown on the activity's support fragment manager, tagged with its type
            // name.
            dialog.Show(Activity.SupportFragmentManager.BeginTransaction(), dialog.GetType().Name);
        }

        /// <summary>
        /// The removal message is the ErrorRemoveSearch format string with the entry's query in its
        /// first placeholder.
        /// </summary>
        void onDeleteClick(RecentSearch recentSearch) {
            var dialog = new OKCancelDialogFragment(0);
            string message = string.Format(Resources.GetText(Resource.String.ErrorRemoveSearch), recentSearch.Query);
            dialog.SetMessage(message);
            dialog.SetOKTitle(Resources.GetText(Resource.String.actionRemove));

            dialog.SelectedOK += (sender, e) => {
                performDelete(recentSearch);
            };
            dialog.SelectedCancel += (sender, e) => {
                LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionCancelRemoveRecent, Strings.LabelForSearchTerm(recentSearch.Query));
            };

            dialog.Show(Activity.SupportFragmentManager.BeginTransaction(), dialog.GetType().Name);
        }

        void performClearAll() {
            ViewModel.ClearAllRecentSearches();
        }

        void performDelete(RecentSearch item) {
            ViewModel.Delete(item);
        }

        /// <summary>
        /// Navigation is left to the hosting activity, which runs the search for these keywords.
        /// </summary>
        void performSearch(String keywords) {
            searchNavigationListener.OnKeywordSearch(keywords);
        }
    }
}
