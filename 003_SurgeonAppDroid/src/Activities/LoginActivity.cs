/*
 * Collects an email address and password, checks that both are non-empty, and signs in through the
 * shared LoginViewModel on a background task. The two text fields are two-way bound to the view
 * model's Username and Password, so validation and SignIn read what the user typed, and OnDestroy
 * detaches those bindings. The sign-in button or the keyboard's Done action starts a
 * UserLoginTask. That task disables the button, runs SignIn off the UI thread, then shows the
 * error in a dialog or sets an OK result and finishes.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SupportV4 = Android.Support.V4.App;
using SupportV7 = Android.Support.V7.App;
using Android.Support.Design.Widget;
using GalaSoft.MvvmLight.Helpers;
using CommonServiceLocator;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.Activities
{
    /// <summary>
    /// Rotation and screen-size changes are declared as handled here, so Android does not recreate
    /// the activity, and the bindings and any running login task keep their parent.
    /// </summary>
    [Activity(Name = "com.Lorlatro.SurgeonApp.LoginActivity", Label = "@string/LOGIN", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ParentActivity = typeof(UnAuthorizedActivity))]
    public class LoginActivity : BaseActivity
    {
        /// <summary>
        /// Resolved from the locator on first access and cached after that.
        /// </summary>
        public LoginViewModel ViewModel => viewModel ?? (viewModel = ViewModelLocator.Shared.Login);
        LoginViewModel viewModel;

        /// <summary>
        /// Every binding created in OnCreate is kept here so OnDestroy can detach it.
        /// </summary>
        readonly List<Binding> bindings = new List<Binding>();

        public override string AnalyticsKey => Strings.AnalyticsScreenLogin;
        protected override int LayoutResource => Resource.Layout.activity_login;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            EmailAddress.TextChanged += (sender, e) =>
            {
            };
            Password.TextChanged += (sender, e) =>
            {
            };

            EmailAddress.FocusChange += this.OnEditTextFocusChange;
            Password.FocusChange += this.OnEditTextFocusChange;

            ProgressBar.Visibility = ViewStates.Invisible;

            inputLayout = FindViewById<TextInputLayout>(Resource.Id.textInputLayout1);
            passwordInputLayout = FindViewById<TextInputLayout>(Resource.Id.passwordTextInputLayout);

            // TwoWay keeps the field and ViewModel.Username in step in both directions, so
            // AttemptLogin can validate the view model values directly.
            bindings.Add(this.SetBinding(() => ViewModel.Username, () => EmailAddress.Text, BindingMode.TwoWay));

            bindings.Add(this.SetBinding(() => ViewModel.Password, () => Password.Text, BindingMode.TwoWay));

            SignInButton.Click += (sender, e) =>
            {
                // The keyboard is hidden before validation so error messages and the wait message
                // are not covered.
                CloseKeyboard();

                if (AttemptLogin())
                {
                    // ResetToken is called before each new task, and the task receives
                    // tokenSource's current token.
                    ResetToken();
                    new UserLoginTask(this, tokenSource.Token).Execute();
                }
            };

            Password.EditorAction += (sender, e) =>
            {
                // Only the Done action submits; any other IME action from the password field is
                // ignored.
                if (e.ActionId == ImeAction.Done && AttemptLogin())
                {
                    ResetToken();
                    new UserLoginTask(this, tokenSource.Token).Execute();
                }
            };

            ForgotPasswordButton.Click += (sender, e) =>
            {
                ManagerBase<LogManager>.Shared?.SendEvent(Strings.AnalyticsCategoryLogin, Strings.AnalyticsActionForgotPassword);
                StartActivity(typeof(ForgotPasswordActivity));
            };
        }

        protected override void OnDestroy()
        {
            // Detaching stops the view model and the destroyed views from updating each other.
            bindings.ForEach(b => b.Detach());
            base.OnDestroy();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        private void CloseKeyboard()
        {
            InputMethodManager inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            inputManager.HideSoftInputFromWindow(Password.WindowToken, HideSoftInputFlags.None);
        }

        private bool AttemptLogin()
        {
            // Both checks run before combining them, so both fields get their error or default
            // state in one pass. With an empty username and a filled password, the username shows
            // the required error, the password error clears, and the result is false.
            bool verifyUsername = VerifyInputField(ViewModel.Username, EmailAddress, inputLayout);
            bool verifyPassword = VerifyInputField(ViewModel.Password, Password, passwordInputLayout);
            return verifyUsername && verifyPassword;
        }

        private bool VerifyInputField(string value, EditText editText, TextInputLayout textInputLayout)
        {
            var errorFree = true;
            // TextUtils.IsEmpty is true for null or "", so a value of only spaces counts as
            // filled.
            if (TextUtils.IsEmpty(value))
            {
                textInputLayout.Error = Resources.GetString(SurgeonApp.Droid.Resource.String.ErrorMessage_Required);
                // SrcAtop tints the field's underline background with the error color.
                editText.Background.SetColorFilter(LineColorError, PorterDuff.Mode.SrcAtop);
                errorFree = false;
            }
            else
            {
                textInputLayout.Error = null;
                editText.Background.SetColorFilter(LineColorDefault, PorterDuff.Mode.SrcAtop);
            }
            return errorFree;
        }

        private void OnEditTextFocusChange(object o, View.FocusChangeEventArgs e)
        {
            EditText edit = (EditText)o;
            if (edit.HasFocus)
            {
                edit.Background.SetColorFilter(LineColorFocused, PorterDuff.Mode.SrcAtop);
            }
            else
            {
                edit.Background.SetColorFilter(LineColorDefault, PorterDuff.Mode.SrcAtop);
            }
        }

        ProgressBar progressBar;
        /// <summary>
        /// Each view is looked up on first access and then cached; a null lookup is not cached and
        /// is retried on the next access.
        /// </summary>
        public ProgressBar ProgressBar => progressBar ?? (progressBar = FindViewById<ProgressBar>(Resource.Id.loginWhiteBg));

        Button signInButon;
        public Button SignInButton => signInButon ?? (signInButon = FindViewById<Button>(Resource.Id.signIn));

        TextView forgotPasswordButton;
        public TextView ForgotPasswordButton => forgotPasswordButton ?? (forgotPasswordButton = FindViewById<TextView>(Resource.Id.forgotPassword));

        EditText emailAddress;
        public EditText EmailAddress => emailAddress ?? (emailAddress = FindViewById<EditText>(Resource.Id.txtEmail));

        EditText password;
        public EditText Password => password ?? (password = FindViewById<EditText>(Resource.Id.txtPassword));

        TextInputLayout inputLayout;
        TextInputLayout passwordInputLayout;

        /// <summary>
        /// These colors are read from resources on every access and are not cached.
        /// </summary>
        Color LineColorError => this.Resources.GetColor(Resource.Color.color_line_error);
        Color LineColorDefault => this.Resources.GetColor(Resource.Color.line_default);
        Color LineColorFocused => this.Resources.GetColor(Resource.Color.line_focused);

        /// <summary>
        /// Runs one sign-in attempt against the parent activity. OnPreExecute and OnPostExecute run
        /// on the UI thread and RunInBackground on a worker thread.
        /// </summary>
        class UserLoginTask : AsyncTask<Java.Lang.Void, Java.Lang.Void, AsyncResponse<bool>>
        {
            LoginActivity parent;
            System.Threading.CancellationToken token;

            public UserLoginTask(LoginActivity parent, System.Threading.CancellationToken token)
            {
                this.parent = parent;
                this.token = token;
            }

            protected override void OnPreExecute()
            {
                parent.SignInButton.Enabled = false;
                parent.DisplayWaitMessage(null);
            }

            protected override AsyncResponse<bool> RunInBackground(params Java.Lang.Void[] @params)
            {
                try
                {
                    // The token is checked only once, before SignIn, so a cancellation after that
                    // point does not interrupt the call.
                    token.ThrowIfCancellationRequested();
                    return parent.ViewModel.SignIn();
                }
                catch (Java.Lang.Exception ex)
                {
                    // A Java exception becomes an error response, so OnPostExecute handles it
                    // through the same HasError path as a failed sign-in.
                    return new AsyncResponse<bool>(new ApiException(ex.Message, ex.LocalizedMessage));
                }
            }

            protected override void OnPostExecute(Java.Lang.Object result)
            {
                base.OnPostExecute(result);
            }

            protected override void OnPostExecute(AsyncResponse<bool> result)
            {
                // The button is re-enabled before the cancellation check, so it is usable again
                // even when the result is discarded.
                parent.SignInButton.Enabled = true;
                if (IsCancelled)
                {
                    return;
                }

                parent.ClearWaitMessage();

                if (result.HasError)
                {
                    var alert = new OKDialogFragment();
                    alert.SetMessage(result.Error.Message);
                    alert.Show(parent.SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.LOGIN_FAILED");
                }
                else
                {
                    // The Ok result is what UnAuthorizedActivity's request code 5 branch waits for
                    // before moving on to terms or content.
                    parent.SetResult(Result.Ok);
                    parent.ViewModel.LoginSuccess();
                    parent.Finish();
                }
            }

            protected override void OnCancelled()
            {
                base.OnCancelled();
                // On cancellation the wait message is cleared here, because the typed
                // OnPostExecute returns before clearing it when IsCancelled is set.
                parent.ClearWaitMessage();
            }
        }
    }
}
