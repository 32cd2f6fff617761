/*
 * Generic base for list screens that pair an adapter A over items T with a view model VM.
 * OnCreateView inflates the subclass layout and finds the shared widgets. OnViewCreated then runs
 * InitAdapter, InitViewModel, SetupUI and InitState in that order, so InitViewModel must set
 * ViewModel before SetupUI subscribes to its busy, empty, error, item and message streams. Those
 * subscriptions drive the progress bar, the empty-state text and the message bar, and pass
 * non-empty item lists to RefreshAdapter. Subscriptions are disposed in OnDestroyView, and the
 * adapter's event handlers are removed on detach.
 */
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using static SurgeonApp.Common.Constants.Strings;

namespace SurgeonApp.Droid.Fragments
{
    public abstract class BaseListFragment<A,T, VM> : BaseFragment where A : BaseListAdapter<T> where T : Lorlatro.Common.Interfaces.IItem where VM : BaseListViewModel<T> {

		protected WeakReference weakListenerReference;
		protected ImageView mDismissMessageButton;

		protected abstract int LayoutResource { get; }

		protected abstract void InitAdapter();
		protected abstract void InitViewModel();
		protected abstract void RefreshAdapter ( IList<T> items );


		private A _adapter;
		protected VM ViewModel { get; set; }
		
		/// <summary>
		/// Writes the field directly and bypasses the adapter setter, so no RemoveEventHandlers
		/// call happens here.
		/// </summary>
		~BaseListFragment () {
			_adapter = default ( A );
		}

		/// <summary>
		/// Reads ViewModel, so it only works after InitViewModel has run in OnViewCreated.
		/// </summary>
		public override string NavigationTitle {
			get {
				return ViewModel.NavigationTitle;
			}
		}

		protected A adapter {
			get {
				return _adapter;
			}
			// Assigning null while an adapter is held removes that adapter's handlers and drops
			// it. Any other assignment stores the value and adds handlers to it when it is
			// non-null. For example, setting a new adapter B over an existing A adds handlers to B
			// without removing those of A.
			set {
                if ( value == null && !EqualityComparer<A>.Default.Equals ( _adapter, default ( A ) ) ) {
                    _adapter?.RemoveEventHandlers ();
					_adapter = value;
				}
				else {
					_adapter = value;
					_adapter?.AddEventHandlers ();
				}
			}
		}

		public override void OnCreate ( Bundle savedInstanceState ) {
			base.OnCreate ( savedInstanceState );
            LogManager.Shared?.OpenScreen ( AnalyticsKey );
			// The retained instance survives configuration changes, so OnCreate is not repeated
			// when the view is recreated.
			RetainInstance = true;
		}

		public override View OnCreateView ( LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState ) {
			View view = inflater.Inflate ( LayoutResource, container, false );
			mMessageGroup = view.FindViewById<LinearLayout> ( Resource.Id.message_group );
			mMessageTextView = view.FindViewById<TextView> ( Resource.Id.message_text_view );
			mDismissMessageButton = view.FindViewById<ImageView> ( Resource.Id.dismiss_message_button );
			mProgressBar = view.FindViewById<ProgressBar> ( Resource.Id.progressBar_loading );
			mNoResultsTextView = view.FindViewById<TextView> ( Resource.Id.no_results_text_view );
			mAssetRecyclerView = view.FindViewById<RecyclerView> ( Resource.Id.recyclerView_list );
			// The layout manager is set only when the inflated layout contains the list view.
			mAssetRecyclerView?.SetLayoutManager ( new LinearLayoutManager ( Context ) );
			mNoResultsTextView = view.FindViewById<TextView> ( Resource.Id.no_results_text_view );
			mNoResultsTextView.Visibility = ViewStates.Gone;

			return view;
		}

		public override void OnViewCreated ( View view, Bundle savedInstanceState ) {
			base.OnViewCreated ( view, savedInstanceState );
			InitAdapter ();
			InitViewModel ();
			SetupUI ( view );
			// InitState comes last, after SetupUI has subscribed to the view model's streams.
			InitState ( savedInstanceState );
		}

		public override void OnResume () {
			base.OnResume ();

			if ( Activity is AppCompatActivity app ) {
				app.SupportActionBar.Title = NavigationTitle;
			}

			HockeyApp.Android.Tracking.StartUsage ( Activity );
		}

		public override void OnDetach () {
			base.OnDetach ();
			// Goes through the adapter setter, so the current adapter's event handlers are removed
			// before it is dropped.
			adapter = default ( A );
		}

		public override void OnPause () {
			base.OnPause ();

			HockeyApp.Android.Tracking.StopUsage ( Activity );
		}

        public override void OnDestroyView () {
            // Disposing the subscriptions before the base tears down the view stops callbacks from
            // reaching views that are being destroyed.
            disposibleBag.Clear ();
            base.OnDestroyView ();
        }

        public override void OnDestroy () {
            base.OnDestroy ();

            LogManager.Shared?.CloseScreen ( AnalyticsKey );
        }

		protected virtual void SetupUI ( View view ) {

			// The options menu is requested only when the view model supports at least one of
			// filter, search or share.
			HasOptionsMenu = ViewModel.SupportsFilter || ViewModel.SupportsSearch || ViewModel.SupportsShare;

			if ( mDismissMessageButton != null ) {
				mDismissMessageButton.Click += ( sender, e ) => {
					HideMessage ();
				};
			}
			// Each subscription goes into the disposable bag, which is cleared in
			// OnDestroyView. Updates are marshalled to the context current here, which is the UI
			// thread during OnViewCreated.
			disposibleBag.Add ( ViewModel.IsListEmptyObservable ()
	   .ObserveOn ( SynchronizationContext.Current )
	   .Subscribe ( isEmpty => {
		   OnListEmptyListener ( isEmpty );
	   } ) );
			disposibleBag.Add ( ViewModel.IsBusyObservable ()
			   .ObserveOn ( SynchronizationContext.Current )
			   .Subscribe ( isBusy => {
				   OnProgressChangedListener ( isBusy );
			   } ) );
			disposibleBag.Add ( ViewModel.ApiErrorObservable ()
							 .ObserveOn ( SynchronizationContext.Current )
							 .Subscribe ( message => {
								 // The text shown comes from ViewModel.ApiError.Message. The
								 // emitted string only decides between that text and an empty one.
								 if ( !string.IsNullOrEmpty ( message ) ) {
									 mNoResultsTextView.Text = ViewModel.ApiError.Message;
								 }
								 else {
									 mNoResultsTextView.Text = string.Empty;
								 }
							 } ) );

			disposibleBag.Add ( ViewModel.ItemsObservable ()
		   .ObserveOn ( SynchronizationContext.Current )
		   .Where ( list => list?.Any () == true )
		   .Subscribe ( list => {
			   RefreshAdapter ( list );
		   } ) );
			disposibleBag.Add ( ViewModel.MessageObservable ()
				.ObserveOn ( SynchronizationContext.Current )
				.Subscribe ( message => {
					if ( !string.IsNullOrEmpty ( message ) ) {
						ShowMessage ( message );
					}
					else {
						HideMessage ();
					}
				} ) );
			// Hook for subclasses to do extra view setup, called after every subscription is in
			// place.
			InitUI ( view );
		}

		protected virtual void InitUI ( View view ) {
		}

		protected virtual void InitState ( Bundle savedInstanceState ) {
			// A null bundle means a fresh start, so data is fetched. Otherwise the view model's
			// current Items are shown without fetching again.
			if ( savedInstanceState == null ) {
				ViewModel.RefreshData ();
			}
			else {
				RefreshAdapter ( ViewModel.Items );
			}
		}

		#region UI Methods

		/// <summary>
		/// Called with no argument, it sets the view model title to an empty string.
		/// </summary>
		private void setTitle ( string title = "" ) {
			ViewModel.Title = title;
		}

		/// <summary>
		/// Shows either the no-results text or the list, never both at once.
		/// </summary>
		protected virtual void OnListEmptyListener ( bool isListEmpty ) {
			mNoResultsTextView.Text = ViewModel.NoResultsText;
			mNoResultsTextView.Visibility = isListEmpty ? ViewStates.Visible : ViewStates.Gone;
			mAssetRecyclerView.Visibility = isListEmpty ? ViewStates.Gone : ViewStates.Visible;
		}

		protected void OnProgressChangedListener ( bool isRunning ) {
			if ( mProgressBar != null ) {
				// Uses Invisible rather than Gone, so the bar keeps its layout space while hidden.
				mProgressBar.Visibility = isRunning ? ViewStates.Visible : ViewStates.Invisible;
			}
		}


		#endregion

	}
}
