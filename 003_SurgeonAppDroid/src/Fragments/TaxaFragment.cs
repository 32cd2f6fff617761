/*
 * Shows a list of taxa for a given specialty and taxon group, and reports the one the user picks
 * to the host activity. NewInstance stores both objects as JSON in the arguments. OnCreate decodes
 * them into the shared Taxa view model, and OnViewCreated binds the model's IsBusy and Taxas to
 * the progress bar and a new TaxaListAdapter. The bindings live only as long as the view and are
 * detached in OnDestroyView, while the host listener is held weakly from OnAttach.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;

using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

using GalaSoft.MvvmLight.Helpers;

using Newtonsoft.Json;

using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Fragments {
    public class TaxaFragment : BaseRecyclerViewFragment {

        /// <summary>
        /// MvvmLight bindings made in OnViewCreated. They are detached and cleared in OnDestroyView
        /// so a retained fragment does not pile up bindings to destroyed views.
        /// </summary>
        protected readonly List<Binding> bindings = new List<Binding>();
        TaxaListAdapter adapter;
        WeakReference weakListenerRefernce;

        public TaxaViewModel ViewModel { get; private set; }

        public override string TAG { get { return "TaxaFragment2"; } }

        public override string AnalyticsKey { get { return Strings.AnalyticsScreenTaxaList; } set { } }

        /// <summary>
        /// Reads ViewModel, which is only set in OnCreate, and the base OnResume copies it into the
        /// action bar title.
        /// </summary>
        public override string NavigationTitle { get { return ViewModel.NavigationTitle; } }

        /// <summary>
        /// A Bundle holds strings, so both objects are stored as JSON and decoded again in
        /// OnCreate.
        /// </summary>
        public static TaxaFragment NewInstance(TaxonGroup taxonGroup, Taxa specialty) {
            var fragment = new TaxaFragment();
            var args = new Bundle();
            args.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(specialty));
            args.PutString(Constant.ARG_TAXON_GROUP, JsonConvert.SerializeObject(taxonGroup));
            fragment.Arguments = args;
            return fragment;
        }

        /// <summary>
        /// Runs on the finalizer thread and unhooks the view model's handlers unless it is still the
        /// shared instance. ViewModel is null if OnCreate never ran.
        /// </summary>
        ~TaxaFragment() {
            if (ViewModel != null && !ReferenceEquals(ViewModel, ViewModelLocator.Shared.Taxa)) {
                ViewModel.RemoveEventHandlers();
            }
        }

        public override void OnAttach(Context context) {
            base.OnAttach(context);

            // Only a weak reference is kept, so this retained fragment does not keep the activity
            // alive after re-creation. A host without IBrowseTaxonListener fails with
            // NotSupportedException.
            if (context is IBrowseTaxonListener) {
                weakListenerRefernce = new WeakReference(context);
            } else {
                throw new NotSupportedException(string.Format("{0} must implement IBrowseTaxonListener", context.ToString()));
            }
        }

        #region Lifecylce
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
            RetainInstance = true;

            // The view model is shared app-wide. SetTaxaAndTaxonGroup overwrites its taxa and
            // group, so the most recently created fragment decides what it holds.
            ViewModel = ViewModelLocator.Shared.Taxa;

            if (Arguments != null) {
                ViewModel.SetTaxaAndTaxonGroup(JsonConvert.DeserializeObject<Taxa>(Arguments.GetString(Constant.ARG_TAXA)), JsonConvert.DeserializeObject<TaxonGroup>(Arguments.GetString(Constant.ARG_TAXON_GROUP)));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            return inflater.Inflate(Resource.Layout.taxa_browse_fragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState) {
            base.OnViewCreated(view, savedInstanceState);
            mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
            bindings.Add(this.SetBinding<bool>(() => ViewModel.IsBusy).WhenSourceChanges(() => {
                if (ViewModel.IsBusy) {
                    mProgressBar.Visibility = ViewStates.Visible;
                } else {
                    mProgressBar.Visibility = ViewStates.Invisible;
                }
            }));

            // With isListView at its default of true, this gives a single vertical column.
            staggeredLayoutManager = new StaggeredGridLayoutManager(isListView ? 1 : 2, StaggeredGridLayoutManager.Vertical);

            var recyclerView = view.FindViewById<RecyclerView>(Resource.Id.taxaList);
            recyclerView.HasFixedSize = false;
            recyclerView.SetLayoutManager(staggeredLayoutManager);

            // Each change to Taxas builds a new adapter over the current list and swaps it into
            // the RecyclerView, replacing the old adapter.
            bindings.Add(this.SetBinding(() => ViewModel.Taxas).WhenSourceChanges(() => {
                Log.Debug(Tag, "binding for MatchingChildren list changing");
                adapter = new TaxaListAdapter(ViewModel.Taxas, itemClicked);
                recyclerView.SwapAdapter(adapter, false);
            }));
        }

        /// <summary>
        /// Detaching comes before base.OnDestroyView, so binding callbacks stop touching
        /// recyclerView and mProgressBar once the view goes away.
        /// </summary>
        public override void OnDestroyView() {
            foreach (var binding in bindings) {
                binding.Detach();
            }
            bindings.Clear();
            base.OnDestroyView();
        }

        /// <summary>
        /// Nothing happens for a null taxon or once the activity has been collected. The analytics
        /// event is sent only after the listener has been told.
        /// </summary>
        protected void itemClicked(Taxa taxa, ActionType actionType) {
            if (taxa != null) {
                if (weakListenerRefernce.IsAlive) {
                    (weakListenerRefernce.Target as IBrowseTaxonListener).OnTaxaSelected(taxa, ViewType.TaxaList);
                    LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryBrowse, Strings.AnalyticsActionTaxaSelected, Strings.LabelForTaxaTeamSelected(taxa.Title, taxa.Id));
                }
            }
        }
        #endregion


    }
}
