/*
 * Drives the settings screen: it finds the row and label views, fills the labels from the shared
 * SettingsViewModel whenever its data-changed observable reports true, and routes row taps.
 * Privacy, video quality and content update go to the host through
 * IOnSettingsItemSelectedListener, which is held as a weak reference and checked with IsAlive
 * before each use. Account details, video quality, contact and content update share one handler
 * that first checks CanConnectToAPI and shows an alert when offline. Logout always logs an event;
 * when offline it asks for confirmation before logging out. Analytics events go through
 * LogManager.Shared, and the null-conditional calls skip them when it is null.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Lorlatro.Common.Interfaces;

using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Adapters;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using System.Reactive.Linq;
using System.Threading;

namespace SurgeonApp.Droid.Fragments
{
    public class SettingsFragment : BaseFragment
    {
        public SurgeonApp.Common.ViewModels.SettingsViewModel ViewModel { get; private set; }
        public override string TAG => "SettingsFragment";
        /// <summary>
        /// The empty setter means the analytics key cannot be changed from outside.
        /// </summary>
        public override string AnalyticsKey { get => SurgeonApp.Common.Constants.Strings.AnalyticsScreenSettings; set { } }
        /// <summary>
        /// This depends on ViewModel, which is set only in OnCreate.
        /// </summary>
        public override string NavigationTitle { get => ViewModel.NavigationTitle; }

        private TextView
            accountDetailsButton,
            videoQualityButton,
            contentUpdateButton,
            contactButton,
            privacyButton,
            appVersionTextView,
            contactTextView,
            contentUpdateTextView,
            videoQualityTextView,
            accountDetailsTextView;
        /// <summary>
        /// Logout has its own handler, OnLogOutClicked, instead of the shared connectivity handler.
        /// </summary>
        private TextView logoutButton;

        WeakReference weakReferenceListener;

        public static SettingsFragment NewInstance()
        {
            var frag = new SettingsFragment
            {
                Arguments = new Bundle()
            };
            return frag;
        }

        /// <summary>
        /// The finalizer runs at collection time on the finalizer thread. The null check covers an
        /// instance whose OnCreate never ran.
        /// </summary>
        ~SettingsFragment()
        {
            ViewModel?.RemoveEventHandlers();
        }

        #region Lifecycle
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // Hosts that lack the listener interface are rejected at attach time.
            if (context is IOnSettingsItemSelectedListener)
            {
                weakReferenceListener = new WeakReference(context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IOnSettingsItemSelectedListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            RetainInstance = true;

            HasOptionsMenu = true;

            ViewModel = ViewModelLocator.Shared.Settings;
            // Because the instance is retained, Init runs once per fragment instance and not on
            // every activity recreation.
            ViewModel.Init();
        }

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate(Resource.Layout.SettingsFragment, container, false);
		}

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            accountDetailsButton = view.FindViewById<TextView>(Resource.Id.fragment_settings_click_account_details);
            contactButton = view.FindViewById<TextView>(Resource.Id.fragment_settings_click_contact);
            contentUpdateButton = view.FindViewById<TextView>(Resource.Id.fragment_settings_click_update_content);
            logoutButton = view.FindViewById<TextView>(Resource.Id.fragment_settings_button_logout);
            privacyButton = view.FindViewById<TextView>(Resource.Id.fragment_settings_click_privacy);
            videoQualityButton = view.FindViewById<TextView>(Resource.Id.fragment_settings_click_video_quality);

            accountDetailsTextView = view.FindViewById<TextView>(Resource.Id.fragment_settings_account_details);
            appVersionTextView = view.FindViewById<TextView>(Resource.Id.fragment_settings_app_version);
            contactTextView = view.FindViewById<TextView>(Resource.Id.fragment_settings_contact);
            contentUpdateTextView = view.FindViewById<TextView>(Resource.Id.fragment_settings_content_update);
            videoQualityTextView = view.FindViewById<TextView>(Resource.Id.fragment_settings_video_quality);

            // Passing flag 0 asks the package manager for only the basic package info, which
            // includes VersionName.
            appVersionTextView.Text = Activity.ApplicationContext.PackageManager.GetPackageInfo(Activity.ApplicationContext.PackageName, 0).VersionName;

			// ObserveOn captures the context current while OnViewCreated runs, so the label
			// updates run back on that thread. The Where filter drops false notifications, so the
			// four labels are only rewritten when the observable emits true. The subscription goes
			// into the inherited disposibleBag.
			this.disposibleBag.Add(ViewModel.DataChangedObservable().ObserveOn(SynchronizationContext.Current).Where((updated) => updated).Subscribe((updated) =>
			{
				accountDetailsTextView.Text = ViewModel.AccountDetailsText;
				videoQualityTextView.Text = ViewModel.CurrentVideoQuality.Name;
				contactTextView.Text = ViewModel.ContactEmail;
				contentUpdateTextView.Text = ViewModel.ContentBuildDateString;
			}));

            // All four rows share one handler, which tells them apart by comparing the sender
            // reference with these fields.
            accountDetailsButton.Click += ConnectivityRequiredButton_Click;
            videoQualityButton.Click += ConnectivityRequiredButton_Click;
            contactButton.Click += ConnectivityRequiredButton_Click;
            contentUpdateButton.Click += ConnectivityRequiredButton_Click;
            // Privacy skips the connectivity check. If the host has been collected, the tap does
            // nothing and no event is logged.
            privacyButton.Click += (sender, e) =>
            {
                if (weakReferenceListener.IsAlive)
                {
                    (weakReferenceListener.Target as IOnSettingsItemSelectedListener).OnShowPrivacySelected();
                    LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategorySettings,
                                                 Common.Constants.Strings.AnalyticsActionPrivacy);
                }
            };

            logoutButton.Click += OnLogOutClicked;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }
        #endregion

        /// <summary>
        /// The event is sent and Dispatch is called before the connectivity check, so a logout
        /// attempt is recorded even if the offline dialog is then cancelled.
        /// </summary>
        void OnLogOutClicked(object sender, EventArgs e)
        {
            LogManager.Shared?.SendEvent(SurgeonApp.Common.Constants.Strings.AnalyticsCategorySettings,
                                             SurgeonApp.Common.Constants.Strings.AnalyticsActionLogOut);
            LogManager.Shared?.Dispatch();
            // When online, logout happens at once. When offline, a confirmation dialog appears,
            // and pressing OK still logs out.
            if (ViewModel.CanConnectToAPI())
            {
                Logout();
            }
            else
            {
                // The dialog callback holds the fragment weakly, so a collected fragment turns OK
                // into a no-op.
                WeakReference _weak = new WeakReference(this);
                var i = new OKCancelDialogFragment();
                i.SetTitle(Resources.GetText(Resource.String.alert_popup_title_logout));
                i.SetMessage(Resources.GetText(Resource.String.settings_network_connection_required_lb_logout_alert_text));
                i.SetOKTitle(Resources.GetText(Resource.String.alert_button_title_ok));
                i.SelectedOK += (sender2, e2) =>
                {
                    if (_weak.IsAlive)
                    {
                        var f = _weak.Target as SettingsFragment;
                        f.Logout();
                    }
                };
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                i.Show(ft, "LOGOUT");
            }
        }

        /// <summary>
        /// Logout is delegated entirely to the host's OnLogout. Nothing happens when the host
        /// reference is no longer alive.
        /// </summary>
        private void Logout()
        {
            if (weakReferenceListener.IsAlive)
            {
                (weakReferenceListener.Target as IOnSettingsItemSelectedListener).OnLogout();
            }
        }

        /// <summary>
        /// The connectivity check comes first, so no row acts while offline. For example, tapping
        /// video quality while online calls the host's OnShowVideoQualitySelected and logs the
        /// selection.
        /// </summary>
        void ConnectivityRequiredButton_Click(object sender, EventArgs e)
        {
            if (!ViewModel.CanConnectToAPI())
            {
                var alert = new OKDialogFragment();
                alert.SetMessage(Resources.GetText(Resource.String.settings_network_connection_required_sc_Message));
                alert.SetTitle(Resources.GetText(Resource.String.settings_network_connection_required_sc_Title));
                // The string is the fragment tag under which this alert dialog is shown.
                alert.Show(Activity.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.SETTINGS_CONNECTION_REQUIRED");
            }
            else if (sender == videoQualityButton)
            {
                if (weakReferenceListener.IsAlive)
                {
                    (weakReferenceListener.Target as IOnSettingsItemSelectedListener).OnShowVideoQualitySelected();
                    LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategorySettings,
                                                 Common.Constants.Strings.AnalyticsActionVideoQualitySelected);
                }
            }
            else if (sender == accountDetailsButton)
            {
                // Account editing needs confirmation, and EditDetailsCommand runs with a null
                // parameter only when OK is chosen.
                var f = new OKCancelDialogFragment();
                f.SetMessage(Resources.GetText(Resource.String.settings_edit_account_details_alert_text_edit));
                f.SelectedOK += (sender2, e2) =>
                {
                    ViewModel.EditDetailsCommand.Execute(null);
                    LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategorySettings,
                                                 Common.Constants.Strings.AnalyticsActionEditAccountDetails);
                };
                var ft = Activity.SupportFragmentManager.BeginTransaction();
                f.Show(ft, "com.lorlatro.surgeonapp.EDIT_ACCOUNT");
            }
            else if (sender == contactButton)
            {
                // Contact needs no host: the view model's command handles it directly.
                ViewModel.ContactCommand.Execute(null);
                LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategorySettings,
                                             Common.Constants.Strings.AnalyticsActionContact);
            }
            else if (sender == contentUpdateButton && weakReferenceListener.IsAlive)
            {
                (weakReferenceListener.Target as IOnSettingsItemSelectedListener).OnUpdateAppContentSelected();
                LogManager.Shared?.SendEvent(Common.Constants.Strings.AnalyticsCategorySettings,
                                             Common.Constants.Strings.AnalyticsActionContentUpdateSelected);
            }
            else
            {
                // Reached by any sender that matches none of the fields above.
                Toast.MakeText(Activity, Resources.GetText(Resource.String.UNKNOWN), ToastLength.Long).Show();
            }
        }
    }
}
