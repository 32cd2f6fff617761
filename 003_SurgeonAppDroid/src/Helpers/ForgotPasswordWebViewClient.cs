/*
 * WebView client for the password-reset page. Each finished page load starts a one-shot
 * half-second timer whose handler scrolls the host ScrollView to the bottom. mailto: links open an
 * email app with a preset subject instead of loading in the WebView.
 */
using System;
using Android.OS;
using Android.Content;
using Android.App;
using Android.Net;
using Android.Views;
using Android.Widget;
using System.Timers;
using Android.Webkit;

namespace SurgeonApp.Droid.Helpers
{
    public class ForgotPasswordWebViewClient : WebViewClient
    {
        /// <summary>
        /// Static, so the timer created by the most recent constructor is the one every instance
        /// starts.
        /// </summary>
        private static System.Timers.Timer aTimer;
        /// <summary>
        /// Must be set before a page finishes loading, because the timer handler dereferences it.
        /// </summary>
        public ScrollView ScrollView;

        public ForgotPasswordWebViewClient()
        {
            aTimer = new System.Timers.Timer(500);
            aTimer.Elapsed += OnTimedEvent;
            // Fires once per enable and does not repeat.
            aTimer.AutoReset = false;
        }

        public override void OnPageFinished(WebView view, string url)
        {
            try
            {
                base.OnPageFinished(view, url);
                    aTimer.Enabled = true;
            }
            catch
            {
            }
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            aTimer.Stop();
            aTimer.Enabled = false;
            // Elapsed runs on a thread-pool thread, so the scroll is posted to the view's UI
            // thread.
            ScrollView.Post(() => ScrollView.FullScroll(FocusSearchDirection.Down));
        }

        public override bool ShouldOverrideUrlLoading(WebView view, string url)
        {
            if (url.StartsWith("mailto:"))
            {
                var email = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse(url));
                email.PutExtra(Intent.ExtraSubject, Application.Context.GetString(SurgeonApp.Droid.Resource.String.support_ticket)); // few apps might not honour it
                // Started from the application context rather than an activity, which requires the
                // NewTask flag.
                email.SetFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(email);
                return true;
            }
            // Returning false lets the WebView load every other URL itself.
            return false;
        }
    }
}
