/*
 * Acts as the welcome screen while no user is signed in and routes between login, terms
 * acceptance, content update and the main screen. On recreation its flags come from the saved
 * state; otherwise they come from the launching intent. Those flags decide at creation whether to
 * show the terms dialog, start a content update or show a message. Sign-in and create-account
 * clicks first check API connectivity. Login uses request code 5 and content update uses request
 * code 0, and OnActivityResult branches on those two codes.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using SupportV4 = Android.Support.V4.App;
using SupportV7 = Android.Support.V7.App;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Command;
using CommonServiceLocator;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Services;
using System.Linq;

namespace SurgeonApp.Droid.Activities
{
    [Activity(Name = "com.Lorlatro.SurgeonApp.UnAuthorizedActivity")]
    public class UnAuthorizedActivity : BaseActivity
    {
        /// <summary>
        /// These flags hold the routing choices read in OnCreate. createDatabase is also passed on
        /// to ContentUpdateActivity.
        /// </summary>
        string displayText = string.Empty;
        bool displayTermsDialog;
        bool startContentUpdateActivity;
        bool createDatabase;
        bool displayOkMessage;

        public UnAuthorizedViewModel ViewModel => ViewModelLocator.Shared.UnAuthorized;
        protected override int LayoutResource => Resource.Layout.activity_unauthorized;
        public override string AnalyticsKey => Strings.AnalyticsScreenWelcome;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A non-null bundle means the activity is being recreated, so saved values take
            // priority over the original intent extras.
            if (savedInstanceState != null)
            {
                createDatabase = savedInstanceState.GetBoolean(Strings.EXTRA_CREATE_DATABASE);
                displayTermsDialog = savedInstanceState.GetBoolean(Strings.EXTRA_DISPLAY_TERMS_DIALOG, false);
                startContentUpdateActivity = savedInstanceState.GetBoolean(Strings.EXTRA_START_CONTENT_UPDATE_ACTIVITY, false);
                displayText = savedInstanceState.GetString(Strings.EXTRA_DISPLAY_TEXT);
                displayOkMessage = savedInstanceState.GetBoolean(Strings.EXTRA_DISPLAY_TEXT_AS_OK_MESSAGE, false);
            }
            else
            {
                createDatabase = Intent.GetBooleanExtra(Strings.EXTRA_CREATE_DATABASE, false);
                displayTermsDialog = Intent.GetBooleanExtra(Strings.EXTRA_DISPLAY_TERMS_DIALOG, false);
                startContentUpdateActivity = Intent.GetBooleanExtra(Strings.EXTRA_START_CONTENT_UPDATE_ACTIVITY, false);
                displayText = Intent.GetStringExtra(Strings.EXTRA_DISPLAY_TEXT);
                displayOkMessage = Intent.GetBooleanExtra(Strings.EXTRA_DISPLAY_TEXT_AS_OK_MESSAGE, false);
            }

            // Only one action runs, in this priority: terms, then content update, then message. If
            // the intent asks for both terms and a content update, only the terms dialog appears.
            if (displayTermsDialog)
            {
                ShowTerms();
            }
            else if (startContentUpdateActivity)
            {
                StartContentUpdateActivity();
            }
            else if (displayOkMessage)
            {
                ShowOkMessage();
            }

            // This opening of the analytics screen is paired with CloseScreen in OnDestroy.
            ManagerBase<LogManager>.Shared.OpenScreen(AnalyticsKey);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Handlers are added on resume and removed on pause. Each resume cycle therefore
            // leaves exactly one subscription, and clicks are ignored while the activity is
            // paused.
            this.CreateAccountButton.Click += ConnectivityRequiredButton_Click;
            this.SignInButton.Click += ConnectivityRequiredButton_Click;
        }

        protected override void OnPause()
        {
            base.OnPause();
            this.CreateAccountButton.Click -= ConnectivityRequiredButton_Click;
            this.SignInButton.Click -= ConnectivityRequiredButton_Click;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The same extra keys are used here, so OnCreate's bundle branch reads these three
            // flags back after recreation.
            outState.PutBoolean(Strings.EXTRA_CREATE_DATABASE, createDatabase);
            outState.PutBoolean(Strings.EXTRA_DISPLAY_TERMS_DIALOG, displayTermsDialog);
            outState.PutBoolean(Strings.EXTRA_START_CONTENT_UPDATE_ACTIVITY, startContentUpdateActivity);
            base.OnSaveInstanceState(outState);
        }

        void ConnectivityRequiredButton_Click(object sender, EventArgs e)
        {
            // Both buttons need the API, so the no-connection dialog is shown instead of either
            // action.
            if (!ViewModel.CanConnectToAPI())
            {
                var alert = new OKDialogFragment();
                alert.SetMessage(this.Resources.GetText(SurgeonApp.Droid.Resource.String.ErrorMessage_NoInternetConnection));
                alert.SetTitle(this.Resources.GetText(SurgeonApp.Droid.Resource.String.ErrorMessage_ConnectionRequired));
                alert.Show(this.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.UNAUTHORIZED_CONNECTION_REQUIRED");
                return;
            }

            // The shared handler tells the buttons apart by comparing the sender with the cached
            // button instances.
            if (sender == this.SignInButton)
            {
                // Request code 5 marks the login result handled in OnActivityResult.
                StartActivityForResult(typeof(LoginActivity), 5);
                ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryWelcome, Strings.AnalyticsActionLogin);
            }
            else if (sender == this.CreateAccountButton)
            {
                // Account creation happens in a browser only after the user confirms. The URL
                // appends a create-account path to the production API base URL string resource.
                var alert = new OKCancelDialogFragment();
                alert.SetMessage(this.Resources.GetText(SurgeonApp.Droid.Resource.String.WelcomeScreenMessage_ContinueCreateAccount));
                alert.SelectedOK += (sender2, e2) =>
                {
                    IDevice device = ServiceLocator.Current.GetInstance<IDevice>();
                    var url = String.Format("{0}account/create-account", this.Resources.GetString(SurgeonApp.Droid.Resource.String.ApiBaseUrl_Prod));
                    device.Browse(url);
                    ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryWelcome, Strings.AnalyticsActionSignUp);
                };
                alert.Show(this.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.CREATE_ACCOUNT");
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            switch (requestCode)
            {
                // Code 0 is the result of ContentUpdateActivity, started by
                // StartContentUpdateActivity. On success, alarm scheduling is queued before the
                // main screen opens. On failure, an "Error" extra is shown as a toast if data was
                // returned.
                case 0:
                    if (resultCode == Result.Ok)
                    {
                        JobServiceManager.RunJobService<ScheduleAlarmsJobService>(this, ScheduleAlarmsJobService.TAG, JobParameter.Default());
                        StartAuthorizedActivity();
                    }
                    else if (data != null)
                    {
                        string error = data.GetStringExtra("Error");
                        RunOnUiThread(() => { Toast.MakeText(this, error, ToastLength.Long).Show(); });
                    }
                    break;
                case 5:
                    if (resultCode == Result.Ok)
                    {
                        // Set after a login so that a later content update is started with the
                        // create-database extra.
                        createDatabase = true;
                        // Developer mode is cleared first, then enabled only when the signed-in
                        // user's groups include "sa_android_debug". That way it never carries over
                        // from an earlier user.
                        Settings.DeveloperMode = false;
                        if (Settings.UserGroups.Contains("sa_android_debug"))
                        {
                            Settings.DeveloperMode = true;
                        }
                        // Terms come first. Then valid content goes straight to the main screen,
                        // and otherwise a content update runs.
                        if (!ViewModel.HasUserAcceptedTerms())
                        {
                            ShowTerms();
                        }
                        else if (ViewModel.IsContentValid)
                        {
                            StartAuthorizedActivity();
                        }
                        else
                        {
                            StartContentUpdateActivity();
                        }
                    }
                    break;
            }
        }

        private Button signInButon;
        public Button SignInButton => signInButon ?? (signInButon = FindViewById<Button>(Resource.Id.signIn));

        private Button createAccountButton;
        public Button CreateAccountButton => createAccountButton ?? (createAccountButton = FindViewById<Button>(Resource.Id.createAccount));

        private void ShowTerms()
        {
            var alert = new OKCancelDialogFragment(Resource.Layout.view_terms_conditions);
            alert.SetOKTitle(this.Resources.GetText(SurgeonApp.Droid.Resource.String.TermsConditionsButton_Agree));
            alert.SetCancelTitle(this.Resources.GetText(SurgeonApp.Droid.Resource.String.TermsConditionsButton_Cancel));
            // Accepting records the terms and then opens MainActivity directly or starts a content
            // update. This path neither sets a result nor adds the manual-update extra that
            // StartAuthorizedActivity adds.
            alert.SelectedOK += (sender2, e2) =>
            {
                ViewModel.SetUserHasAcceptedTerms();
                if (ViewModel.IsContentValid)
                {
                    StartActivity(new Intent(this, typeof(MainActivity)));
                    Finish();
                }
                else
                {
                    StartContentUpdateActivity();
                }
                ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryTermsConditions, Strings.AnalyticsActionAgree);
            };
            alert.SelectedCancel += (sender, e) =>
            {
                // Declining the terms runs the view model's logout command.
                ViewModel.LogoutCommand.Execute(null);
                ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryTermsConditions, Strings.AnalyticsActionCancel);
            };
            alert.Show(this.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.TermsConditions");
        }

        private void ShowOkMessage()
        {
            var alert = new OKDialogFragment();
            alert.SetMessage(displayText);
            alert.Show(this.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.LOGIN_FAILED");
        }

        private void StartContentUpdateActivity()
        {
            var intent = new Intent(this, typeof(ContentUpdateActivity));
            intent.PutExtra(Strings.EXTRA_CREATE_DATABASE, createDatabase);
            // Request code 0 routes the update's result back to the case 0 branch of
            // OnActivityResult.
            StartActivityForResult(intent, 0);
        }

        private void StartAuthorizedActivity()
        {
            var intent = new Intent(this, typeof(MainActivity));
            // The false extra tells MainActivity this launch is not a manual content update.
            intent.PutExtra(Strings.EXTRA_IS_MANUAL_CONTENT_UPDATE, false);
            StartActivity(intent);
            // The result is set to Ok before finishing, so a caller that started this screen for a
            // result sees success.
            SetResult(Result.Ok);
            Finish();
        }

        protected override void OnDestroy()
        {
            ManagerBase<LogManager>.Shared.CloseScreen(AnalyticsKey);
            base.OnDestroy();
        }
    }
}
