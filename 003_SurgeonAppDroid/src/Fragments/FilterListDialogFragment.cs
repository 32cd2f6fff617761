using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using Lorlatro.Common.Models;
using Lorlatro.Common.Interfaces;

using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.Fragments {
    /// <summary>
    /// Filter list view. Implements generic dialogs for Taxa, Locale, and Asset Types.
    /// </summary>
    public class FilterListDialogFragment : Android.Support.V4.App.DialogFragment, IAnalyticsScreen {
        //Shared ViewModel
        FilterListViewModel _viewModel;
        // recycler view
        FilterListAdapter _adapter { get; set; }
        Button okButton { get; set; }
        protected CompositeDisposable disposibleBag = new CompositeDisposable();
        EventHandler okButtonClickEventHandler { get; set; }

        /// <summary>
        /// Invoked when the dialog is closed after the filters changed.
        /// </summary>
        /// <value>The form closed.</value>
        public Action<bool, Lorlatro.Common.Helpers.ActionType> FormClosed { get; set; }
        private ProgressBar progressBar { get; set; }

        /// <summary>
        /// Analytics key for the filter screen
        /// </summary>
        /// <value>The analytics key.</value>
        public string AnalyticsKey { get { return Strings.AnalyticsScreenFilter; } }

        #region Initializations
        /// <summary>
        ///     Represents a general filter list (such as the ones used to filter Assets and Search results)
        /// </summary>
        /// <returns>The instance.</returns>
        public static FilterListDialogFragment NewInstance() {
            var fragment = new FilterListDialogFragment();
            fragment.Cancelable = false;
            var args = new Bundle();
            fragment.Arguments = args;
            return fragment;
        }

        /// <summary>
        /// Must be called after instantiation to set the view model holding the filters to show.
        /// </summary>
        /// <param name="viewModel">The filter list view model.</param>
        public void Init(FilterListViewModel viewModel) {
            _viewModel = viewModel ?? throw new NotImplementedException("ViewModel can't be null");
        }

        /// <summary>
        /// Raises the create dialog event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override Dialog OnCreateDialog(Bundle savedInstanceState) {
            var dialog = base.OnCreateDialog(savedInstanceState);
            dialog.SetTitle(Resources.GetString(Resource.String.FilteringBarTitle));
            return dialog;
        }
        #endregion
        #region Lifecycle

        /// <summary>
        /// Raises the create event.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnCreate(Bundle savedInstanceState) {
            // The screen is opened for analytics before base.OnCreate and closed in OnDestroy, so
            // the pair spans the whole fragment lifetime.
            LogManager.Shared?.OpenScreen(AnalyticsKey);
            base.OnCreate(savedInstanceState);
            // Retained so the view model reference set by Init survives configuration changes; a
            // recreated instance would have no view model.
            RetainInstance = true;
        }

        /// <summary>
        /// Raises the resume event.
        /// </summary>
        public override void OnResume() {
            base.OnResume();
            // Filters are reloaded on every resume, so the list reflects changes made while the
            // dialog was hidden. A dialog the system restored without Init has no view model.
            _viewModel?.RefreshData();
        }

        /// <summary>
        /// Raises the create view event.
        /// </summary>
        /// <returns>The create view.</returns>
        /// <param name="inflater">Inflater.</param>
        /// <param name="container">Container.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.filter_list_fragment, container, false);
        }

        /// <summary>
        /// Raises the view created event.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="savedInstanceState">Saved instance state.</param>
        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            okButton = view.FindViewById<Button>(Resource.Id.okButton);
            okButton.Click += OkButton_Click;
            if (_viewModel != null)
                SetupUI(view);
        }

        void SetupUI(View view) {
            var rv = view.FindViewById<RecyclerView>(Resource.Id.recyclerView);
            // A staggered grid with one column behaves as a vertical list.
            rv.SetLayoutManager(new StaggeredGridLayoutManager(1, StaggeredGridLayoutManager.Vertical));
            var rv_weak = new WeakReference(rv);
            disposibleBag.Add(
                _viewModel.AssetListFilterObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Where(filters => filters != null)
                .Subscribe((filters) => {
                // The adapter is built on the first non-null filter set only; later emissions
                // reuse it and replace its items.
                if (_adapter == null) {
                    _adapter = new FilterListAdapter(
                    _viewModel.ExpandMode, 
                    Activity,
                    assetTypeFilterClicked,
                    localeFilterClicked,
                    taxaFilterClicked,
                    FilterListTextItemClicked
                    );
                }
                (rv_weak.Target as RecyclerView).SwapAdapter(_adapter, false);
                _adapter.SetItems(filters);
            }));
            var progressBarView = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            var progressBar_weak = new WeakReference(progressBarView);
            var activityView = view.FindViewById<View>(Resource.Id.activity_view);
            var activityView_weak = new WeakReference(activityView);

            // The progress bar and the overlay view show and hide together while the view model is
            // busy.
            disposibleBag.Add(_viewModel.IsBusyObservable()
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe((isBusy) => {
                    var progress = progressBar_weak.Target as ProgressBar;
                    var overlay = activityView_weak.Target as View;
                    progress.Visibility = isBusy ? ViewStates.Visible : ViewStates.Invisible;
                    overlay.Visibility = isBusy ? ViewStates.Visible : ViewStates.Invisible;
                }));

        }

        /// <summary>
        /// Raises the destroy view event.
        /// </summary>
        public override void OnDestroyView() {
            disposibleBag.Clear();
            base.OnDestroyView();
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        public override void OnDestroy() {
            // The handler attached in OnViewCreated is OkButton_Click, not
            // okButtonClickEventHandler.
            okButton.Click -= okButtonClickEventHandler;
            base.OnDestroy();
            LogManager.Shared?.CloseScreen(AnalyticsKey);
        }

        /// <summary>
        /// Keeps the view type and filter type arguments in the saved state.
        /// </summary>
        /// <param name="outState">Out state.</param>
        public override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            // The saved state copies the view type and filter type strings from the arguments;
            // both are null when NewInstance set no such arguments.
            outState.PutString(Constant.ARG_VIEW_TYPE, Arguments.GetString(Constant.ARG_VIEW_TYPE));
            outState.PutString(Constant.ARG_FILTER_TYPE, Arguments.GetString(Constant.ARG_FILTER_TYPE));
        }
        #endregion
        #region Event Callbacks
        void OkButton_Click(object sender, EventArgs e) {
            // Callers are notified only when a view model exists, a filter actually changed and a
            // handler is set; the dialog is dismissed in every case.
            if (_viewModel != null && _viewModel.FilterChanged && FormClosed != null) {
                // filter changed
                FormClosed?.Invoke(true, Lorlatro.Common.Helpers.ActionType.FailSafe);
            }
            Dismiss();
        }
        #endregion
        #region Filter SETTING region
        void assetTypeFilterClicked(AssetTypeFilter assetTypeFilter) {

            // Filter updates run on a thread-pool thread so the click returns at once; any UI
            // result comes back through the observables, which marshal to the UI thread.
            Task.Run(async () => {
                await _viewModel.UpdateAssetTypeFilter(assetTypeFilter).ConfigureAwait(false);
            });
        }

        void localeFilterClicked(LocaleFilter localeFilter) {
            Task.Run(async () => {
                await _viewModel.UpdateLocaleFilter(localeFilter).ConfigureAwait(false);
            });
        }

        void taxaFilterClicked(TaxaFilter localeFilter) {
            Task.Run(async ()=>{
                await _viewModel.UpdateTaxaFilter(localeFilter).ConfigureAwait(true);
            });
        }
        #endregion
        #region Filter LIST region
        /// <summary>
        /// Each list header logs an analytics event naming the current screen, then switches the
        /// adapter's expand mode, which decides which filter section is shown and how much of it.
        /// </summary>
        void FilterListTextItemClicked(FilterListTextItem textItem, Lorlatro.Common.Helpers.ActionType actionType) {
            string labelString = string.Format("List_Id:{0}", Strings.ScreenName(_viewModel.ViewType));
            switch (textItem.Type) {
                case FilterListTextItem.ItemType.ResourceTypesList:
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(_viewModel.ViewType), "Types_Selected", labelString);
                    // Both "list" and "less" select the Resource mode, so collapsing returns to
                    // the list's initial resource state.
                    _adapter.Mode = Lorlatro.Common.Helpers.ExpandedMode.AssetTypeExpanded;
                    break;
                case FilterListTextItem.ItemType.ResourceTypesMore:
                    /* just show more */
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(_viewModel.ViewType), "Types_More_Selected", labelString);
                    _adapter.Mode = Lorlatro.Common.Helpers.ExpandedMode.AssetTypeMoreExpanded;
                    break;
                case FilterListTextItem.ItemType.ResourceTypesLess:
                    /* just show less */
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(_viewModel.ViewType), "Less_Types_Selected", labelString);
                    _adapter.Mode = Lorlatro.Common.Helpers.ExpandedMode.AssetTypeExpanded;
                    break;
                case FilterListTextItem.ItemType.LocalesList:
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(_viewModel.ViewType), "Locale_Selected", labelString);
                    _adapter.Mode = Lorlatro.Common.Helpers.ExpandedMode.Locale;
                    break;
                case FilterListTextItem.ItemType.LocalesHeader:
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(_viewModel.ViewType), "Locale_Less_Selected", labelString);
                    _adapter.Mode = Lorlatro.Common.Helpers.ExpandedMode.LocaleMore;
                    break;
                case FilterListTextItem.ItemType.TaxaList:
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryFromViewType(_viewModel.ViewType), "Taxa_Selected", labelString);
                    _adapter.Mode = Lorlatro.Common.Helpers.ExpandedMode.TaxaExpanded;
                    break;
                default:
                    break;
            }
        }
        #endregion

    }
}
