/*
 * Shows assets grouped by AssetGroup, sometimes with a horizontal row of collections above them,
 * and passes taps on to the hosting activity. Each static factory puts a view type, a view-model
 * kind, an optional filter type and JSON-serialized taxa, asset groups, asset types or section
 * items into the fragment's argument bundle. InitViewModel, called from OnViewCreated, reads that
 * bundle back, builds and initializes the matching list view model and asks it to refresh. SetupUI
 * and InitUI then subscribe to the view model's observables and push items, busy state, errors and
 * empty states into the RecyclerViews, progress bar and no-results text, reaching each view
 * through a WeakReference. The host is held weakly too and must implement
 * IAssetListNavigationListener, or OnAttach throws; subscriptions are collected in disposibleBag
 * and cleared in OnDestroyView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using CommonServiceLocator;
using Newtonsoft.Json;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Models;
using SurgeonApp.Common.Services;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Activities;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using Android.App;

namespace SurgeonApp.Droid.Fragments
{
	public class GroupedAssetListFragment : BaseFragment
	{
	    /// <summary>
	    /// The host activity, captured in OnAttach and held weakly. The click handlers cast it to
	    /// IAssetListNavigationListener, IBrowseTaxonListener or IOnCollectionSelectedListener as
	    /// needed. ItemClicked, AssetGroupHeaderClicked and AssetItemClicked return early once it
	    /// has been collected.
	    /// </summary>
	    private WeakReference weakListenerReference;

	    /// <summary>
	    /// Set in OnCreate from the screen name of the view type. It is used as the analytics
	    /// category when View All collections is tapped.
	    /// </summary>
	    private string _analyticsKey = string.Empty;
	    private FilterListViewModel _filterListViewModel;
	    public BaseListViewModel<AssetGroup> ViewModel { get; private set; }
	    /// <summary>
	    /// Created on first access from the view model's FilterType and ViewType at that moment,
	    /// then reused by every later filter dialog. It must not be read before InitViewModel has
	    /// set ViewModel.
	    /// </summary>
	    private FilterListViewModel filterListViewModel
	    {
	        get
	        {
	            if(_filterListViewModel == null)
	            {
	                _filterListViewModel = new FilterListViewModel(Device, ViewModel.FilterType, ViewModel.ViewType);
	            }
	            return _filterListViewModel;
	        }
	    }

		GroupedAssetListAdapter _adapter;
		/// <summary>
		/// Setting null while an adapter exists detaches that adapter's event handlers before
		/// dropping it. Any non-null value gets AddEventHandlers called on it. Setting null when
		/// none exists only stores null.
		/// </summary>
		protected GroupedAssetListAdapter adapter
		{
			get
			{
				return _adapter;
			}
			set
			{
                if (value == null && _adapter != null)
                {
                    _adapter?.RemoveEventHandlers();
                    _adapter = value;
                    return;
                }
                _adapter = value;
                _adapter?.AddEventHandlers();
			}
		}

        /// <summary>
        /// Adapter for the horizontal collection row built in InitUI. It is created on the first
        /// non-empty collection list and dropped in InitViewModel when a retained fragment gets a
        /// new view.
        /// </summary>
        CollectionListAdapter collectionAdapter;

        public override string TAG
        {
            get { return "GroupedAssetListFragment"; }
        }
        public override string AnalyticsKey
        {
            get { return _analyticsKey; }
            set { _analyticsKey = value; }
        }

        /// <summary>
        /// Read from the view model, so it only has a value once InitViewModel has run.
        /// </summary>
        public override string NavigationTitle
        {
            get { return ViewModel.NavigationTitle; }
        }

        protected int LayoutResource
        {
            get
            {
                return Resource.Layout.GroupedAssetListLayout;
            }
        }

        #region Factory
        /// <summary>
        /// Builds arguments for a sales resource section, with the section item stored as JSON and
        /// a date range filter every time. A Procedure SectionType picks the procedure view-model
        /// kind, and any other type picks the general kind. InitViewModel treats both kinds alike
        /// and reads the item back only to use its Title when no title string was stored.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(ViewType viewType, string[] assetTypeIds, SalesResourceSectionItem item, string title = "")
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            args.PutString("com.Lorlatro.SurgeonApp.EXTRA_PARAM2", JsonConvert.SerializeObject(item));
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutStringArray("assetTypeIds", assetTypeIds);
            args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.DateRangeFilter);
            args.PutString("title", title);
            var viewModelType = item.SectionType == ResourceType.Procedure ? ViewModelType.ProcedureViewAllAssetsByAssetTypesViewModel : ViewModelType.ViewAllAssetsByAssetTypesViewModel;

            args.PutInt(Constant.ARG_VIEW_MODEL, (int)viewModelType);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Only a Browse view type gets a view-model kind and a date filter. For any other view
        /// type the bundle holds the view type alone.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(ViewType viewType)
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            if (viewType == ViewType.Browse)
            {
                args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.ViewAllAssetListViewModel);
                args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.DateFilter);
            }
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Builds the same arguments as NewInstance(ViewType).
        /// </summary>
        public static GroupedAssetListFragment ViewAllInstance(ViewType viewType)
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            if(viewType == ViewType.Browse)
            {
                args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.ViewAllAssetListViewModel);
                args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.DateFilter);
            }
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Lists the assets under one taxon with a date filter, titled with the taxon's Title. The
        /// taxon travels as JSON and is deserialized again in InitViewModel.
        /// </summary>
        public static GroupedAssetListFragment ViewAllTaxaInstance(Taxa taxa, ViewType viewType = ViewType.Browse)
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.TaxaAssetListViewModel);
            args.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
            args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.DateFilter);
            args.PutString("title", taxa.Title);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Same arguments as ViewAllTaxaInstance except the filter type, which is alphabetical
        /// here.
        /// </summary>
        public static GroupedAssetListFragment ViewAllSpecialtyInstance(Taxa taxa, ViewType viewType = ViewType.Browse)
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.TaxaAssetListViewModel);
            args.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
            args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.Alphabetical);
            args.PutString("title", taxa.Title);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Browse list for one asset group within a taxon. Because an asset group is present,
        /// InitViewModel turns ShowCollections off for this kind.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(Taxa taxa, AssetGroup assetGroup)
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)ViewType.Browse);
            args.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(taxa));
            args.PutString(Constant.ARG_ASSET_GROUP, JsonConvert.SerializeObject(assetGroup));
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.BrowseAssetListViewModel);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Lists the assets of one asset group and sets ARG_HIDE_COLLECTIONS so InitViewModel hides
        /// the collection row. No filter type is stored, so FilterType.Unknown is used.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(AssetGroup assetGroup, ViewType viewType)
        {
            var fragment = new GroupedAssetListFragment();

            Bundle args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutString(Constant.ARG_ASSET_GROUP, JsonConvert.SerializeObject(assetGroup));
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.ViewAllAssetListViewModel);
            args.PutBoolean(Constant.ARG_HIDE_COLLECTIONS, true);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// No filter type is stored, so InitViewModel passes FilterType.Unknown, although it still
        /// marks this view model as supporting filters.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(ViewType viewType, string fileType)
        {
            var fragment = new GroupedAssetListFragment();
            var args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutString("fileType", fileType);
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.ViewAllAssetsByFileTypeViewModel);
            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// The whole AssetType is stored as JSON under "assetTypeId", and InitViewModel
        /// deserializes it back into an AssetType.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(ViewType viewType, AssetType assetTypeId, string title = "")
        {
            var fragment = new GroupedAssetListFragment();

            var args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutString("title", title);
            args.PutString("assetTypeId", JsonConvert.SerializeObject(assetTypeId));
            args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.ViewAllAssetsByAssetTypeViewModel);

            // Only these two view types get a date range filter. Others keep FilterType.Unknown, the
            // default used in InitViewModel.
            if (viewType == ViewType.AssetTypesList || viewType == ViewType.CaseSchedule)
            {
                args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.DateRangeFilter);
            }

            fragment.Arguments = args;

            return fragment;
        }

        /// <summary>
        /// Like the section-item overload but without an item: the asset type ids go in as a string
        /// array, and the filter type follows the view type in the switch below.
        /// </summary>
        public static GroupedAssetListFragment NewInstance(ViewType viewType, string[] assetTypeIds, string title = "")
		{
			var fragment = new GroupedAssetListFragment();

			var args = new Bundle();
            args.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            args.PutStringArray("assetTypeIds", assetTypeIds);
            args.PutString("title", title);
			args.PutInt(Constant.ARG_VIEW_MODEL, (int)ViewModelType.ViewAllAssetsByAssetTypesViewModel);

			// Other view types store no filter type and fall back to FilterType.Unknown.
			switch (viewType)
			{
				case ViewType.Case:
					args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.Alphabetical);
					break;

				case ViewType.Procedure:
					args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.DateRangeFilter);
					break;

				case ViewType.Reference:
					args.PutInt(Constant.ARG_FILTER_TYPE, (int)FilterType.Alphabetical);
					break;
			}

			fragment.Arguments = args;

			return fragment;
        }
        #endregion

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Keeps this instance, with its ViewModel and adapters, across activity recreation.
            // That is why InitViewModel skips building a view model when one already exists.
            RetainInstance = true;

            _analyticsKey = Common.Constants.Strings.ScreenName(ViewType);
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            // Only the filter item is added here, although SetupUI also turns the options menu on
            // when search or share is supported.
            if (ViewModel.SupportsFilter)
            {
                inflater.Inflate(Resource.Menu.filter_menu, menu);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(LayoutResource, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The view model must exist before SetupUI, which subscribes to its observables.
            InitViewModel();

            SetupUI(view);
        }

        public override void OnDestroyView()
        {
            // disposibleBag holds each subscription made in SetupUI and InitUI, and it is emptied
            // before the base class tears the view down. A retained fragment subscribes again in
            // its next OnViewCreated.
            disposibleBag.Clear();
            base.OnDestroyView();
        }

		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
            if (context is IAssetListNavigationListener)
            {
                // this is done as an indirect way to prevent a memory leak 
                weakListenerReference = new WeakReference(context);
            }
            else
            {
                // A host that does not implement IAssetListNavigationListener fails here with
                // NotSupportedException.
                throw new NotSupportedException($"{context.ToString()} must implement IAssetListNavigationListener");
            }
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuFilter:
                    {
                        var assetTypeIdAndTitle = string.Format("List_Id:{0}", SurgeonApp.Common.Constants.Strings.ScreenName(ViewModel.ViewType));
                        // Analytics may not be configured yet at this point for some reason
                        // so let's make sure it's initialized before we create event
                        LogManager.Shared?.SendEvent(SurgeonApp.Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", assetTypeIdAndTitle);

                        var dialog = FilterListDialogFragment.NewInstance();
                        dialog.Init(filterListViewModel);
                        // The dialog reports whether the filter changed. Only then does the view
                        // model reload its filters and refresh, and closing without a change
                        // leaves the list as it is.
                        dialog.FormClosed += (dateChanged, arg2) =>
                        {
                            if (dateChanged)
                            {
                                ViewModel.LoadFilters();
                                ViewModel.RefreshData();
                            }
                        };
                        dialog.Show(Activity.SupportFragmentManager, "FilterListFragment");
                        // Returning true marks the filter item as handled; every other item falls
                        // through to the base class.
                        return true;
                    }
            }

            return base.OnOptionsItemSelected(item);
        }

        protected void SetupUI(View view)
		{
            // Support for any one of filter, search or share turns the options menu on.
            HasOptionsMenu = ViewModel.SupportsFilter || ViewModel.SupportsSearch || ViewModel.SupportsShare;

			mAssetRecyclerView = view.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.assetListRecyclerView);
			mAssetRecyclerView.SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(Context));

			// Views are reached through WeakReferences so that the subscriptions, held by a
			// retained fragment, do not keep this view hierarchy reachable, and each callback
			// checks IsAlive first. ObserveOn uses the context current while SetupUI runs, which
			// is the UI thread during OnViewCreated, so callbacks may change views. An empty list
			// hides the RecyclerView entirely.
			var rv_weak = new WeakReference(mAssetRecyclerView);

			// subscribe to listen for the list changes
			disposibleBag.Add(ViewModel.IsListEmptyObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(isListEmpty =>
			{
                if (rv_weak.IsAlive)
                {
                    (rv_weak.Target as Android.Support.V7.Widget.RecyclerView).Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;
                }
			}));

			// Null and empty lists are filtered out, so an empty result leaves the adapter's
			// previous rows in place; only the IsListEmpty subscriptions show emptiness. The
			// adapter is built on the first non-empty list, then re-bound and given the new items
			// on each later emission.
			disposibleBag.Add(ViewModel.ItemsObservable()
				.ObserveOn(SynchronizationContext.Current)
                .Where(list => list != null && list.Any())
				.Subscribe((IList<AssetGroup> list) =>
				{
					if (adapter == null)
					{
                        adapter = new GroupedAssetListAdapter(ViewType, AssetGroupHeaderClicked, AssetItemClicked);
					}

                    if (rv_weak.IsAlive)
                    {
                        (rv_weak.Target as Android.Support.V7.Widget.RecyclerView).SetAdapter(adapter);
                        adapter.SetItems(list);
                    }
				}));

			mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
            var progressBar_weak = new WeakReference(mProgressBar);

			// Invisible rather than Gone keeps the progress bar's space in the layout while the
			// view model is idle.
			disposibleBag.Add(ViewModel.IsBusyObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(isBusy =>
			{
                if (progressBar_weak.IsAlive)
                {
                    (progressBar_weak.Target as ProgressBar).Visibility = isBusy ? ViewStates.Visible : ViewStates.Invisible;
                }
			}));

			mNoResultsTextView = view.FindViewById<TextView>(Resource.Id.no_results_text_view);
            var weak_NoResultsTextView = new WeakReference(mNoResultsTextView); 

			// A non-empty message shows ViewModel.ApiError.Message rather than the emitted string,
			// and a null or empty message clears and hides the text. This text view also carries
			// the no-results text set further down, so whichever emission arrives last decides
			// what it shows.
			disposibleBag.Add(ViewModel.ApiErrorObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(message =>
			{
				if (weak_NoResultsTextView.IsAlive)
				{
					var textView = weak_NoResultsTextView.Target as TextView;

					if (!string.IsNullOrEmpty(message))
					{
						textView.Text = ViewModel.ApiError.Message;
						textView.Visibility = ViewStates.Visible;
					}
					else
					{
						textView.Text = "";
						textView.Visibility = ViewStates.Gone;
					}
				}
			}));

            // ShowMessage and HideMessage come from the base fragment, and a null or empty message
            // hides any message shown.
            disposibleBag.Add(ViewModel.MessageObservable()
				.ObserveOn(SynchronizationContext.Current)
				.Subscribe(message =>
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

            // With collections shown, InitUI shows the no-results text only when both lists are
            // empty. Otherwise the text follows the asset list alone, as below.
            if(ViewModel is BaseListWithCollectionViewModel<AssetGroup> && ((BaseListWithCollectionViewModel<AssetGroup>)ViewModel).ShowCollections)
            {
                InitUI(view);
            }
            else
            {
                disposibleBag.Add(ViewModel.IsListEmptyObservable()
                    .ObserveOn(SynchronizationContext.Current)
                    .Subscribe(isListEmpty =>
                {
                    if (weak_NoResultsTextView.IsAlive)
                    {
                        var textView = weak_NoResultsTextView.Target as TextView;

                        textView.Text = ViewModel.NoResultsText;
                        textView.Visibility = isListEmpty ? ViewStates.Visible : ViewStates.Gone;
                    }
                }));
            }
		}

        /// <summary>
        /// Called only from SetupUI when the view model is a BaseListWithCollectionViewModel with
        /// ShowCollections set, so the cast below yields a usable view model there.
        /// </summary>
        protected void InitUI(View view)
        {
            var viewModel = ViewModel as BaseListWithCollectionViewModel<AssetGroup>;

            IObservable<bool> isListEmptyObservable = viewModel.IsListEmptyObservable();

            IObservable<bool> isCollectionListEmptyObservable = viewModel.IsCollectionListEmptyObservable();

            // CombineLatest emits only after both sources have emitted, so StartWith(false) keeps
            // the text hidden until then, and DistinctUntilChanged drops repeated results. For
            // example, empty assets (true) with non-empty collections (false) give false, which
            // hides the text; when the collections also become empty, true is emitted and the text
            // shows.
            IObservable<bool> combinedObservable = isListEmptyObservable.CombineLatest(isCollectionListEmptyObservable, (aListStatus, cListStatus) =>
            {
                return aListStatus && cListStatus;
            }).DistinctUntilChanged().StartWith(false);

            var weak_NoResultsTextView = new WeakReference(mNoResultsTextView);

            disposibleBag.Add(combinedObservable
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(isListEmpty =>
                {
                    if (weak_NoResultsTextView.IsAlive)
                    {
                        var textView = weak_NoResultsTextView.Target as TextView;

                        textView.Text = ViewModel.NoResultsText;
                        textView.Visibility = isListEmpty ? ViewStates.Visible : ViewStates.Gone;
                    }
                }));


            //Setup Latest Collection
            TextView textView_CollectionTitle = view.FindViewById<TextView>(Resource.Id.textView_CollectionTitle);
            textView_CollectionTitle.Text = Device.GetString("COLLECTIONS");
            TextView viewAllTextView = view.FindViewById<TextView>(Resource.Id.viewAllTextView);
            var viewAllTextView_weak = new WeakReference(viewAllTextView);
            // The View All link is visible only while ShowViewAllObservable reports true.
            disposibleBag.Add(viewModel.ShowViewAllObservable()
               .ObserveOn(SynchronizationContext.Current)
               .Subscribe(showViewMore =>
                {
                    if (viewAllTextView_weak.IsAlive)
                    {
                        (viewAllTextView_weak.Target as TextView).Visibility = showViewMore ? ViewStates.Visible : ViewStates.Gone;

                    }
                }));

            // The tap is logged under this fragment's AnalyticsKey. Then the host, cast to
            // IOnCollectionSelectedListener, is asked to open all collections for this ViewType.
            viewAllTextView.Click += (sender, e) =>
            {
                // Analytics may not be configured yet at this point for some reason
                // so let's make sure it's initialized before we create event
                LogManager.Shared?.SendEvent(AnalyticsKey, Common.Constants.Strings.AnalyticsActionViewAll, Common.Constants.Strings.AnalyticsScreenCollectionList);
                (weakListenerReference.Target as IOnCollectionSelectedListener).OnViewAllCollectionsSelected(ViewType);
            };

            Android.Support.V7.Widget.RecyclerView collectionRecyclerView = view.FindViewById<Android.Support.V7.Widget.RecyclerView>(Resource.Id.collectionListRecyclerView);
            // Collections scroll horizontally, unlike the vertical asset list.
            collectionRecyclerView.SetLayoutManager(new Android.Support.V7.Widget.LinearLayoutManager(Context, Android.Support.V7.Widget.LinearLayoutManager.Horizontal, false));


            var rv_weak = new WeakReference(collectionRecyclerView);

            // As with the asset list, null and empty lists are skipped. The collection adapter is
            // built once and re-bound with the new items on each non-empty emission.
            disposibleBag.Add(viewModel.CollectionItemsObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Where(list => list != null && list.Any())
                .Subscribe((IList<Collection> list) =>
                {
                    if (collectionAdapter == null)
                        collectionAdapter = new CollectionListAdapter(ItemClicked);

                    if (rv_weak.IsAlive)
                    {
                        (rv_weak.Target as Android.Support.V7.Widget.RecyclerView).SetAdapter(collectionAdapter);

                        collectionAdapter.SetItems(list, false);

                    }
                }));

             var collectionView = view.FindViewById<RelativeLayout>(Resource.Id.content_layout);
             // content_layout is hidden whenever the collection list is empty. This is separate
             // from the no-results text, which needs both lists empty.
             var contentLayout_weak = new WeakReference(collectionView);

            // subscribe to listen for the list changes
            disposibleBag.Add(viewModel.IsCollectionListEmptyObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(islistEmpty =>
                {
                    if (contentLayout_weak.IsAlive)
                    {
                        (contentLayout_weak.Target as RelativeLayout).Visibility = islistEmpty ? ViewStates.Gone : ViewStates.Visible;
                    }

                }));
        }

        /// <summary>
        /// Builds the view model once per fragment instance from the factory arguments. When one
        /// already exists, as when a retained fragment gets a new view, the else branch drops both
        /// adapters instead, so the next non-empty lists create fresh adapters for the new
        /// RecyclerViews.
        /// </summary>
        protected void InitViewModel()
        {
            if (Arguments != null && ViewModel == null)
            {
                // Missing JSON strings default to "" so the IsNullOrEmpty checks below can tell
                // whether a taxon or asset group was passed. Filter and view types default to
                // Unknown.
                string taxaValue = Arguments.GetString(Constant.ARG_TAXA, "");
                string assetGroupValue = Arguments.GetString(Constant.ARG_ASSET_GROUP, "");

                var filterTypeValue = Arguments.GetInt(Constant.ARG_FILTER_TYPE, (int)FilterType.Unknown);
                var viewTypeValue = Arguments.GetInt(Constant.ARG_VIEW_TYPE, (int)ViewType.Unknown);

				// An Unknown view type falls back to Browse for the fragment's own ViewType.
				if (viewTypeValue != (int)ViewType.Unknown)
				{
					ViewType = (ViewType)viewTypeValue;
				}
				else
				{
					ViewType = ViewType.Browse;
				}

				var viewModelType = (ViewModelType)Arguments.GetInt(Constant.ARG_VIEW_MODEL);
				switch (viewModelType)
				{
					// This kind is built directly with the device from the service locator rather
					// than from ViewModelLocator. It is initialized with the taxon and both stored
					// types in one call.
					case ViewModelType.TaxaAssetListViewModel:
						var taxa1 = JsonConvert.DeserializeObject<Taxa>(taxaValue);
						ViewModel = new TaxaAssetListViewModel(ServiceLocator.Current.GetInstance<Lorlatro.Common.Interfaces.IDevice>());
						(ViewModel as TaxaAssetListViewModel).Init(taxa1, (ViewType)viewTypeValue, (FilterType)filterTypeValue);
						SetTitle(Arguments.GetString("title"));
						break;

					// Built from ViewModelLocator's TaxaAssetListViewModel. An asset group in the
					// arguments turns collections off and becomes the view model's AssetType, and
					// the general Init here receives true as its third argument, unlike the other
					// kinds.
					case ViewModelType.BrowseAssetListViewModel:
                        ViewModel = ViewModelLocator.Shared.TaxaAssetListViewModel();

						if (!string.IsNullOrEmpty(taxaValue))
                        {
                           (ViewModel as TaxaAssetListViewModel).Taxa = JsonConvert.DeserializeObject<Taxa>(taxaValue);
						}
						if (!string.IsNullOrEmpty(assetGroupValue))
						{
                           (ViewModel as TaxaAssetListViewModel).ShowCollections = false;
                           (ViewModel as TaxaAssetListViewModel).AssetType = JsonConvert.DeserializeObject<AssetGroup>(assetGroupValue);
						}
						if (!string.IsNullOrEmpty(taxaValue))
						{
							ViewModel.Taxa = JsonConvert.DeserializeObject<Taxa>(taxaValue);
						}
						ViewModel.Init(ViewType, (FilterType)filterTypeValue, true);
						SetTitle(Arguments.GetString("title"));
						break;

					// Init runs only when a view type was stored, before any asset group or taxon
					// is applied. ARG_HIDE_COLLECTIONS, set by NewInstance(AssetGroup, ViewType),
					// hides the collection row, and no title is set for this kind.
					case ViewModelType.ViewAllAssetListViewModel:
						ViewModel = ViewModelLocator.Shared.ViewAllAssetListViewModel();
						if (viewTypeValue != (int)ViewType.Unknown)
						{
							(ViewModel as ViewAllAssetListViewModel).Init((ViewType)viewTypeValue, (FilterType)filterTypeValue, false);
						}
						if (!string.IsNullOrEmpty(assetGroupValue))
						{
							(ViewModel as ViewAllAssetListViewModel).AssetType = JsonConvert.DeserializeObject<AssetType>(assetGroupValue);
						}
						if (!string.IsNullOrEmpty(taxaValue))
						{
							ViewModel.Taxa = JsonConvert.DeserializeObject<Taxa>(taxaValue);
						}
						if (Arguments.GetBoolean(Constant.ARG_HIDE_COLLECTIONS, false))
						{
							(ViewModel as ViewAllAssetListViewModel).ShowCollections = false;
						}
						break;

					// The file type from the arguments is applied first. Filter support is then
					// forced on before the general Init runs with the stored filter type.
					case ViewModelType.ViewAllAssetsByFileTypeViewModel:
                        ViewModel = ViewModelLocator.Shared.ViewAllAssetsByFileTypeViewModel();

                        (ViewModel as ViewAllAssetsByFileTypeViewModel).Init(ViewType, Arguments.GetString("fileType"));
						if (!string.IsNullOrEmpty(assetGroupValue))
						{
						    (ViewModel as ViewAllAssetsByFileTypeViewModel).AssetGroup = JsonConvert.DeserializeObject<AssetGroup>(assetGroupValue);
						}
						(ViewModel as ViewAllAssetsByFileTypeViewModel).SupportsFilter = true;
						ViewModel.Init(ViewType, (FilterType)filterTypeValue, false);
						break;

					// Same order as the file-type case: the AssetType is deserialized from
					// "assetTypeId", filter support is forced on, the general Init runs, and the
					// stored title is applied.
					case ViewModelType.ViewAllAssetsByAssetTypeViewModel:
						ViewModel = ViewModelLocator.Shared.ViewAllAssetsByAssetTypeViewModel();

						var assetTypeIdValue = Arguments.GetString("assetTypeId");
						(ViewModel as ViewAllAssetsByAssetTypeViewModel).Init(ViewType, JsonConvert.DeserializeObject<AssetType>(assetTypeIdValue));
						(ViewModel as ViewAllAssetsByAssetTypeViewModel).SupportsFilter = true;
						ViewModel.Init(ViewType, (FilterType)filterTypeValue, false);
						SetTitle(Arguments.GetString("title"));
						break;


					// A procedure section lists its asset types as any other section does.
					case ViewModelType.ProcedureViewAllAssetsByAssetTypesViewModel:
					case ViewModelType.ViewAllAssetsByAssetTypesViewModel:
                        ViewModel = ViewModelLocator.Shared.ViewAllAssetsByAssetTypesViewModel();
                        // The stored title is used when present. When a section item was passed,
                        // its Title is used only if no "title" entry is stored or the stored value
                        // is null.
                        var title = Arguments.GetString("title", "");
                        string[] assetTypeIds;
                        if (!string.IsNullOrEmpty(Arguments.GetString("com.Lorlatro.SurgeonApp.EXTRA_PARAM2")))
                        {
                            SalesResourceSectionItem item = JsonConvert.DeserializeObject<SalesResourceSectionItem>(Arguments.GetString("com.Lorlatro.SurgeonApp.EXTRA_PARAM2"));
                            title = Arguments.GetString("title", item.Title);
                        }

                        assetTypeIds = Arguments.GetStringArray("assetTypeIds");
                        (ViewModel as ViewAllAssetsByAssetTypesViewModel).Init(ViewType, assetTypeIds);
                        (ViewModel as ViewAllAssetsByAssetTypesViewModel).SupportsFilter = true;
                        ViewModel.Init(ViewType, (FilterType)filterTypeValue, false);
                        SetTitle(title);
                        break;

                }
                // The refresh is requested before SetupUI subscribes to the view model's
                // observables.
                ViewModel.RefreshData();
			}
			else
			{
				// Assigning null through the property also detaches the old adapter's event
				// handlers.
				adapter = null;
				collectionAdapter = null;
			}
		}

        #region Event Handlers
        /// <summary>
        /// Collection tap callback given to CollectionListAdapter. Only plain clicks count, and
        /// each one is logged before the host, cast to IOnCollectionSelectedListener, opens the
        /// collection.
        /// </summary>
        void ItemClicked(Collection item, ActionType actionType)
        {
            if (!weakListenerReference.IsAlive)
                return;
            if (actionType != ActionType.Clicked)
                return;

            // Analytics may not be configured yet at this point for some reason
            // so let's make sure it's initialized before we create event
            LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForCollection(item));

            (weakListenerReference.Target as IOnCollectionSelectedListener).OnDisplayCollectionSelected(item);
		}

        /// <summary>
        /// Header tap callback given to GroupedAssetListAdapter, and the action type is ignored.
        /// Only a Taxa list passes its taxon; the other listed view-model kinds pass null, and any
        /// other view model makes the tap do nothing. The host is cast to IBrowseTaxonListener with
        /// as, so it needs that interface too.
        /// </summary>
        void AssetGroupHeaderClicked(AssetGroup assetGroup, ActionType actionType)
        {
            if (!weakListenerReference.IsAlive)
                return;
            if (ViewModel is TaxaAssetListViewModel)
            {
                Taxa taxa = (ViewModel as TaxaAssetListViewModel).Taxa;
                (weakListenerReference.Target as IBrowseTaxonListener).OnAssetGroupSelected(assetGroup, taxa, null, ViewModel.ViewType);
            }
            else if (ViewModel is ViewAllAssetsByAssetTypesViewModel)
            {
                (weakListenerReference.Target as IBrowseTaxonListener).OnAssetGroupSelected(assetGroup, null, null, ViewModel.ViewType);
            }
            else if (ViewModel is ViewAllAssetListViewModel ||
                ViewModel is ViewAllAssetsByFileTypeViewModel ||
                ViewModel is ViewAllAssetsByAssetTypeViewModel)
            {
                (weakListenerReference.Target as IBrowseTaxonListener).OnAssetGroupSelected(assetGroup, null, null, ViewModel.ViewType);
            }
        }

        /// <summary>
        /// Asset row callback. A plain click logs the view and opens the asset detail for the view
        /// model's view type.
        /// </summary>
        void AssetItemClicked(AssetItem assetItem, ActionType actionType)
        {
            if (!weakListenerReference.IsAlive)
                return;
            switch (actionType)
            {
                case ActionType.Clicked:
                    // Analytics may not be configured yet at this point for some reason
                    // so let's make sure it's initialized before we create event
                    LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType), Common.Constants.Strings.AnalyticsActionViewed, Common.Constants.Strings.LabelForAssetDetails(assetItem));
                    (weakListenerReference.Target as IAssetListNavigationListener).OnDisplayAssetDetailSelected(assetItem, ViewModel.ViewType);

                    break;
                // The secondary action refreshes the list only on the Favorite screen. Other
                // screens, and any other action type, leave the list as it is.
                case ActionType.Secondary: //Favorite
                    if (ViewType == ViewType.Favorite)
                    {
                        ViewModel.RefreshData();
                    }
                    break;
            }
        }

        /// <summary>
        /// A null or empty title leaves the view model's existing Title unchanged.
        /// </summary>
        void SetTitle(string title = "")
        {
            if(!string.IsNullOrEmpty(title))
            {
                ViewModel.Title = title;
            }
        }
        #endregion
    }
}
