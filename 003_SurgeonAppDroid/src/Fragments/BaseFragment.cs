/*
 * Shared base for the app's fragments. It reports screen open and close to the analytics log
 * manager in OnCreate and OnDestroy, and starts and stops HockeyApp usage tracking in OnResume and
 * OnPause. It also sets the action bar title from the subclass's NavigationTitle. Subclasses
 * supply TAG, AnalyticsKey and NavigationTitle, and may assign the message, progress and list view
 * fields, which the helpers here check for null before use. Rx subscriptions added to the shared
 * disposable bag are disposed when the fragment is destroyed.
 */
using System;
using Android.Support.V7.App;
using Android.Support.V4.App;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Common.Managers;
using HockeyApp.Android;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Helpers;
using ModernHttpClient;

using Android.Widget;
using Android.OS;
using Android.Text;
using Android.Views;
using SurgeonApp.Droid.Helpers;
using IDialogInterface = Android.Content.IDialogInterface;
using DialogInterfaceOnDismissListener = Android.Content.IDialogInterfaceOnDismissListener;
using static SurgeonApp.Common.Constants.Strings;
using System.Threading;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Android.Support.V7.Widget;
using System.Reactive.Disposables;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;

namespace SurgeonApp.Droid.Fragments
{
    public abstract class BaseFragment : Fragment, ITag , IAnalyticsScreen , IFragmentTitleProvider
	{
        protected ViewType ViewType;

        public ProgressBar mProgressBar;
        protected TextView mMessageTextView;
        protected LinearLayout mMessageGroup;
		protected CancellationTokenSource tokenSource;
        protected RecyclerView mAssetRecyclerView;
        protected TextView mNoResultsTextView;
        /// <summary>
        /// CompositeDisposable.Clear disposes every subscription added here and empties the bag,
        /// which stays usable for new additions.
        /// </summary>
        protected CompositeDisposable disposibleBag = new CompositeDisposable();


        private IDevice device;

		#region Abstract

		public abstract string TAG { get; }
        public abstract string AnalyticsKey { get; set; }
        public abstract string NavigationTitle { get; }

        #endregion Abstract

        /// <summary>
        /// Created lazily on first access and reused for the rest of the fragment's lifetime.
        /// </summary>
        protected IDevice Device {
            get {
                if ( device == null ) {
                    device = new AndroidDevice ();
                }
                return device;
            }
        }

		#region LifeCycle
		public override void OnCreate ( Bundle savedInstanceState ) {
			base.OnCreate ( savedInstanceState );

			LogManager.Shared?.OpenScreen ( AnalyticsKey );
        }

		public override void OnResume () {
			base.OnResume ();

			// The title is skipped when the host is not an AppCompatActivity or NavigationTitle is
			// null or empty. Otherwise the markdown text is converted to formatted text for the
			// action bar.
			if ( Activity is AppCompatActivity app && !string.IsNullOrEmpty ( NavigationTitle ) ) {
                app.SupportActionBar.TitleFormatted = new SpannableString(NavigationTitle.GetFormattedTextFromMarkdown());
            }
			HockeyApp.Android.Tracking.StartUsage ( Activity );
		}

		public override void OnPause () {
			base.OnPause ();

			HockeyApp.Android.Tracking.StopUsage ( Activity );
		}

        public override void OnDestroy () {
            base.OnDestroy ();

            LogManager.Shared?.CloseScreen ( AnalyticsKey );
            disposibleBag.Clear();
        }

        #endregion LifeCycle

		#region UI Methods

		/// <summary>
		/// Cancels the previous source so work still watching its token stops, then installs a
		/// fresh one. On the first call there is nothing to cancel.
		/// </summary>
		protected void ResetToken() {
			if ( tokenSource != null ) {
				tokenSource.Cancel ();
			}
			tokenSource = new CancellationTokenSource ();
		}

		/// <summary>
		/// A null, empty or whitespace-only message is ignored, so any message already showing
		/// stays visible.
		/// </summary>
		protected void ShowMessage(string message) {
			if ( !string.IsNullOrWhiteSpace ( message ) ) {
				if ( mMessageTextView != null ) {
					mMessageTextView.Text = message;
				}

				if ( mMessageGroup != null ) {
					mMessageGroup.Visibility = ViewStates.Visible;
				}
			}
		}

		protected void HideMessage(){
			if ( mMessageTextView != null ) {
				mMessageTextView.Text = string.Empty;
			}

			if ( mMessageGroup != null ) {
				mMessageGroup.Visibility = ViewStates.Gone;
			}
		}

		protected void DisplayRequiredConnectionMessage(Action f )
		{
			// The callback runs only when the user picks OK; cancelling the dialog does nothing
			// further.
			OKCancelDialogFragment dialogWindow = new OKCancelDialogFragment(0);
			dialogWindow.SetMessage(Resources.GetString(Resource.String.internet_connection_required_message));
			dialogWindow.SetTitle(Resources.GetString(Resource.String.internet_connection_required_title));
			dialogWindow.Show(FragmentManager, "com.lorlatro.surgeonapp.CONNECTION_REQUIRED");
			dialogWindow.SelectedOK += delegate { f ();};

		}



		#endregion UI Methods
	}
}
