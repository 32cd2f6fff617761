/*
 * Holds the Android glue for the consent web page. A bridge object that page script can call
 * parses a JSON result and reports acceptance to a listener. A web view client sends some link
 * types to the external browser and reports page loading to the view model. A key listener turns a
 * released back key into a cancel.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Java.Interop;
using Java.Lang;
using Newtonsoft.Json;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Fragments;
using SurgeonApp.Droid.Interfaces;
using JSBool = global::Java.Lang.Boolean;

namespace SurgeonApp.Droid.Fragments
{
	/// <summary>
	/// Lowercase member name matches the JSON key after the whole payload is lowercased.
	/// </summary>
	public class jsonMessage
	{
		public bool success { get; set; }
	}

	public class WebAppInterface : Object
	{
		readonly Context mContext;
		IOnConsentListener listener;

		public WebAppInterface(Context c, IOnConsentListener listener)
		{
			mContext = c;
			this.listener = listener;
		}

		/// <summary>
		/// Both attributes are required for page script to see this method on the bridge object.
		/// </summary>
		[JavascriptInterface]
		[Export]
		public void loginGateCompleted(String toast)
		{
			try
			{
				// Lowercasing the payload makes keys and values case-insensitive; for example,
				// {"Success":TRUE} becomes {"success":true}. A malformed payload throws and
				// reports false. So does the literal null, because message is then null.
				jsonMessage message = JsonConvert.DeserializeObject<jsonMessage>(toast.ToLowerCase());
				listener.OnConsentChanged(message.success);
			} catch
			{
				listener.OnConsentChanged(false);
			}
		}


	}

	class ConsentWebViewClient : WebViewClient
	{
		ConsentViewModel viewModel;
		public ConsentWebViewClient(ConsentViewModel viewModel)
		{
			this.viewModel = viewModel;
		}

		public override bool ShouldOverrideUrlLoading(WebView view, string url)
		{
			// Privacy, legal, contact and locations links open in the external browser. All other
			// URLs load inside this WebView, and true tells it not to load them itself.
			if (url.Contains("privacy-") || url.Contains("legal-") || url.Contains("contact-us") || url.Contains("locations"))
			{
				new AndroidDevice().Browse(url);
				return true;
			}
			view.LoadUrl(url);
			return true;
		}

		public override void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon)
		{
			base.OnPageStarted(view, url, favicon);
			// Loading is set true when a page starts and false when it finishes, which drives the
			// dialog's progress bar.
			viewModel.Loading = true;
		}

		public override void OnPageFinished(WebView view, string url)
		{
			base.OnPageFinished(view, url);
			viewModel.Loading = false;
		}

		public override void OnReceivedError(WebView view, ClientError errorCode, string description, string failingUrl)
		{
			base.OnReceivedError(view, errorCode, description, failingUrl);
		}
	}

	class BackKeyListner : Object, IDialogInterfaceOnKeyListener
	{
		IOnConsentListener listener;
		public BackKeyListner(IOnConsentListener listener)
		{
			this.listener = listener;
		}

		public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back)
			{
				// Only the key-up event of a back press triggers the cancel, so one press fires
				// once; returning false lets the dialog's default handling continue.
				if (e.Action == KeyEventActions.Up)
					listener.OnBackCalled();
				return false;
			} else
			{
				return false;
			}
		}
	}
}
