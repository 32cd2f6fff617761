/*
 * Shows the results of a search term as a vertical, paged list of assets and, when the view model
 * supports collections, a horizontal strip of matching collections above it. The term comes from
 * the fragment arguments or the saved state, and InitViewModel passes it to a shared search view
 * model and starts the first load. SetupUI and InitUI subscribe to the view model's observables
 * and add every subscription to disposibleBag, which OnDestroyView clears while also unregistering
 * the broadcast receiver. Clicks are logged to analytics and then forwarded to the attached
 * context, which is cast to the listener interfaces. Whether the user touched any result survives
 * recreation and is reported on detach when false.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Newtonsoft.Json;
using Plugin.Connectivity;
using ModernHttpClient;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.Receivers;
using SurgeonApp.Droid.ViewModels;
using System.Reactive.Linq;
using System.Threading;
using System.Reactive;

namespace SurgeonApp.Droid.Fragments
{
	public class SearchResultsWithCollectionsFragment : BaseFragment
	{
		/// <summary>
		/// Filter type passed to ViewModel.Init; the filter dialog's view model reads its type from
		/// the view model instead.
		/// </summary>
		FilterType FilterType = FilterType.ML; 
		private FilterListViewModel _filterListViewModel;
		/// <summary>
		/// Built on first use from the filter menu, so ViewModel must already be set; the same
		/// instance is reused each time the dialog opens.
		/// </summary>
		private FilterListViewModel filterListViewModel => _filterListViewModel ??
		    (_filterListViewModel = new FilterListViewModel(Device, ViewModel.FilterType, ViewModel.ViewType,
			    ExpandedMode.Compact));

		string _analyticsKey = string.Empty;

		/// <summary>
		/// Registered in OnCreateView; its Page is updated to the view model's page each time a
		/// list page arrives.
		/// </summary>
		SearchedAssetInteractionReceiver interactionReceiver;
		/// <summary>
		/// Holds the attached context weakly; click handlers cast its target to the navigation
		/// listener interfaces.
		/// </summary>
		WeakReference weakListenerReference;

		const string INTERACTED_WITH_ASSET_KEY = "INTERACTED_WITH_ASSET";
		const string SEARCH_TERM_KEY = "SEARCH_TERM";

		CollectionListAdapter collectionAdapter;
		public BaseListViewModel<AssetItem> ViewModel { get; private set; }

		SearchResultsViewModel _vm => (SearchResultsViewModel) ViewModel;

		SearchAssetListAdapter _adapter;
		/// <summary>
		/// Assigning null while an adapter exists detaches that adapter's handlers and stops there.
		/// Any other assignment stores the value and attaches handlers unless the view type is ESC.
		/// A null adapter makes the next list arrival build a new adapter.
		/// </summary>
		protected SearchAssetListAdapter adapter
		{
			get { return _adapter; }
			set
			{
				if (value == null && _adapter != null)
				{
					_adapter?.RemoveEventHandlers();

					_adapter = value;
					return;
				}

				_adapter = value;

				if (ViewType != ViewType.ESC)
				_adapter?.AddEventHandlers();
			}
		}

		/// <summary>
		/// Set by any asset or collection click; if it is still false at detach, a no-selection
		/// analytics event is sent.
		/// </summary>
		bool interactedWithAsset;
		string searchTerm;

		/// <summary>
		/// The term travels in the arguments bundle, which is the source OnCreateView reads on a
		/// fresh start.
		/// </summary>
		public static SearchResultsWithCollectionsFragment NewInstance(string searchTerm)
		{
			var frag = new SearchResultsWithCollectionsFragment();
			var args = new Bundle();
			args.PutString(SEARCH_TERM_KEY, searchTerm);
			frag.Arguments = args;
			return frag;
		}

		public SearchResultsWithCollectionsFragment() : base()
		{
			ViewType = ViewType.SearchResults;
		}

		public override string TAG => "SearchResultsWithCollectionsFragment";
		public override string NavigationTitle => ViewModel.NavigationTitle;
		/// <summary>
		/// The getter always returns the search-results screen key, and the setter discards
		/// assignments.
		/// </summary>
		public override string AnalyticsKey
		{
			get { return SurgeonApp.Common.Constants.Strings.AnalyticsScreenSearchResults; }
			set { }
		}

		protected int LayoutResource => Resource.Layout.fragment_search_results_w_collections;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// The instance, with its ViewModel and adapters, outlives configuration changes, and
			// only the view is rebuilt; SetupUI and InitUI depend on this to reuse the adapters.
			RetainInstance = true;

			_analyticsKey = SurgeonApp.Common.Constants.Strings.ScreenName(ViewType);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			// Called only once SetupUI has set HasOptionsMenu, which happens after InitViewModel
			// has created ViewModel. When filtering is unsupported, the menu is left as it was.
			if (ViewModel.SupportsFilter)
			{
				menu.Clear();
				inflater.Inflate(Resource.Menu.menu_filter_overlap, menu);
			}
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(LayoutResource, container, false);

			// A fresh start reads only the term. A recreation restores both the term and the
			// interaction flag from the bundle written in OnSaveInstanceState.
			if (savedInstanceState == null)
			{
				if (Arguments != null)
				{
					searchTerm = Arguments.GetString(SEARCH_TERM_KEY);
				}
			}
			else
			{
				interactedWithAsset = savedInstanceState.GetBoolean(INTERACTED_WITH_ASSET_KEY);
				searchTerm = savedInstanceState.GetString(SEARCH_TERM_KEY);
			}

			// A new receiver is made for each view and starts at page 0; OnDestroyView unregisters
			// it.
			interactionReceiver = new SearchedAssetInteractionReceiver(0, searchTerm);
            var intentFilter = new IntentFilter("com.Lorlatro.SurgeonApp.BROADCAST_ASSET_INTERACTION");
            LocalBroadcastManager.GetInstance(Context).RegisterReceiver(interactionReceiver, intentFilter);

			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// The view model must exist before SetupUI subscribes to its observables.
			InitViewModel();
			SetupUI(view);
		}

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			weakListenerReference = new WeakReference(context);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Resource.Id.action_filter:
				var analyticsRecord = string.Format("List_Id:{0}", SurgeonApp.Common.Constants.Strings.ScreenName(ViewModel.ViewType));
					ManagerBase<LogManager>.Shared?.SendEvent(SurgeonApp.Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", analyticsRecord);

					var fragment = FilterListDialogFragment.NewInstance();
					fragment.Init(filterListViewModel);
					// When filters changed, both adapters are cleared and set to null, so the
					// refreshed results build new adapters instead of being appended to the old
					// pages.
					fragment.FormClosed += (dataChanged, actionType) =>
					{
						if (dataChanged)
						{
							ViewModel.LoadFilters();

							adapter?.ClearItems();
							collectionAdapter?.ClearItems();
							adapter = null;
							collectionAdapter = null;
							_vm.RefreshData();
						}
					};
					fragment.Show(Activity.SupportFragmentManager, "FilterListFragment");
					return true;
			}

			return base.OnOptionsItemSelected(item);
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			// Drops this view's subscriptions so that a rebuilt view does not add a second set to
			// the retained instance.
			disposibleBag.Clear();
            LocalBroadcastManager.GetInstance(Context).UnregisterReceiver(interactionReceiver);
        }

		public override void OnDetach()
		{
			base.OnDetach();

			if (!interactedWithAsset)
			{
				ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionDidNotMakeSelection, SurgeonApp.Common.Constants.Strings.LabelForSearchInput(searchTerm));
			}
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);

			outState.PutBoolean(INTERACTED_WITH_ASSET_KEY, interactedWithAsset);
			outState.PutString(SEARCH_TERM_KEY, searchTerm);
		}

		void SetupUI(View view)
		{
			// The options menu is enabled if filtering, search or sharing is supported, though
			// OnCreateOptionsMenu inflates a menu only for filtering.
			HasOptionsMenu = ViewModel.SupportsFilter || ViewModel.SupportsSearch || ViewModel.SupportsShare;

			// Listen to viewModel for updates
			mNoResultsTextView = view.FindViewById<TextView>(Resource.Id.no_results_text);
			// Subscriptions reach views through weak references and skip the update once the view
			// is gone.
			var content_weak = new  WeakReference(mNoResultsTextView);

			mAssetRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.asset_recycler_view);
			mAssetRecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
			var rv_weak = new WeakReference(mAssetRecyclerView);

			disposibleBag.Add(ViewModel.IsListEmptyObservable().ObserveOn(SynchronizationContext.Current).Subscribe(isListEmpty =>
			{
				if (rv_weak.IsAlive)
				{
					(rv_weak.Target as RecyclerView).Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;
				}
			}));
		
			// Empty or null lists are filtered out. The first non-empty list creates the adapter
			// and sets its items. Later lists are appended as further pages, so the adapter must
			// be reset to null before a fresh result set arrives. A view made again for the
			// retained instance gets the kept adapter, and the replayed last page is skipped.
			if (adapter != null)
				mAssetRecyclerView.SetAdapter(adapter);
			disposibleBag.Add(ViewModel.ItemsObservable().Skip(adapter == null ? 0 : 1)
						.ObserveOn(SynchronizationContext.Current)
			.Where(list => list != null && list.Any())
						.Subscribe(list =>
	        {
		        if (adapter == null)
		        {
			        // The adapter is given the click and view-more callbacks, plus a placeholder
			        // item with Id SHOW_MORE as its MoreItem.
			        adapter = new SearchAssetListAdapter(ViewType.SearchResults,
				        AssetItemClicked,
				        ViewMoreClicked)
			        {
				        MoreItem = new AssetItem() {Id = "SHOW_MORE", Title = "Show More"}
			        };

			        if (rv_weak.IsAlive)
			        {
				        (rv_weak.Target as RecyclerView).SetAdapter(adapter);
			        }

			        // The first page replaces the items and later pages are appended, each time
			        // with the view model's current CanLoadMore.
			        adapter.SetItems(list, _vm.CanLoadMore);
		        }
		        else
		        {
			        adapter.AddItems(list, _vm.CanLoadMore);
		        }

		        // Keeps the receiver's page equal to the page just shown.
		        interactionReceiver.Page = _vm.Page;
	        }));

			// Show progress bar while loading
			mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.list_progress_bar);
			var progressBar_weak = new WeakReference(mProgressBar);

			// The list uses Gone but the bar uses Invisible, so the bar keeps its space in the
			// layout while hidden.
			disposibleBag.Add(ViewModel.IsBusyObservable().ObserveOn(SynchronizationContext.Current).Subscribe(isBusy =>
			{
				if (progressBar_weak.IsAlive)
				{
					(progressBar_weak.Target as ProgressBar).Visibility = isBusy ? ViewStates.Visible : ViewStates.Invisible;
				}
			}));

			// Show error message if the API call fails
			disposibleBag.Add(ViewModel.ApiErrorObservable().ObserveOn(SynchronizationContext.Current).Subscribe(message =>
            {
                if (content_weak.IsAlive)
                {
                    var contentView = content_weak.Target as TextView;
                    // The emitted string only decides between showing and clearing; the text shown
                    // is read from ViewModel.ApiError.
                    if (!string.IsNullOrEmpty(message))
                    {
                        contentView.Text = ViewModel.ApiError.Message;
                    }
                    else
                    {
                        contentView.Text = "";
                    }
                }
			}));

			mMessageGroup = view.FindViewById<LinearLayout>(Resource.Id.message_group);
			mMessageTextView = view.FindViewById<TextView>(Resource.Id.message_text_view);

			disposibleBag.Add(ViewModel.MessageObservable().ObserveOn(SynchronizationContext.Current).Subscribe(message =>
			{
				if (!string.IsNullOrEmpty(message))
				{
					ShowMessage(message);
				}
				else
				{
					HideMessage();
				}
			}));

			// The collection strip is set up only for collection-capable view models; InitUI also
			// casts ViewModel to SearchResultsViewModel through _vm.
			if (ViewModel is BaseListWithCollectionViewModel<AssetItem>)
			{
				InitUI(view);
			}
		}

		protected void InitUI(View view)
        {
			IObservable<bool> isAssetEmpty = _vm.IsListEmptyObservable();

			IObservable<bool> isCollectionEmpty = _vm.IsCollectionListEmptyObservable();

            // True only when both lists are empty. For example, empty assets (true) with non-empty
            // collections (false) gives false, and the no-results text stays hidden. CombineLatest
            // waits for a value from each source, so StartWith(false) keeps the text hidden until
            // then, and DistinctUntilChanged suppresses repeated values.
            IObservable<bool> isAllEmpty = isAssetEmpty
				.ObserveOn(SynchronizationContext.Current)
								.CombineLatest(isCollectionEmpty, (aListStatus, cListStatus) =>
                {
                    return aListStatus && cListStatus;
                }).DistinctUntilChanged().StartWith(false);

            var content_weak = new WeakReference(mNoResultsTextView);

            disposibleBag.Add(isAllEmpty.ObserveOn(SynchronizationContext.Current).Subscribe(isEmpty =>
				{
					if (content_weak.IsAlive)
					{
						var contentView = content_weak.Target as TextView;
						// The text is set on every emission, and only the visibility depends on
						// the flag.
						contentView.Text = ViewModel.NoResultsText;

						contentView.Visibility = isEmpty ? ViewStates.Visible : ViewStates.Gone;
					}
				}));

				// Set Up Collection List
				view.FindViewById<TextView>(Resource.Id.collection_title_textView).Text = Device.GetString("COLLECTIONS");

				var viewAllTextView = view.FindViewById<TextView>(Resource.Id.collection_view_all_textView);
                var viewAllTextView_weak = new WeakReference(viewAllTextView);

                disposibleBag.Add(_vm.ShowViewAllObservable().ObserveOn(SynchronizationContext.Current).Subscribe(showViewMore =>
                {
                    if (viewAllTextView_weak.IsAlive)
                    {
                        (viewAllTextView_weak.Target as TextView).Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;
                    }
                }));

				// Logs the tap, then asks the attached context, as IOnCollectionSelectedListener,
				// to show all collections for this view type.
				viewAllTextView.Click += delegate
				{
					ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionViewAll, SurgeonApp.Common.Constants.Strings.AnalyticsScreenCollectionList);
					(weakListenerReference.Target as IOnCollectionSelectedListener).OnViewAllCollectionsSelected(ViewType);
				};

				var collectionRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.collectionRecyclerView);
				collectionRecyclerView.SetLayoutManager(new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false));
				var rv_weak = new WeakReference(collectionRecyclerView);
				// A retained collection adapter is attached to the rebuilt view directly.
				if (collectionAdapter != null)
					collectionRecyclerView.SetAdapter(collectionAdapter);

				// Only the first non-empty list fills the strip; unlike asset pages, later lists
				// are ignored while an adapter exists, until a filter change sets it to null.
				disposibleBag.Add(_vm.CollectionItemsObservable().ObserveOn(SynchronizationContext.Current).Where(list => list != null && list.Any()).Subscribe(list =>
				{
					if (collectionAdapter == null)
					{
						collectionAdapter = new CollectionListAdapter(CollectionItemClicked, 0);

						if (rv_weak.IsAlive)
						{
							(rv_weak.Target as RecyclerView).SetAdapter(collectionAdapter);
						}

						collectionAdapter.SetItems(list, false);
					}
				}));

	        var contentLayout = view.FindViewById<RelativeLayout>(Resource.Id.content_layout);
	        var contentLayout_weak = new WeakReference(contentLayout);

	        // The whole content layout is hidden while the collection list is empty.
	        disposibleBag.Add(_vm.IsCollectionListEmptyObservable().ObserveOn(SynchronizationContext.Current).Subscribe(islistEmpty =>
	        {
		        if (contentLayout_weak.IsAlive)
		        {
			        (contentLayout_weak.Target as RelativeLayout).Visibility = islistEmpty ? ViewStates.Gone : ViewStates.Visible;
		        }
	        }));
		}

		void InitViewModel()
		{ 
			// Creates and loads the view model once per retained instance, so rebuilt views reuse
			// it without another request; nothing happens without arguments.
			if (Arguments != null && ViewModel == null)
			{ 
				ViewModel = SurgeonApp.Droid.ViewModels.ViewModelLocator.Shared.SearchResults();
				ViewModel.Init(ViewType, FilterType, filterRequired: true);

            	// Keywords are set before RefreshData so that the first load searches for the
            	// term.
            	_vm.Keywords = searchTerm;
				_vm.RefreshData();
			}
		}

		void CollectionItemClicked(Collection item, ActionType actionType)
		{
			// Clicks are ignored once the context is no longer reachable.
			if (weakListenerReference.IsAlive)
			{
				interactedWithAsset = true;
				switch (actionType)
				{
					case ActionType.Clicked:
					{
						var analyticsRecord = SurgeonApp.Common.Constants.Strings.LabelForCollectionDetailsWithSearchDetails(item, searchTerm, _vm.Page);
						// The item's adapter position is sent with the analytics event.
						var position = collectionAdapter.ItemPosition(item);
						ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionViewed, analyticsRecord, position);

						(weakListenerReference.Target as IOnCollectionSelectedListener).OnDisplayCollectionSelected(item);
						interactedWithAsset = true;
						break;
					}
					default:
						break;
				}
			}
		}

		void AssetItemClicked(AssetItem assetItem, ActionType actionType)
		{
			if (weakListenerReference.IsAlive)
			{
				interactedWithAsset = true;
				switch (actionType)
				{
					case ActionType.Deleted:
						ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionDelete, SurgeonApp.Common.Constants.Strings.LabelForAssetDetailsWithSearchDetails(assetItem, searchTerm, _vm.Page), adapter.ItemPosition(assetItem));

						// Only the ESC view type reloads after a delete.
						if (ViewType == ViewType.ESC)
						{
							ViewModel.RefreshData();
						}
						break;
					case ActionType.Download:
						ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionDownload, SurgeonApp.Common.Constants.Strings.LabelForAssetDetailsWithSearchDetails(assetItem, searchTerm, _vm.Page), adapter.ItemPosition(assetItem));
						break;
					case ActionType.Share:
						ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionShare, SurgeonApp.Common.Constants.Strings.LabelForAssetDetailsWithSearchDetails(assetItem, searchTerm, _vm.Page), adapter.ItemPosition(assetItem));
						break;
					// Navigates to the asset detail through the attached context, then logs the
					// view with the item's position.
					case ActionType.Clicked:
						(weakListenerReference.Target as IAssetListNavigationListener).OnDisplayAssetDetailSelected(assetItem, ViewModel.ViewType);
						ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionViewed, SurgeonApp.Common.Constants.Strings.LabelForAssetDetailsWithSearchDetails(assetItem, searchTerm, _vm.Page), adapter.ItemPosition(assetItem));
						break;
					default:
						break;
				}
			}
		}

		protected void ViewMoreClicked()
		{
			// When data can be refreshed, the next page is requested and the page number read
			// after ViewMore returns is logged. Otherwise a connection message is shown, with
			// SwitchToOfflineAndRefreshData as its action.
			if (_vm.CanRefreshData)
			{
				_vm.ViewMore();
				ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, SurgeonApp.Common.Constants.Strings.AnalyticsActionViewMore, SurgeonApp.Common.Constants.Strings.LabelForSearchTermWithPageNumber(searchTerm, _vm.Page));
			}
			else
			{
				DisplayRequiredConnectionMessage(_vm.SwitchToOfflineAndRefreshData);
			}
		}
	}
}
