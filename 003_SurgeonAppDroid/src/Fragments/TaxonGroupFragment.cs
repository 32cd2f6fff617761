/*
 * Shows one specialty's taxon groups as tabbed pages in a ViewPager. NewInstance stores the Taxa
 * as JSON in the arguments, and OnCreate loads it into the shared TaxonGroupViewModel. MvvmLight
 * bindings show the progress bar while IsBusy and rebuild the pager adapter whenever
 * TaxonGroupSets changes. OnDestroyView detaches those bindings. The fragment serves as the
 * navigation listener for its pages, forwards group selections to the host through a weak
 * reference, and logs page and group selections to analytics.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;

using GalaSoft.MvvmLight.Helpers;

using MvvmHelpers;

using Newtonsoft.Json;

using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Models;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Fragments
{
    public class TaxonGroupFragment : BaseFragment, ViewPager.IOnPageChangeListener, ITaxonGroupNavigationListener
    {
        public TaxonGroupViewModel ViewModel { get; private set; }

        public override string NavigationTitle => ViewModel.NavigationTitle;

        ViewPager viewPager;
        TaxonGroupsPagerAdapter adapter;
        TabLayout tabLayout;

        WeakReference weakListenerRefernce;

        /// <summary>
        /// Keeps every binding made in OnViewCreated so that OnDestroyView can detach them
        /// together.
        /// </summary>
        protected readonly List<Binding> bindings = new List<Binding>();

        public override string TAG => "TaxonGroupFragment";
        public override string AnalyticsKey { get => SurgeonApp.Common.Constants.Strings.AnalyticsScreenTaxonGroupList; set { } }

        public static TaxonGroupFragment NewInstance(Taxa specialty)
        {
            var f = new TaxonGroupFragment
            {
                Arguments = new Bundle()
            };
            // The Taxa goes into the Bundle as a JSON string, and OnCreate deserializes it back
            // under the same key.
            f.Arguments.PutString(Constant.ARG_TAXA, JsonConvert.SerializeObject(specialty));
            return f;
        }

        ~TaxonGroupFragment()
        {
            ViewModel?.RemoveEventHandlers();
        }

        #region Lifecycle
        public override void OnAttach(Android.Content.Context context)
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
            RetainInstance = true;
            HasOptionsMenu = true;

            ViewModel = ViewModelLocator.Shared.TaxonGroup;

            // Without Arguments, the shared view model keeps whatever Specialty and Title it
            // already had.
            if (Arguments != null)
            {
                ViewModel.Specialty = JsonConvert.DeserializeObject<Taxa>(Arguments.GetString(Constant.ARG_TAXA));
                ViewModel.Title = ViewModel.Specialty.Title;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.TaxonGroupFragment, container, false);
        }

        /// <summary>
        /// The passed convertView is reused when present; otherwise the platform's single-text list
        /// item is inflated without a parent. Either way, its text is set to the category title.
        /// </summary>
        View UpdateTemplate(int position, MenuNavigationCategory category, View convertView)
        {
            if (convertView == null)
            {
                convertView = Activity.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem1, null);
            }
            convertView.FindViewById<TextView>(Android.Resource.Id.Text1).Text = category.Title;
            return convertView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.fragment_activity_list_progress);
            // Invisible keeps the progress bar's layout space when it is hidden, whereas Gone
            // would drop it.
            bindings.Add(this.SetBinding(() => ViewModel.IsBusy).WhenSourceChanges(() =>
            {
                if (ViewModel.IsBusy)
                {
                    mProgressBar.Visibility = ViewStates.Visible;
                }
                else
                {
                    mProgressBar.Visibility = ViewStates.Invisible;
                }
            }));

            tabLayout = view.FindViewById<TabLayout>(Resource.Id.fragment_taxon_group_tabs);

            viewPager = view.FindViewById<ViewPager>(Resource.Id.fragment_taxon_group_view_pager);
            viewPager.AddOnPageChangeListener(this);

            // Each change builds a new adapter on ChildFragmentManager, so the pages are child
            // fragments, and passes this fragment as their listener. SetupWithViewPager then
            // rebuilds the tabs from that adapter.
            bindings.Add(this.SetBinding(() => ViewModel.TaxonGroupSets).WhenSourceChanges(() =>
            {
                Log.Debug(Tag, "binding for taxon groups changing");
                adapter = new TaxonGroupsPagerAdapter(ChildFragmentManager, ViewModel.Title, ViewModel.TaxonGroupSets, ViewModel.Specialty, this);
                viewPager.Adapter = adapter;
                tabLayout.SetupWithViewPager(viewPager);
            }));
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // This expects the binding above to have created the adapter already. A count of 1
            // removes the tab strip, while 2 or more keeps the tabs visible.
            if (adapter.Count == 1)
            {
                tabLayout.Visibility = ViewStates.Gone;
            }
        }

        public override void OnDestroyView()
        {
            // Detaching stops binding callbacks from reaching views that are being destroyed.
            bindings.ForEach((b) =>
            {
                b.Detach();
            });

            base.OnDestroyView();
        }
        #endregion

		#region Pager
		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
		}

		public void OnPageScrollStateChanged(int state)
		{
		}

		/// <summary>
		/// Page 0 is logged as a procedure selection and any other page as a product selection,
		/// labelled with the specialty's title and id.
		/// </summary>
		public void OnPageSelected(int position)
		{
			LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryBrowse,
											position == 0 ? "Procedure_Selected" : "Product_Selected", 
											$"Title:{ViewModel.Specialty.Title}, Id:{ViewModel.Specialty.Id}");
		}
        #endregion

        /// <summary>
        /// Pages call this, and the call is forwarded with ViewModel.Specialty rather than the
        /// specialty argument. It is a no-op once the host is collected.
        /// </summary>
        public void OnTaxonGroupSelected(TaxonGroup taxonGroup, Taxa specialty, ViewType viewType = ViewType.Grid)
        {
            if (weakListenerRefernce.IsAlive)
            {
                (weakListenerRefernce.Target as ITaxonGroupNavigationListener).OnTaxonGroupSelected(taxonGroup, ViewModel.Specialty, viewType);
                LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategoryBrowse,
                                                 Common.Constants.Strings.AnalyticsActionTaxaGroupSelected,
                                                 Common.Constants.Strings.LabelForTaxaGroupSelected(ViewModel.Specialty.Title, ViewModel.Specialty.Id, taxonGroup.Label, taxonGroup.Id));
            }
        }
    }
}
