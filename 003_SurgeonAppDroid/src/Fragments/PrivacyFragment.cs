/*
 * Shows a toggle for usage tracking and keeps it in step with the shared privacy view model's
 * AllowTracking flag. Checked changes on the button write to the view model, and a binding writes
 * view model changes back to the button. A click also sends an analytics event with the new
 * setting. Bindings are detached when the fragment is destroyed.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using System.Collections.Generic;
using static GalaSoft.MvvmLight.Helpers.Extensions;
using static SurgeonApp.Common.Constants.Strings;
using static SurgeonApp.Droid.ViewModels.ViewModelLocator;

namespace SurgeonApp.Droid.Fragments
{
    public class PrivacyFragment : BaseFragment
    {
		#region Binding

		protected readonly List<Binding> bindings = new List<Binding>();

		#endregion Binding

		#region UI Elements

		private ToggleButton button;

		#endregion UI Elements

		#region View Models

		public PrivacyViewModel ViewModel {
            get;
            private set;
        }

        #endregion View Models

        public override string NavigationTitle {
			get {
				return ViewModel.NavigationTitle;
			}
		}

		public override string TAG {
			get { return "PrivacyFragment"; }
		}

        public override string AnalyticsKey {
            get {
                return AnalyticsScreenPrivacy;
            }

            set {

            }
        }

        public static PrivacyFragment NewInstance () {
			PrivacyFragment f = new PrivacyFragment {
				Arguments = new Bundle ()
			};
			return f;
		}

		public override void OnCreate ( Bundle savedInstanceState ) {
			base.OnCreate ( savedInstanceState );

			RetainInstance = true;
			// The instance comes from the shared locator, so other screens see the same
			// AllowTracking value.
			ViewModel = Shared.Privacy;

		}

	    public override View OnCreateView ( Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState ) {
			return inflater.Inflate ( Resource.Layout.fragment_privacy, container, false );
	    }

        public override void OnViewCreated ( View view, Bundle savedInstanceState ) {
			base.OnViewCreated ( view, savedInstanceState );

            button = Activity.FindViewById<ToggleButton>(Resource.Id.button1);
            // The initial state is copied before any handler is attached, so this assignment does
            // not write back to the view model.
            button.Checked = ViewModel.AllowTracking;
			button.CheckedChange += (o, e) => { ViewModel.AllowTracking = e.IsChecked; };
			
            // Keeps the button in step when AllowTracking is changed from somewhere other than
            // this button.
            bindings.Add ( this.SetBinding ( () => ViewModel.AllowTracking ).WhenSourceChanges(() => {
                button.Checked = ViewModel.AllowTracking;
            }) );

			// The toggle event is sent and dispatched before AllowTracking is assigned from the
			// click.
			button.Click += (o, e) => {
				bool isOn = button.Checked;

				LogManager.Shared?.SendEvent(AnalyticsCategoryPrivacy, AnalyticsActionUsageTrackingToggled, LabelForToggleValue("Usage_Tracking", isOn));
				LogManager.Shared?.Dispatch();
				ViewModel.AllowTracking = isOn;
			};
        }

        public override void OnDestroy () {
			bindings.ForEach ( b => { b.Detach (); } );
	        base.OnDestroy ();
	    }

	}
}
