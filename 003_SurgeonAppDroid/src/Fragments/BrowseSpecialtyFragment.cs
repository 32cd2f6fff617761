/*
 * Shows the shared list of specialties in a staggered grid and passes a tapped specialty to the
 * host activity. OnAttach requires the host to implement ISpecialtyNavigationListener and keeps it
 * only through a weak reference. OnCreate takes the shared view model and starts a data refresh.
 * OnViewCreated binds the busy flag to the progress bar and rebuilds the adapter each time the
 * specialty list changes. Bindings are detached and cleared in OnDestroyView, so the next view
 * starts with a fresh set.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Util;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Common.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Managers;
using static SurgeonApp.Common.Constants.Strings;
using Lorlatro.Common.Interfaces;
using System;
using SurgeonApp.Droid.ViewModels;
using GalaSoft.MvvmLight.Helpers;
using static GalaSoft.MvvmLight.Helpers.Extensions;

namespace SurgeonApp.Droid.Fragments {
    public class BrowseSpecialtyFragment : BaseRecyclerViewFragment {
        /// <summary>
        /// Replaced with a new instance each time ViewModel.Specialties changes.
        /// </summary>
        SpecialtyListAdapter adapter;
        /// <summary>
        /// Held weakly so the fragment does not keep the host activity alive. SpecialtyClicked
        /// checks that the target is still alive before using it.
        /// </summary>
        WeakReference weakListenerRefernce;
        private RecyclerView recyclerView;

        protected readonly List<Binding> bindings = new List<Binding> ();

        public BrowseSpecialtyViewModel ViewModel {
            get;
            private set;
        }

        public override string TAG => "BrowseSpecialtyFragment";
        public override string AnalyticsKey { get => AnalyticsScreenSpecialtyList; set { } }

        public override string NavigationTitle {
            get {
                return ViewModel.NavigationTitle;
            }
        }

		public static BrowseSpecialtyFragment NewInstance () {
			BrowseSpecialtyFragment c = new BrowseSpecialtyFragment {
				Arguments = new Bundle ()
            };
			return c;
		}

        /// <summary>
        /// Runs on the finalizer thread and unhooks the view model's handlers unless it is still the
        /// shared instance. ViewModel is null if OnCreate never ran.
        /// </summary>
        ~BrowseSpecialtyFragment () {
            if ( ViewModel != null && !ReferenceEquals ( ViewModel , ViewModelLocator.Shared.BrowseSpecialty ) ) {
                ViewModel.RemoveEventHandlers ();
            }
        }

		#region LifeCycle

		public override void OnAttach ( Context context ) {

			base.OnAttach ( context );
            if ( context is ISpecialtyNavigationListener ) {
                weakListenerRefernce = new WeakReference ( context );
            } else {
                // Throwing here stops the fragment from attaching to a host that cannot receive
                // specialty selections.
                throw new System.NotSupportedException ( string.Format (
                "{0} must implement ISpecialtyNavigationListener" , context.ToString () ) );
            }

		}

        public override void OnCreate ( Bundle savedInstanceState ) {

            // Set to Assets here and later passed to the listener with each selection.
            ViewType = ViewType.Assets;
            base.OnCreate ( savedInstanceState );
            HasOptionsMenu = true;


            // The retained instance survives configuration changes, so OnCreate, and the refresh
            // below it, is not repeated when the view is rebuilt.
            RetainInstance = true;


            ViewModel = ViewModelLocator.Shared.BrowseSpecialty;
            ViewModel.RefreshData ();

        }

		public override View OnCreateView ( LayoutInflater inflater , ViewGroup container , Bundle savedInstanceState ) {

			return inflater.Inflate ( Resource.Layout.fragment_asset_list , container , false );
		}

		public override void OnViewCreated ( View view , Bundle savedInstanceState ) {
            base.OnViewCreated ( view , savedInstanceState );

            mProgressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar_loading);

            bindings.Add(this.SetBinding(() => ViewModel.IsBusy)
                .WhenSourceChanges(() => {
                if (ViewModel.IsBusy)
                {
                    // Visible while the view model reports work in progress.
                    mProgressBar.Visibility = ViewStates.Visible;
                }
                else
                {
                    // Invisible keeps the bar's space in the layout while it is hidden.
                    mProgressBar.Visibility = ViewStates.Invisible;
                }
            }));
            // Uses one column when isListView is set and two otherwise.
            staggeredLayoutManager = new StaggeredGridLayoutManager(isListView ? 1 : 2, StaggeredGridLayoutManager.Vertical);
            

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recyclerView_list);
            recyclerView.HasFixedSize = true;
			recyclerView.SetLayoutManager ( staggeredLayoutManager );

            bindings.Add(this.SetBinding(() => ViewModel.Specialties).WhenSourceChanges(() => {
                Log.Debug(Tag, "binding for asset list changing");
                // Builds a new adapter over the current list each time. Passing false to
                // SwapAdapter means the existing views are not all removed and recycled at the
                // swap.
                adapter = new SpecialtyListAdapter(ViewModel.Specialties, SpecialtyClicked);
                recyclerView.SwapAdapter(adapter, false);
            }));;

		}

		public override void OnDestroyView () {
			// Detaching and clearing here stops bindings from piling up when OnViewCreated adds
			// new ones for the next view.
			foreach ( var binding in bindings ) {
				binding.Detach ();
			}
			bindings.Clear ();
			base.OnDestroyView ();
		}


        protected void SpecialtyClicked(Taxa specialty, ActionType type) {
                // Does nothing once the host has been collected. Otherwise it notifies the
                // listener and sends an analytics event with the specialty's title and id.
                if (weakListenerRefernce.IsAlive) {
                    var listener = weakListenerRefernce.Target as ISpecialtyNavigationListener;
                    listener.OnSpecialtySelected(specialty, ViewType);
                    LogManager.Shared?.SendEvent(AnalyticsKey, AnalyticsActionTaxaTeamSelected, LabelForTaxaTeamSelected(specialty.Title, specialty.Id));
                }
		}

#endregion
    }
}
