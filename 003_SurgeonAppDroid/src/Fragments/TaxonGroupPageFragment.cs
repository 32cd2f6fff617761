/*
 * Shows the taxon groups of one specialty in a list and passes a tapped group up to the host
 * activity. NewInstance packs the title, specialty and groups into the argument bundle as JSON,
 * and OnCreate unpacks them. OnCreateView binds Items so that the recycler gets a new
 * TaxonGroupListAdapter whenever that binding fires. The fragment acts as the adapter's selection
 * listener: it logs the choice and forwards it to the host, which OnAttach requires to implement
 * ITaxonGroupNavigationListener.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using GalaSoft.MvvmLight.Helpers;
using Newtonsoft.Json;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using _Android = Android;
using _System = System;

namespace SurgeonApp.Droid.Fragments
{
    public class TaxonGroupPageFragment : BaseFragment, ITaxonGroupNavigationListener
    {
        WeakReference weakListenerRefernce;
        /// <summary>
        /// Holds the bindings created in OnCreateView, so they stay referenced for as long as the
        /// fragment is.
        /// </summary>
        protected readonly List<Binding> bindings = new List<Binding>();

        LinearLayoutManager layoutManager;
        RecyclerView recyclerView;
        TaxonGroupListAdapter adapter;

        public List<TaxonGroup> Items
        {
            get { return items; }
            set
            {
                // Assigning the same list reference is ignored; a different list replaces the
                // field.
                if (items == value)
                {
                    return;
                }

                items = value;
            }
        }

        /// <summary>
        /// Never reassigned in this class, so every selection is forwarded to the host as Browse.
        /// </summary>
        private ViewType viewType = ViewType.Browse;

        Taxa taxa;

        private string title;

        EventHandler filtersChangedEventHandler;

        List<TaxonGroup> items = new List<TaxonGroup>();

        public override string NavigationTitle => title;

        public override string AnalyticsKey { get => Strings.AnalyticsScreenTaxonGroupList; set { } }

        public override string TAG => "TaxonGroupSectionFragment";

        public static TaxonGroupPageFragment NewInstance(string fragmentTitle, List<TaxonGroup> taxonGroups, Taxa specialty)
        {
            var taxonGroupFragment = new TaxonGroupPageFragment();
            Bundle args = new Bundle();
            args.PutString(Constant.ARG_TITLE, fragmentTitle);
            // Both objects go into the bundle as JSON strings that OnCreate deserializes, so the
            // data travels with Arguments rather than with instance fields.
            args.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(specialty));
            args.PutString(Constant.ARG_TAXON_GROUP, JsonConvert.SerializeObject(taxonGroups));

            taxonGroupFragment.Arguments = args;

            return taxonGroupFragment;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            if (context is ITaxonGroupNavigationListener)
            {
                weakListenerRefernce = new WeakReference(context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement ITaxonGroupNavigationListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Without arguments, title stays null, items stays the empty list and taxa stays null.
            if (this.Arguments != null)
            {
                this.title = this.Arguments.GetString(Constant.ARG_TITLE);
                this.items = JsonConvert.DeserializeObject<List<TaxonGroup>>(this.Arguments.GetString(Constant.ARG_TAXON_GROUP));
                this.taxa = JsonConvert.DeserializeObject<Taxa>(this.Arguments.GetString(Constant.ARG_TAXA));
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_taxongroups, container, false);

            layoutManager = new LinearLayoutManager(this.Activity);

            recyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.fragment_taxonGroup_recyclerview);
            recyclerView.HasFixedSize = true;
            recyclerView.SetLayoutManager(layoutManager);

            // Each time the binding fires for Items, a fresh adapter is built from the current
            // Items and taxa and swapped into the recycler.
            this.bindings.Add(
                this.SetBinding(() => this.Items).
                    WhenSourceChanges(() =>
                    {
                        adapter = new TaxonGroupListAdapter(this.Items, this.taxa, this);
                        recyclerView.SetAdapter(adapter);
                    })
            );

            return rootView;
        }

        /// <summary>
        /// Called by the adapter when a row is tapped. The log label reads the specialty's and
        /// group's titles and ids, so neither may be null. The host receives the fragment's
        /// viewType field rather than the viewType argument.
        /// </summary>
        public void OnTaxonGroupSelected(TaxonGroup taxonGroup, Taxa specialty, ViewType viewType = ViewType.Browse)
        {
            if (weakListenerRefernce.IsAlive)
            {
                LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryBrowse, Strings.AnalyticsActionTaxaGroupSelected, Strings.LabelForTaxaGroupSelected(specialty.Title, specialty.Id, taxonGroup.Label, taxonGroup.Id));

                (weakListenerRefernce.Target as ITaxonGroupNavigationListener).OnTaxonGroupSelected(taxonGroup, specialty, this.viewType);
            }
        }
    }
}
