/*
 * Shows a full-screen consent web page inside an alert dialog and turns the page's answer into the
 * OK or Cancel result of the base dialog. The page's script reports completion through a
 * JavaScript bridge, which calls OnConsentChanged. The back key and the negative button both count
 * as cancel. A web view client updates the view model's loading flag, and a subscription to that
 * flag drives the progress indicator.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Fragments
{
	public class ConsentFragment : OKCancelDialogFragment, IOnConsentListener
	{
		public static string Tag = "ConsentFragment";

		public ConsentViewModel ViewModel { get; private set; }

		private WebView webView;

		public override string TAG { get => Tag; }
		public override int LayoutResource => Resource.Layout.alert_dialog_webview;

		public ConsentFragment() : base(0)
		{
		}

		/// <summary>
		/// The view model comes from the shared locator and is not in the arguments, which is why
		/// the instance is retained.
		/// </summary>
		public static ConsentFragment NewInstance()
		{
			return new ConsentFragment() {
				ViewModel = ViewModelLocator.Shared.ConsentViewModel
			};
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			// The base dialog is discarded; only its side effects are kept, and a custom
			// AlertDialog is returned instead.
			base.OnCreateDialog(savedInstanceState);
			RetainInstance = true;
			View view = Activity.LayoutInflater.Inflate(LayoutResource, null);
			BackKeyListner listner = new BackKeyListner(this);
			return new AlertDialog.Builder(Activity, Android.Resource.Style.ThemeBlackNoTitleBarFullscreen)
								  .SetOnKeyListener(listner)
								  .SetTitle(title)
								  .SetView(InitUI(view))
								  .SetNegativeButton(cancelTitle, (sender, args) => {
									  OnSelectedCancel(EventArgs.Empty);
								  })
								  .Create();
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			RetainInstance = true;
		}

		private View InitUI(View view)
		{
			webView = view.FindViewById<WebView>(Resource.Id.consent_webview);
			// JavaScript must be on for the page to call the "Android" bridge added below.
			webView.Settings.JavaScriptEnabled = true;

			webView.SetWebViewClient(new ConsentWebViewClient(ViewModel));
			webView.SetBackgroundColor(Android.Graphics.Color.Black);
			webView.LoadUrl(ViewModel.ConsentURL);

			webView.AddJavascriptInterface(new WebAppInterface(Activity, this), "Android");

			var pb = view.FindViewById<ProgressBar>(Resource.Id.loading_indicator);
			// A weak reference keeps the subscription from holding the progress bar alive. The
			// update is skipped if the bar has been collected. ObserveOn posts to the context
			// captured here, which is the UI thread during dialog creation.
			var temp_weak = new WeakReference(pb);
			disposibleBag.Add(ViewModel.LoadingObservable().ObserveOn(SynchronizationContext.Current).Subscribe(isBusy => {
				if (temp_weak.IsAlive)
				{
					(temp_weak.Target as ProgressBar).Visibility = isBusy ? ViewStates.Visible : ViewStates.Invisible;
				}
			}));
			return view;
		}

		/// <summary>
		/// Accepted consent maps to OK, and anything else maps to Cancel.
		/// </summary>
		public void OnConsentChanged(bool accepted)
		{
			if (accepted)
			{
				OnSelectedOK(new EventArgs());
			}
			else
			{
				OnSelectedCancel(new EventArgs());
			}
		}

		public void OnBackCalled()
		{
			OnSelectedCancel(new EventArgs());
		}
	}
}
