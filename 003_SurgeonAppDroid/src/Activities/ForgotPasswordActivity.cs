/*
 * Drives the forgot-password screen: the user types a username or email, and a reset request is
 * sent through the shared view model. The input text is two-way bound to the view model, and its
 * busy flag shows or hides the progress bar. The reset button and the keyboard's editor action
 * both close the keyboard and run the reset command. The outcome comes back as messenger
 * notifications, which are shown in an OK dialog. A tappable span in the help text asks the view
 * model to handle a tap on the webmaster email.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using MvvmHelpers;
using CommonServiceLocator;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Common.Constants;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Common.Interfaces;
using Lorlatro.Common.Interfaces;
using INavigationService = SurgeonApp.Common.Interfaces.INavigationService;

namespace SurgeonApp.Droid.Activities
{
	[Activity(Label = "@string/FORGOT_PASSWORD",
		ParentActivity = typeof(LoginActivity),
		Name = "com.Lorlatro.SurgeonApp.ForgotPasswordActivity")]

	public class ForgotPasswordActivity : BaseActivity
	{
		/// <summary>
		/// Holds every binding made in OnCreate so that OnDestroy can detach them all.
		/// </summary>
		readonly List<Binding> bindings = new List<Binding>();

		// Fields
		private WebView textWebView;
		private EditText textInput;
		private Button resetButton;
		private ProgressBar progressBar;
		private ScrollView scrollView;

		protected override int LayoutResource
		{
			get { return Resource.Layout.forgot_password_activity; }
		}

		/// <summary>
		/// Comes from the shared locator, so the same view model instance outlives this activity.
		/// </summary>
		public ForgotPasswordViewModel ViewModel => ViewModelLocator.Shared.ForgotPassword;

		// Methods
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Init runs before any binding reads the view model's properties.
			if (ViewModel != null) { ViewModel.Init(); }

			// Registration must be paired with the unregister call in OnDestroy; otherwise the
			// messenger keeps calling a destroyed activity.
			Messenger.Default.Register<NotificationMessageAction<string>>(
				this,
				HandleNotificationMessage);
			TextInput.TextChanged += (sender, e) => { };
			// With TwoWay mode, typing updates UsernameOrEmail, and changes made in the view model
			// update the field.
			bindings.Add(this.SetBinding(() => ViewModel.UsernameOrEmail, () => TextInput.Text, BindingMode.TwoWay));

			// Show progress bar if the ViewModel's busy.
			bindings.Add(this.SetBinding(() => ViewModel.IsBusy).WhenSourceChanges(() =>
			{
				// The progress bar is made Invisible rather than Gone, so the layout does not
				// shift when loading ends.
				if (ViewModel.IsBusy)
				{
					ProgressBar.Visibility = ViewStates.Visible;
				}
				else
				{
					ProgressBar.Visibility = ViewStates.Invisible;
				}
			}));

			this.ResetButton.Click += (object sender, EventArgs e) =>
			{
				AttemptToResetPassword();
				LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryForgotPassword, Strings.AnalyticsActionResetPassword);
			};

			// Any editor action, such as the keyboard's done or send key, triggers a reset
			// attempt, but no analytics event is sent from here.
			this.TextInput.EditorAction += (sender, e) =>
			{
				AttemptToResetPassword();
			};


			// Scrolls to the bottom so the field and button stay in view above the soft keyboard.
			this.TextInput.Click += (sender, args) =>
			{
				ScrollView.FullScroll(FocusSearchDirection.Down);
			};

			var webView = FindViewById<TextView>(Resource.Id.forgot_password_text_web_view);
			webView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
			// LinkMovementMethod must be set, or taps on the clickable span are not delivered.
			SetTextViewClick(webView, ViewModel.ForgotPasswordText);

		}

		void SetTextViewClick(TextView textView, string text)
		{
			var builder = new SpannableStringBuilder(new SpannedString(text));

			var clickableSpan = new MyClickableSpan();
			clickableSpan.Click = (v) =>
			{
				this.ViewModel.UserClickedWebmasterEmail();
			};

			var clickableText = Resources.GetString(Resource.String.webmastermd_email);
			// Only the first occurrence of the email string is made clickable. The text must
			// contain that string, because IndexOf returns -1 when it is absent. For example, an
			// email of 15 characters found at index 20 gives a span from 20 to 35.
			var startInd = text.IndexOf(clickableText);
			var endInd = startInd + clickableText.Length;
			// With ExclusiveExclusive, the span does not grow when text is inserted at either of
			// its edges.
			builder.SetSpan(clickableSpan, startInd, endInd, SpanTypes.ExclusiveExclusive);

			textView.TextFormatted = builder;
		}

		/// <summary>
		/// Adapts ClickableSpan's override to an assignable delegate, so the click can call into
		/// this activity's view model.
		/// </summary>
		private class MyClickableSpan : ClickableSpan
		{
			public Action<View> Click;
			public override void OnClick(View widget)
			{
				this.Click?.Invoke(widget);
			}
		}

		protected override void OnDestroy()
		{
			// Bindings are detached first, so none of them updates views while the activity is
			// torn down.
			bindings.ForEach(b => { b.Detach(); });
			base.OnDestroy();
			Messenger.Default.Unregister<NotificationMessageAction<string>>(
				this,
				HandleNotificationMessage);
			LogManager.Shared?.CloseScreen(Strings.AnalyticsScreenForgotPassword);
		}

		private void ShowDialog(string message)
		{
			var dialogFragment = new OKDialogFragment();
			dialogFragment.SetMessage(message);

			dialogFragment.Show(SupportFragmentManager.BeginTransaction(), "com.lorlatro.surgeonapp.FORGOT_PASSWORD_SUCCESS");
		}

		private void HandleNotificationMessage(NotificationMessageAction<string> message)
		{
			switch (message.Notification)
			{
				case "SEND_RESET_PASSWORD_EMAIL_SUCCESS":
					this.ShowDialog(this.Resources.GetText(Resource.String.SEND_RESET_PASSWORD_EMAIL_SUCCESS));
					break;
				case "SEND_RESET_PASSWORD_EMAIL_FAILURE":
				case "PLEASE_FILL_OUT_USERNAME_OR_EMAIL":
					// For failure and missing-input notifications, the sender object carries the
					// text to display.
					this.ShowDialog(message.Sender.ToString());
					break;
			}
		}

		private void AttemptToResetPassword()
		{
			CloseKeyboard();
			// The argument is null because the command reads its input from the bound
			// UsernameOrEmail property.
			ViewModel.ResetCommand.Execute(null);
		}

		private void CloseKeyboard()
		{
			InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
			imm.HideSoftInputFromWindow(TextInput.WindowToken, HideSoftInputFlags.None);
			// Scrolls back to the top after the keyboard closes, so the explanatory text is
			// visible again.
			ScrollView.FullScroll(FocusSearchDirection.Up); // scroll to top to show text
		}

		#region Cached Properties

		static NavigationService Nav =>
			(NavigationService)ServiceLocator.Current.GetInstance<INavigationService>();

		/// <summary>
		/// Each view lookup runs once, on first access, and the result is cached in its backing
		/// field.
		/// </summary>
		public ProgressBar ProgressBar =>
			progressBar ?? (progressBar = FindViewById<ProgressBar>(Resource.Id.forgot_password_progress_bar));

		public WebView TextWebView =>
			textWebView ?? (textWebView = FindViewById<WebView>(Resource.Id.forgot_password_text_web_view));

		public EditText TextInput =>
			textInput ?? (textInput = FindViewById<EditText>(Resource.Id.forgot_password_input_field));

		public Button ResetButton =>
			resetButton ?? (resetButton = FindViewById<Button>(Resource.Id.forgot_password_reset_button));

		public ScrollView ScrollView =>
			scrollView ?? (scrollView = FindViewById<ScrollView>(Resource.Id.forgot_password_scroll_view));

		#endregion
	}
}
