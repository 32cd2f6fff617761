/*
 * Hosts a web consent gate in a full-screen WebView and reports the outcome as the activity
 * result. The result is Ok when the page reports success, and Canceled on failure, on the close
 * button or on the back key. The activity loads the view model's ConsentURL and registers
 * WebAppInterface under the name "Android", and that bridge calls back into OnConsentChanged
 * through IOnConsentListener. ConsentWebViewClient keeps navigation on the consent site, sends
 * other links to the external browser and sets the view model's Loading flag, while the activity
 * shows a progress bar from the view model's LoadingObservable.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.ViewModels;
using System;
using Android.OS;
using System.Threading;
using Android.Runtime;
using SurgeonApp.Droid.Interfaces;
using System.Reactive.Linq;

namespace SurgeonApp.Droid.Activities
{
    /// <summary>
    /// SingleTop reuses this activity when it is relaunched while on top, instead of stacking a
    /// second gate; handling orientation and screen-size changes itself keeps the WebView and its
    /// page from being recreated on rotation.
    /// </summary>
    [Activity(Name = "com.Lorlatro.SurgeonApp.ConsentActivity",
           Theme = "@style/SplashTheme",
           LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
              ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ConsentActivity : BaseActivity, IOnConsentListener
    {
        Button CloseButton;
        /// <summary>
        /// Set in OnCreate from the launching intent's extra, or from the saved bundle after
        /// recreation, and written back in OnSaveInstanceState under the same key.
        /// </summary>
        string caption = string.Empty;
        WebView webView;
        public override string AnalyticsKey => "ConsentFragment";

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.activity_age_gate;
            }
        }

        public ConsentViewModel ViewModel => ViewModelLocator.Shared.ConsentViewModel;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A restored bundle takes precedence over the intent; the key string must stay
            // identical here and in OnSaveInstanceState.
            if (savedInstanceState != null)
                caption = savedInstanceState.GetString("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT");
            else
                caption = Intent.GetStringExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT");

            InitUI();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT", caption);
            base.OnSaveInstanceState(outState);
        }

        public override bool DispatchKeyEvent(Android.Views.KeyEvent e)
        {
            // Only the key-down half of a back press is handled: it finishes with Canceled, and
            // returning false without calling the base skips the default back handling.
            if (e.KeyCode == Android.Views.Keycode.Back &&
               e.Action == Android.Views.KeyEventActions.Down)
            {
                OnBackCalled();
                return false;
            }
            else
            {
                return base.DispatchKeyEvent(e);
            }
        }

        private void InitUI()
        {
            webView = FindViewById<WebView>(Resource.Id.webView);
            // The page reports its verdict by calling the bridge object registered below, which
            // needs JavaScript.
            webView.Settings.JavaScriptEnabled = true;
            webView.SetWebViewClient(new ConsentWebViewClient(ViewModel));
            webView.SetBackgroundColor(Android.Graphics.Color.Black);
            webView.LoadUrl(ViewModel.ConsentURL);
            // Page script reaches this object as window.Android; a call to loginGateCompleted
            // finishes the activity through OnConsentChanged.
            webView.AddJavascriptInterface(new WebAppInterface(this,this),"Android");

            var progressBar = FindViewById<ProgressBar>(Resource.Id.progressBarWeb);

            // The subscription holds only a weak reference, so it does not keep the view alive;
            // once the bar has been collected, updates are skipped.
            var weakProgressbar = new WeakReference(progressBar);
            CloseButton = FindViewById<Button>(Resource.Id.CloseButton);
            CloseButton.Click += (sender, e) => OnConsentChanged(false);
            // The context captured here in OnCreate is the UI thread's, so busy updates are
            // marshalled there before the view is touched; the subscription is kept in
            // disposibleBag.
            disposibleBag.Add(ViewModel.LoadingObservable().ObserveOn(SynchronizationContext.Current).Subscribe(isBusy =>
            {
                if (weakProgressbar.IsAlive)
                    (weakProgressbar.Target as ProgressBar).Visibility = isBusy ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
            }));
        }

        /// <summary>
        /// Both branches finish the activity; the caller tells them apart only by the result code.
        /// </summary>
        public void OnConsentChanged(bool accepted)
        {
            if (accepted)
            {
                SetResult(Result.Ok);
                Finish();
            }
            else
            {
                SetResult(Result.Canceled);
                Finish();
            }
        }

        public void OnBackCalled()
        {
            SetResult(Result.Canceled);
            Finish();
        }
    }

    /// <summary>
    /// The JSON shape the page passes to loginGateCompleted; the name is lower case because the
    /// whole payload is lower-cased before parsing.
    /// </summary>
    public class jsonMessage
    {
        public bool success { get; set; }
    }

    public class WebAppInterface : Java.Lang.Object
    {
        readonly Android.Content.Context mContext;
        IOnConsentListener listener;
        /** Instantiate the interface and set the context */
        public WebAppInterface(Android.Content.Context c, IOnConsentListener listener)
        {
            mContext = c;
            this.listener = listener;
        }

        [Android.Webkit.JavascriptInterfaceAttribute]
        [Java.Interop.Export()]
        public void loginGateCompleted(Java.Lang.String toast)
        {
            try
            {
                // Lower-casing lets keys and literals in any case match, e.g. {"Success":True}
                // becomes {"success":true} and gives success = true; a missing key leaves success
                // false.
                var resultObject = Newtonsoft.Json.JsonConvert.DeserializeObject<jsonMessage>(toast.ToLowerCase());
                listener.OnConsentChanged(resultObject.success);
            }
            catch
            {
                // Malformed JSON, a null argument, or a JSON null that leaves resultObject null
                // all end here and count as a refusal.
                listener.OnConsentChanged(false);
            }

        }
    }

    class ConsentWebViewClient : WebViewClient
    {
        private ConsentViewModel viewModel;
        public ConsentWebViewClient(ConsentViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Every navigation is taken over (the method always returns true); on-site links are
        /// loaded into this same WebView explicitly.
        /// </summary>
        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            // These fragments are tested before the site check, so matching pages open externally
            // even when they are hosted on the consent site.
            if(url.Contains("privacy-") ||
                url.Contains("legal-") ||
                url.Contains("contact-us")||
                url.Contains("locations"))
            {
                new AndroidDevice().Browse(url);
                return true;
            }

            if (!IsConsentSite(url))
            {
                new AndroidDevice().Browse(url);
                return true;
            }

            view.LoadUrl(url);
            return true;
        }

        /// <summary>
        /// Same site means scheme and host equal ignoring case and an identical port; Android's Uri
        /// gives -1 for an absent port, so an explicit default port does not match a URL without
        /// one, and empty input or a missing scheme or host counts as off-site.
        /// </summary>
        private bool IsConsentSite(string url)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(viewModel.ConsentURL))
                return false;

            var consentUri = Android.Net.Uri.Parse(viewModel.ConsentURL);
            var targetUri = Android.Net.Uri.Parse(url);
            return targetUri.Scheme != null && targetUri.Host != null &&
                string.Equals(targetUri.Scheme, consentUri.Scheme, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(targetUri.Host, consentUri.Host, StringComparison.OrdinalIgnoreCase) &&
                targetUri.Port == consentUri.Port;
        }

        public override void OnPageStarted(WebView view, String url, Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            // This is the same view model whose LoadingObservable drives the activity's progress
            // bar.
            viewModel.Loading = true;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            base.OnPageFinished(view, url);
            viewModel.Loading = false;
        }

        public override void OnReceivedError(WebView view, ClientError errorCode,
               string description, string failingUrl)
        {
            base.OnReceivedError(view, errorCode, description, failingUrl);
        }
    }
}
