/*
 * Shows downloaded assets through the Downloads view model, with a filter option in the options
 * menu. The filter view model is created on first use from Device and the Downloads view model's
 * ViewType, then reused for every later dialog. When the filter dialog closes with changes, the
 * view model reloads its filters and then refreshes its data. When the view model cannot refresh,
 * a connection-required message appears instead of the dialog. The adapter is created and attached
 * on the first RefreshAdapter.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using SurgeonApp.Common.Helpers;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;
using Lorlatro.Common.Models;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.ViewModels;
using System;
using System.Reactive.Linq;
using System.Threading;
using SurgeonApp.Common.Constants;
using System.Collections.Generic;

namespace SurgeonApp.Droid.Fragments
{
    public class DownloadListFragment : BaseAssetListFragment<AssetListAdapter, DownloadsViewModel>
    {
        private FilterListViewModel _filterListViewModel;
        /// <summary>
        /// Built lazily because it reads ViewModel.ViewType, so InitViewModel must have set
        /// ViewModel first. The same instance is then reused, so each dialog opens with the
        /// previous filter state.
        /// </summary>
        private FilterListViewModel filterListViewModel
        {
            get
            {
                if (_filterListViewModel == null)
                {
                    _filterListViewModel = new FilterListViewModel(Device, FilterType.Downloads, ViewModel.ViewType, ExpandedMode.DownloadType);
                }
                return _filterListViewModel;
            }
        }

        public override string TAG => "DownloadListFragment";

        protected override int LayoutResource => Resource.Layout.fragment_listassets;

        // Newinstance constructor for creating fragment with arguments
        public static DownloadListFragment NewInstance()
        {
            var fragment = new DownloadListFragment();
            var args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        /// <summary>
        /// Called once the view is created and available
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Resource.Id.menu_filter)
            {
                ManagerBase<LogManager>.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewType.Collection), Common.Constants.Strings.AnalyticsActionMenuItemSelected, Common.Constants.Strings.LabelForMenuAction(Common.Constants.Strings.AnalyticsActionFilter, ""));
                // The filter dialog opens only when the view model can refresh. Otherwise the user
                // is told that a connection is needed.
                if (ViewModel.CanRefreshData)
                {
                    // This produces text such as "List_Id:<screen name for the view model's
                    // type>". It is logged under the current ViewType's category, separately from
                    // the generic menu event above.
                    var extraInfo = string.Format("List_Id:{0}", Common.Constants.Strings.ScreenName(ViewModel.ViewType));
                    ManagerBase<LogManager>.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", extraInfo);

                    FilterListDialogFragment fragment = FilterListDialogFragment.NewInstance();
                    fragment.Init(filterListViewModel);
                    // The first argument reports whether the user changed anything. Filters are
                    // reloaded before RefreshData, so the refresh uses the new selection.
                    fragment.FormClosed += (dataChanged, arg2) =>
                    {
                        if (dataChanged)
                        {
                            ViewModel.LoadFilters();
                            ViewModel.RefreshData();
                        }
                    };
                    fragment.Show(Activity.SupportFragmentManager, "FilterListFragment");
                    return true;
                }
                else
                {
                    // Both branches return true, so the filter item counts as handled even when no
                    // dialog appears.
                    DisplayRequiredConnectionMessage(null);
                    return true;
                }
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void InitViewModel()
        {
            // ViewType is fixed to Downloads, and the lazy filter view model later reads the
            // Downloads view model's own ViewType.
            ViewModel = ViewModelLocator.Shared.Downloads;
            ViewType = ViewType.Downloads;
        }

        protected override void InitAdapter()
        {
        }

        protected override void RefreshAdapter(IList<AssetItem> items)
        {
            if (adapter == null)
            {
                // The adapter is attached to the recycler only when it is created. Later refreshes
                // just replace its items and call NotifyDataSetChanged.
                adapter = new AssetListAdapter(ViewType.Downloads, AssetItemClicked);
                mAssetRecyclerView.SetAdapter(adapter);
            }

            adapter.SetItems(items, false);
            adapter.NotifyDataSetChanged();
        }

        protected override void InitUI(View view)
        {
            base.InitUI(view);

            disposibleBag.Add(NotificationManager.Shared.Observable().ObserveOn(SynchronizationContext.Current).Where(type => type is FilterChangedEventArgs).Subscribe(type =>
            {
            }));
        }
    }
}
