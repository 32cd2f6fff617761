/*
 * Shows collection groups in a recycler view through a grouped adapter. The host activity must
 * implement IOnCollectionSelectedListener and is held through a weak reference. The view model is
 * the shared CollectionGroupViewModel, set up from the fragment's Arguments. The adapter is only
 * built once RefreshAdapter receives items. Filter changes, whether broadcast through
 * NotificationManager or made in the filter dialog, end in ViewModel.RefreshData, and collection
 * taps are passed to the host and logged for analytics.
 */
using System;
using Android.OS;
using Android.Views;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;
using Android.Widget;
using SurgeonApp.Droid.ViewModels;
using System.Reactive.Linq;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using Android.Content;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;
using System.Threading;

namespace SurgeonApp.Droid.Fragments {
    public class CollectionGroupListFragment : BaseListFragment<GroupedCollectionListAdapter, CollectionGroup, BaseListViewModel<CollectionGroup>>
    {
        #region Private Properties

        private FilterListViewModel _filterListViewModel;

        /// <summary>
        /// Built on first access from ViewModel.FilterType and ViewType, so ViewModel must already
        /// be initialized by then. The same instance is then handed to every filter dialog opened
        /// from this fragment.
        /// </summary>
        private FilterListViewModel filterListViewModel {
            get {
                if (_filterListViewModel == null) {
                    _filterListViewModel = new FilterListViewModel(Device, ViewModel.FilterType, ViewType);
                }
                return _filterListViewModel;
            }
        }

        #endregion

        #region Public Properties

        public override string TAG { get {return "CollectionGroupListFragment"; } }

		/// <summary>
		/// The setter discards its value; the key is recomputed from ViewType on every read.
		/// </summary>
		public override string AnalyticsKey { get { return Strings.ScreenName(ViewType);  } set { } }

		protected override int LayoutResource => Resource.Layout.Fragment_CollectionGroupList;

        #endregion

        #region Static Methods

        public static CollectionGroupListFragment NewInstance(ViewType viewType, string title = "") {

            // ViewType is set on the instance and also stored in the Bundle, so InitViewModel can
            // recover it from Arguments.
            var frag = new CollectionGroupListFragment { ViewType = viewType };
            var args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            // The key is always written, so with the default title "" InitViewModel reads back ""
            // and never falls back to the weblinks title string.
            args.PutString("title", title);
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.CollectionGroupViewModel);
            frag.Arguments = args;

            return frag;
        }

        #endregion

        #region Lifecycle overrides

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            // Keeps this instance across configuration changes, so ViewModel stays non-null and
            // InitViewModel's ViewModel == null check skips reinitialization.
            this.RetainInstance = true;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            // Attaching to a context without this interface throws NotSupportedException. The weak
            // reference keeps the fragment from holding the activity alive.
            if (context is IOnCollectionSelectedListener)
            {
                this.weakListenerReference = new WeakReference(context);
            }
            else
            {
                throw new NotSupportedException(String.Format("{0} must implement IOnCollectionSelectedListener", context.ToString()));
            }
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) {
            // SupportsFilter is true only for the Webinars view type (see InitViewModel), so other
            // lists get no filter menu.
            if (ViewModel.SupportsFilter) {
                inflater.Inflate(Resource.Menu.appbar_normal, menu);
            }
        }

        #endregion

        #region SetupUI

        /// <summary>
        /// Sets up initial views and fragment data
        /// </summary>
        /// <param name="view">Root layout object for this fragment</param>
        protected override void SetupUI(View view)
        {
			base.SetupUI(view);
		}

		/// <summary>
		/// Inits the UI.
		/// </summary>
		/// <param name="view">View.</param>
		protected override void InitUI(View view) {
			// Layout setup happens here instead of in InitAdapter, because the adapter itself is
			// only created in RefreshAdapter.
			mAssetRecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
            // Observed on the current synchronization context so RefreshData runs on the UI
            // thread. Only FilterChangedEventArgs with Changed set cause a refresh, and the
            // subscription is released through disposibleBag.
            disposibleBag.Add(NotificationManager.Shared.Observable().ObserveOn(SynchronizationContext.Current).Where(type => type is FilterChangedEventArgs).Subscribe(type =>
            {
                if (((FilterChangedEventArgs)type).Changed)
                {
                    ViewModel.RefreshData();
                }
            }));
		}

        /// <summary>
        /// Inits the view model.
        /// </summary>
        protected override void InitViewModel() {
            // If we are constructing as a result of a selection of an asset group
            if (Arguments != null && ViewModel == null) {
                // Missing string arguments become "", and a missing view type becomes 0.
                var taxa =  Arguments.GetString(Constant.ARG_TAXA, "");
                var assetGroup = Arguments.GetString(Constant.ARG_ASSET_GROUP, "");
                var viewTypeInt = Arguments.GetInt(Constant.ARG_VIEW_TYPE, 0);
                var title = Arguments.GetString("title", GetString(Resource.String.app_title_weblinks));
                // A view type of 0 means none was supplied, so the list falls back to Activities.
                if (viewTypeInt != 0) {
                    ViewType = (ViewType)viewTypeInt;
                }else {
                    ViewType = ViewType.Activities;
                }
                var viewModelType = (ViewModelType)Arguments.GetInt(Constant.ARG_VIEW_MODEL);

                // Initialize
                ViewModel = ViewModelLocator.Shared.CollectionGroupViewModel;
                // The shared view model is re-initialized with the filter type it already holds.
                ViewModel.Init(ViewType, ViewModel.FilterType);
                ViewModel.SupportsFilter = (ViewType == ViewType.Webinars);
                ViewModel.NavigationTitle = title;
                // Loads the items; their arrival drives RefreshAdapter, which creates the adapter.
                ViewModel.RefreshData();
            }
        }

        /// <summary>
        /// Inits the adapter.
        /// </summary>
        protected override void InitAdapter()
        {
            // Don't actually set the adapter until we have a list of items
        }

        /// <summary>
        /// Inits the state of the instance
        /// </summary>
        /// <param name="savedInstanceState">If non-null, this fragment is being re-constructed
        /// from a previous saved state as given here</param>
        protected override void InitState(Bundle savedInstanceState)
        {
		}


        /// <summary>
        /// Sets the list adapter.
        /// </summary>
        /// <param name="items">Items.</param>
        protected override void RefreshAdapter(IList<CollectionGroup> items) {
			// A null list is ignored, so whatever the adapter already shows stays in place.
			if (items == null) {
				return;
			}

            // The adapter is created once and then reused. It is re-attached on each call, and
            // SetItems replaces its contents.
            if (adapter == null) {
                // Header taps are routed to CollectionGroupHeaderClicked; collection taps go to
                // CollectionClicked.
                adapter = new GroupedCollectionListAdapter(ViewType, new Action<CollectionGroup, ActionType>(CollectionGroupHeaderClicked), new Action<Collection, ActionType>(CollectionClicked));
			}
            mAssetRecyclerView.SetAdapter(adapter);
            adapter.SetItems(items);
        }

        #endregion
        #region Menu functions

        public override bool OnOptionsItemSelected(IMenuItem item) {

			// Logs the filter event and opens the dialog with the shared filter view model. When
			// the dialog closes with changes, filters are reloaded before RefreshData so the new
			// query uses them.
			if ( item.ItemId == Resource.Id.appMenuFilter) {


                var screenPath = $"List_Id:{Strings.ScreenName(ViewModel.ViewType)}";
                ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", screenPath);
                FilterListDialogFragment filter = FilterListDialogFragment.NewInstance();
                filter.Init(filterListViewModel);
                // Add action to take after the dialog closes
                filter.FormClosed += (dataChanged, arg2) =>
                {
                    if (dataChanged)
                    {
                        ViewModel.LoadFilters();
                        ViewModel.RefreshData();
                    }
                };
                filter.Show(Activity.SupportFragmentManager, "FilterListFragment");
                
				return true;
            }
            // Any other menu item is left to the base class.
            return base.OnOptionsItemSelected(item);
        }

		#endregion
		#region Handle list click action

		void CollectionGroupHeaderClicked(CollectionGroup assetGroup, ActionType actionType)
{
        }

		void CollectionClicked (Collection collection, ActionType actionType)
        {
			// If the host activity has been collected, the tap is dropped.
			if (weakListenerReference.IsAlive) {
				switch (actionType) {
					// Tells the host which collection was chosen, then logs a viewed event
					// labelled for that collection.
					case ActionType.Clicked: {
						(weakListenerReference.Target as IOnCollectionSelectedListener).OnDisplayCollectionSelected(collection);
						ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Strings.AnalyticsActionViewed, Strings.LabelForCollection(collection));
						break;
					}
					case ActionType.Deleted: {
							// Deleting only reloads the list on the Cart screen; other action
							// types fall through unhandled.
							if (ViewType == ViewType.Cart) {
                                ViewModel.RefreshData();
							}
							break;
						}
				}
		}
        }
        #endregion
    }
}
