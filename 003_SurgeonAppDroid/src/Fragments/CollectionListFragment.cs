/*
 * Lists collections in a recycler view, set up from arguments that NewInstance packs: orientation,
 * view type, optional taxa as JSON, optional search term, and a downloads filter for the
 * CollectionList type. InitViewModel reads those arguments back into the CollectionList view model
 * from ViewModelLocator. It sets FilterType before Init and applies the other values after Init.
 * SetupUI subscribes to app-wide filter-change notifications and to the view model's view-more
 * stream. Item taps and "view all" taps go to the host, which must implement
 * IOnCollectionSelectedListener.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using SurgeonApp.Common;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;

using Object = Java.Lang.Object;

namespace SurgeonApp.Droid.Fragments
{
    public class CollectionListFragment : BaseListFragment<CollectionListAdapter, Collection, CollectionListViewModel>
    {
        /// <summary>
        /// This key is used both in the arguments bundle and in the saved-state bundle.
        /// </summary>
        private static string ARG_ORIENTATION = "orientation";

        /// <summary>
        /// These are the values callers pass as the orientation argument.
        /// </summary>
        public const int HORIZONTAL = 1;
        public const int VERTICAL = 2;

        private int orientation;

        private RelativeLayout contentLayout;

        /// <summary>
        /// The host is held as a strong reference and set in OnAttach. Both ItemClicked and the
        /// view-all handler depend on it.
        /// </summary>
        IOnCollectionSelectedListener callback;

        public override string TAG
        {
            get
            {
                return "CollectionListFragment";
            }
        }

        public override string AnalyticsKey
        {
            get => Strings.AnalyticsScreenCollectionList;
            set {}
        }

        public override string NavigationTitle => ViewModel.NavigationTitle;

        protected override int LayoutResource => Resource.Layout.fragment_list2;

        // Newinstance constructor for creating fragment with arguments
        public static CollectionListFragment NewInstance(int orientation, ViewType viewType, Taxa taxa, string searchTerm)
        {
            // ViewType is set directly here and is also stored in the arguments. When Android
            // recreates the fragment, the direct assignment is lost, and InitViewModel derives
            // ViewType again from ARG_VIEW_TYPE.
            var fragment = new CollectionListFragment
            {
                ViewType = viewType
            };

            var args = new Bundle();
            args.PutInt(ARG_ORIENTATION, orientation);
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);

            if (taxa != null)
            {
                // A Bundle cannot hold a Taxa object, so it travels as JSON and InitViewModel
                // deserializes it.
                args.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
            }

            if (!string.IsNullOrEmpty(searchTerm))
            {
                args.PutString(Constant.ARG_SEARCH_TERM, searchTerm);
            }

            // Only the CollectionList view type gets a filter type; other types read
            // FilterType.Unknown in InitViewModel.
            if (viewType == ViewType.CollectionList)
            {
                args.PutInt(Constant.ARG_VIEW_MODEL, 0);
                args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.Downloads);
            }

            fragment.Arguments = args;
            return fragment;
        }

        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);
            if (context is IOnCollectionSelectedListener)
            {
                this.callback = (IOnCollectionSelectedListener)context;
            }
            else
            {
                // A host without IOnCollectionSelectedListener makes attach throw before callback
                // is set.
                throw new NotSupportedException($"{context.ToString()} must implement IOnCollectionSelectedListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Check if we're restoring from a previous state
            if (savedInstanceState != null)
            {
                orientation = Arguments.GetInt(ARG_ORIENTATION);
            }
            // Populate the data from the arguments
            else if (Arguments != null)
            {
                // If Arguments is null, orientation stays 0, which matches neither HORIZONTAL nor
                // VERTICAL.
                orientation = Arguments.GetInt(ARG_ORIENTATION);
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            // The orientation is written before base runs, so it sits in the same bundle as the
            // base class's state.
            outState.PutInt(ARG_ORIENTATION, orientation);
            base.OnSaveInstanceState(outState);
        }

        protected override void InitAdapter()
        {
            if (adapter == null)
            {
                // The adapter is built only once, with ItemClicked as its click handler. Later
                // calls just re-attach it to the recycler.
                adapter = new CollectionListAdapter(ItemClicked, 0);
            }
            mAssetRecyclerView.SetAdapter(adapter);
        }

        protected override void RefreshAdapter(IList<Collection> items)
        {
            // This assumes InitAdapter has already created adapter.
            adapter.SetItems(items, false);
        }

        protected override void InitViewModel()
        {
            // Missing arguments fall back to an empty string, FilterType.Unknown, or the
            // ViewModelType.Shared value.
            var searchTerm = Arguments.GetString(Constant.ARG_SEARCH_TERM, "");
            var taxa = Arguments.GetString(Constant.ARG_TAXA, "");
            var assetGroup = Arguments.GetString(Constant.ARG_ASSET_GROUP, "");
            var filterType = Arguments.GetInt(Constant.ARG_FILTER_TYPE, (int)FilterType.Unknown);
            var viewModelType = Arguments.GetInt(Constant.ARG_VIEW_TYPE, (int)ViewModelType.Shared);

			// For example, NewInstance(..., ViewType.CollectionList, ...) stores that type's
			// integer, and it maps back to CollectionList. A missing ARG_VIEW_TYPE reads as the
			// Shared value and also becomes CollectionList. So does any stored type whose number
			// equals Shared. Init still receives the raw value cast to ViewType.
			ViewType = viewModelType == (int)ViewModelType.Shared ? ViewType.CollectionList : (ViewType)viewModelType;
            ViewModel = ViewModelLocator.Shared.CollectionList;

            // FilterType is assigned before Init runs, so it is already set during Init.
            ViewModel.FilterType = (FilterType)filterType;
			ViewModel.Init((ViewType)viewModelType);

            // Asset group, taxa and search term are applied after Init, and only when present.
            // Otherwise the view model's existing values stay.
            if (!string.IsNullOrEmpty(assetGroup))
            {
                ViewModel.AssetType = JsonConvert.DeserializeObject<AssetType>(assetGroup);
            }

            if (!string.IsNullOrEmpty(taxa))
            {
                ViewModel.Taxa = JsonConvert.DeserializeObject<Taxa>(taxa);
            }

            if (!string.IsNullOrEmpty(searchTerm))
            {
                ViewModel.SearchString = searchTerm;
            }
        }

        protected override void InitUI(View view)
        {
            var vm = ViewModel;
        }

        protected override void SetupUI(View view)
        {
            base.SetupUI(view);

            // Handle change in filter settings
            disposibleBag.Add(NotificationManager.Shared.Observable().ObserveOn(SynchronizationContext.Current).Where(type => type is FilterChangedEventArgs).Subscribe(type =>
            {
                // The Where clause lets only FilterChangedEventArgs through, so this cast cannot
                // fail.
                var filterChangedEventArgs = (FilterChangedEventArgs)type;

                // When a notification reports no change, it is ignored. Otherwise the new filters
                // are applied, and the current search string is logged together with them.
                if (filterChangedEventArgs.Changed)
                {
                    ViewModel.SetFilter(filterChangedEventArgs.assetListFilters);
                    ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionFilter, Strings.LabelForSearchTermWithFilter(ViewModel.SearchString, filterChangedEventArgs.assetListFilters));
                }
            }));

            // Add view listeners 
            var viewAllTextView = view.FindViewById<TextView>(Resource.Id.textView_viewAll);
            // The "view all" link is shown or collapsed on the UI context each time the view model
            // reports whether more items exist.
            disposibleBag.Add(ViewModel.ShowViewMoreObservable().ObserveOn(SynchronizationContext.Current).Subscribe(showViewMore =>
            {
                viewAllTextView.Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;
            }));

            viewAllTextView.Click += (sender, e) =>
            {
                ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionViewAll, Strings.AnalyticsScreenCollectionList);
                // ViewType tells the host which list asked for the full view.
                callback.OnViewAllCollectionsSelected(ViewType);
            };

            // This is looked up here because OnListEmptyListener hides it, so SetupUI must run
            // before the first empty-state callback.
            contentLayout = view.FindViewById<RelativeLayout>(Resource.Id.relativeLayout_content);
        }

        protected override void OnListEmptyListener(bool isListEmpty)
        {
            // An empty list hides the whole content area before the base class handles the empty
            // state.
            contentLayout.Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;

            base.OnListEmptyListener(isListEmpty);
        }

        private void ItemClicked(Collection item, ActionType actionType)
        {
            // Only plain clicks act. Any other ActionType coming from the adapter is ignored.
            if (actionType != ActionType.Clicked)
                return;

            // The analytics label appends "Section:" followed by the localized COLLECTIONS string
            // to the collection's own label.
            ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionViewed, Strings.LabelForCollection(item, $"Section:{Resources.GetString(Resource.String.COLLECTIONS)}"));
            callback?.OnDisplayCollectionSelected(item);
        }
    }
}
