/*
 * Shows a grouped list of features in a RecyclerView and keeps it in step with a view model taken
 * from ViewModelLocator. NewInstance stores the view type in the arguments. OnViewCreated then
 * runs InitAdapter, InitViewModel (which reads that type and starts loading) and SetupUI, which
 * subscribes to the view model's item, busy, empty, error and message streams and to shared filter
 * notifications. The subscriptions go into disposibleBag, which OnDestroyView clears. The host
 * activity must implement IOnFeatureSelectedListener to receive clicked features, and the filter
 * menu opens a dialog whose changes reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Newtonsoft.Json;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using FilterChangedEventArgs = SurgeonApp.Common.Helpers.FilterChangedEventArgs;
using NotificationManager = SurgeonApp.Common.Managers.NotificationManager;

namespace SurgeonApp.Droid.Fragments
{
    public class GroupedFeatureListFragment : BaseFragment
    {
        /// <summary>
        /// Set in OnAttach, which throws if the host context does not implement the interface, so
        /// FeatureItemClicked calls it without a null check.
        /// </summary>
        private IOnFeatureSelectedListener onFeatureSelectedListener;
        #region ViewModel and Adapter

        /// <summary>
        /// Backs filterListViewModel, which is built on first access from the view model's filter
        /// and view types and then reused, so every filter dialog shares one instance; first access
        /// must follow InitViewModel.
        /// </summary>
        private FilterListViewModel _filterListViewModel;
        private GroupedFeatureListAdapter _adapter;

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>The view model.</value>
        private ViewAllWhatsNewViewModel ViewModel { get; set; }

        /// <summary>
        /// Lazy load the Filter
        /// </summary>
        /// <value>The filter list view model.</value>
        private FilterListViewModel filterListViewModel => _filterListViewModel ?? (_filterListViewModel =
			new FilterListViewModel(Device, ViewModel.FilterType, ViewModel.ViewType));

		/// <summary>
		/// Assigning null to an existing adapter detaches its event handlers before dropping it;
		/// any other assignment stores the value and attaches handlers unless ViewType is
		/// Presentation.
		/// </summary>
		private GroupedFeatureListAdapter adapter
		{
			get => _adapter;
			set
			{
				//Remove Event Handlers
				if (value == null && _adapter != null)
				{
                    _adapter?.RemoveEventHandlers();
					_adapter = value;
				}
				else 
                { 
                    _adapter = value;
                    if (ViewType != ViewType.Presentation)
                    {
                        _adapter?.AddEventHandlers();
                    }
				}
			}
		}
		#endregion ViewModel and Adapter

		#region BaseFragment

        public override string TAG => "GroupedFeatureListFragment";

        /// <summary>
        /// The setter ignores assignments, so the key is always Strings.AnalyticsScreenWhatsNew.
        /// </summary>
        public override string AnalyticsKey {
            get => Strings.AnalyticsScreenWhatsNew;
            set {} }

        public override string NavigationTitle => ViewModel.NavigationTitle;
        #endregion BaseFragment

        #region Fragment

        /// <summary>
        /// Factory
        /// </summary>
        /// <returns>The instance.</returns>
        public static GroupedFeatureListFragment NewInstance(ViewType viewType)
        {
            var fragment = new GroupedFeatureListFragment();
            var arguments = new Bundle();
            // Stored as an int so it survives the framework recreating the fragment; InitViewModel
            // reads it back.
            arguments.PutInt(Constant.ARG_VIEW_TYPE, (int)viewType);
            fragment.Arguments = arguments;
            return fragment;
        }

        /// <summary>
        /// Lifecycle Callback
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The instance outlives its views, so the adapter and filter view model persist;
            // InitAdapter reuses the adapter and OnDestroyView drops subscriptions tied to the old
            // view.
            RetainInstance = true;
        }

        /// <summary>
        /// Lifecycle Callback
        /// </summary>
        /// <param name="menu">Menu.</param>
        /// <param name="inflater">Inflater.</param>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            if (ViewModel.SupportsFilter)
            {
                inflater.Inflate(Resource.Menu.menu_filter, menu);
            }
        }


        /// <summary>
        /// Lifecycle Callback
        /// </summary>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			View view = inflater.Inflate(Resource.Layout.fragment_asset_list, container, false);

            mAssetRecyclerView = view.FindViewById<RecyclerView>(Resource.Id.assetListRecyclerView);
            mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.assetListProgressbar);
            mNoResultsTextView = view.FindViewById<TextView>(Resource.Id.assetListTextView);
            // Stays hidden until OnListEmptyListener reports an empty list.
            mNoResultsTextView.Visibility = ViewStates.Gone;

            return view;
        }
        /// <summary>
        /// Lifecycle Callback
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // SetupUI reads ViewModel, so InitViewModel must run before it.
            InitAdapter();

            InitViewModel();
            SetupUI();
        }

        public override void OnDestroyView()
        {
            // Clearing here stops callbacks touching the destroyed widgets, and because the
            // retained instance runs SetupUI again for the next view, it also keeps subscriptions
            // from piling up.
            disposibleBag.Clear();
            base.OnDestroyView();
        }

        /// <summary>
        /// Lifecycle Callback
        /// </summary>
        /// <param name="context">Context.</param>
        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            if (context is IOnFeatureSelectedListener featureSelectedListener)
            {
                onFeatureSelectedListener = featureSelectedListener;
            }
            else
            {
                throw new NotSupportedException(string.Format("{0} must implement IOnFeatureSelectedListener", context.ToString()));
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            if (id == Resource.Id.action_filters)
            {
                //Analytics
                var featureListId = $"List_Id:{Strings.ScreenName(ViewModel.ViewType)}";
                LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewType), "Filter_Selected", featureListId);

                var f = FilterListDialogFragment.NewInstance();
                f.Init(filterListViewModel);
                // The dialog reports whether filters changed; only then are filters reloaded and
                // data refetched.
                f.FormClosed += (dataChanged, _) => {
                    if (dataChanged)
                    {
                        ViewModel.LoadFilters();
                        ViewModel.RefreshData();
                    }
                };
                f.Show(Activity.SupportFragmentManager, "FilterListFragment");
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion Fragment

        #region Setup

        /// <summary>
        /// Setups the UI.
        /// </summary>
        protected void SetupUI()
        {
            // Set after InitViewModel, so OnCreateOptionsMenu can read ViewModel. Each
            // subscription below observes on the SynchronizationContext that is current when
            // SetupUI runs from OnViewCreated, so the handlers can update views directly.
            HasOptionsMenu = (ViewModel.SupportsFilter || ViewModel.SupportsSearch);

            // Watch for Filter
            disposibleBag.Add(NotificationManager.Shared.Observable()
                .ObserveOn(SynchronizationContext.Current)
                .Where((type) => type is FilterChangedEventArgs)
                .Subscribe((type) =>
                {
                    // Filter notifications from elsewhere refetch data only when they mark the
                    // filters as changed.
                    if (((FilterChangedEventArgs)type).Changed)
                    {
                        ViewModel.RefreshData();
                    }
                }));

            // Watch for Empty List
            disposibleBag.Add(ViewModel.IsListEmptyObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((islistEmpty) =>
                {
                    OnListEmptyListener(islistEmpty);
                }));

            // Watch for IsBusy
            disposibleBag.Add(ViewModel.IsBusyObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((isBusy) =>
                {
                    mProgressBar.Visibility = isBusy ? ViewStates.Visible : ViewStates.Invisible;
                }));

            // Subscribe ApiError
            disposibleBag.Add(ViewModel.ApiErrorObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((message) =>
                {
                    if (!string.IsNullOrEmpty(message))
                    {
                        // The emitted value only decides whether text is shown or cleared; the
                        // text comes from ViewModel.ApiError, and OnListEmptyListener later
                        // replaces it with NoResultsText.
                        mNoResultsTextView.Text = ViewModel.ApiError.Message; 
                    }
                    else
                    {
                       mNoResultsTextView.Text = ""; 
                    }
                }));

            // Watch for Data Changed
            disposibleBag.Add(ViewModel.ItemsObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((items) =>
                {
                    // Null or empty emissions leave the current items in place; the empty state
                    // comes from IsListEmptyObservable.
                    if (items != null && items.Count > 0)
                    {
                        RefreshAdapter(items);
                    }
                }));

            //Watch for ShowMessage
            disposibleBag.Add(ViewModel.MessageObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((message) =>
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
			
			// Init Basics
            InitUI();
        }

        /// <summary>
        /// Initializes the user interface.
        /// </summary>
        protected void InitUI()
		{
            // Runs for each new view, because the RecyclerView is recreated while the retained
            // adapter is not.
            mAssetRecyclerView.SetLayoutManager(new LinearLayoutManager(Context));
        }

        /// <summary>
        /// Initializes the view model.
        /// </summary>
		protected void InitViewModel()
		{
            if (Arguments != null)
            {
                // GetInt gives 0 for a missing key, so a stored 0 or no value at all falls back to
                // WhatsNew.
                var argument = Arguments.GetInt(Constant.ARG_VIEW_TYPE);
                if (argument != 0)
                {
                    ViewType = (ViewType)argument;
                }
                else
                {
                    ViewType = ViewType.WhatsNew;
                }
                ViewModel = ViewModelLocator.Shared.ViewAllWhatsNewViewModel();   
                // Init gets the view model's own current FilterType; RefreshData starts loading,
                // and the results reach the observables that SetupUI subscribes to.
                ViewModel.Init(ViewType, ViewModel.FilterType);
                ViewModel.RefreshData();

            }
		}

        /// <summary>
        /// Inits the adapter.
        /// </summary>
        protected void InitAdapter()
        {
			// Built only once across views, always with ViewType.Detail whatever the fragment's
			// view type, and with item actions routed to FeatureItemClicked.
			if (adapter == null)
			{
				adapter = new GroupedFeatureListAdapter(ViewType.Detail, null, FeatureItemClicked);

            }
			// Attached on every call because each view brings a new RecyclerView.
			mAssetRecyclerView.SetAdapter(adapter);
        }

        /// <summary>
        /// Refreshes the adapter.
        /// </summary>
        /// <param name="items">Items.</param>
		protected void RefreshAdapter(IList<FeatureGroup> items)
		{
			adapter.SetItems(items);
		}

        #endregion Setup

        #region Delegates
        private void FeatureItemClicked(Feature feature, ActionType actionType)
        {
            // Other action types are ignored; a click goes to the host first and is then logged
            // under the view model's view type.
            if (actionType == ActionType.Clicked)
            {
                onFeatureSelectedListener.OnDisplayFeatureSelected(feature);

				LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(ViewModel.ViewType),
					Strings.AnalyticsActionViewed,
					Strings.LabelForFeature(feature));
			}
        }

        /// <summary>
        /// Raises the no data listener event.
        /// </summary>
        /// <param name="isListEmpty">If set to <c>true</c> is list empty.</param>
        private void OnListEmptyListener(bool isListEmpty)
        {
            mNoResultsTextView.Text = ViewModel.NoResultsText;
            // The text and the list are mutually exclusive: an empty list shows NoResultsText and
            // hides the RecyclerView, and a non-empty list does the reverse.
            mNoResultsTextView.Visibility = isListEmpty ? ViewStates.Visible : ViewStates.Gone;
            mAssetRecyclerView.Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;
        }
        #endregion Delegates
    }
}
