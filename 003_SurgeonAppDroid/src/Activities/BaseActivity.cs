/*
 * Base activity that inflates the subclass layout, sets up an optional toolbar as the support
 * action bar, and reports the screen as opened and closed under AnalyticsKey. While the activity
 * is resumed it listens to the shared message notification event and shows each message as a
 * toast; OnPause removes that subscription. Subclasses also get helpers for a reusable wait
 * dialog, whose cancel also cancels the current token source, for swapping that token, and for
 * placing fragments in content_frame with or without a back-stack entry. Items added to
 * disposibleBag are disposed when the activity is destroyed.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Droid.Activities
{
    [Activity(Label = "BaseActivity")]
    public abstract class BaseActivity : AppCompatActivity, IAnalyticsScreen
    {
        /// <summary>
        /// OnCreate passes this to SetContentView, so every subclass must supply a layout id.
        /// </summary>
        protected abstract int LayoutResource { get; }

        /// <summary>
        /// Created on the first DisplayWaitMessage call and reused after that; ClearWaitMessage
        /// only dismisses it and keeps the instance.
        /// </summary>
        protected ProgressDialog progressDialog;
        /// <summary>
        /// Stays null until ResetToken runs; the wait dialog's cancel and the next ResetToken both
        /// cancel it.
        /// </summary>
        protected CancellationTokenSource tokenSource;

        public Android.Support.V7.Widget.Toolbar Toolbar { get; set; }

        /// <summary>
        /// Write-only, and it dereferences Toolbar, so it can be set only after OnCreate has found
        /// home_toolbar in the layout.
        /// </summary>
        protected int ActionBarIcon
        {
            set
            {
                Toolbar.SetNavigationIcon(value);
            }
        }

        /// <summary>
        /// Subclasses override this so OpenScreen and CloseScreen report a real screen name instead
        /// of the unknown-screen key.
        /// </summary>
        public virtual string AnalyticsKey => Strings.AnalyticsScreenUnknown;

        protected CompositeDisposable disposibleBag = new CompositeDisposable();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(LayoutResource);

            // The toolbar is optional: for layouts without home_toolbar the action-bar setup below
            // is skipped.
            Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.home_toolbar);
            if (Toolbar != null)
            {
                SetSupportActionBar(Toolbar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetHomeButtonEnabled(true);
            }

            // log screen now that activity has been created
            LogManager.Shared?.OpenScreen(AnalyticsKey);
        }

        protected override void OnResume()
        {
            base.OnResume();

            HockeyApp.Android.Tracking.StartUsage(this);
            // Subscribing here and unsubscribing in OnPause means only the resumed activity shows
            // toasts, and the shared manager does not keep a paused activity referenced.
            SurgeonApp.Common.Managers.NotificationManager.Shared.DisplayMessageNotification += localEventHandler;
        }

        protected override void OnPause()
        {
            base.OnPause();

            HockeyApp.Android.Tracking.StopUsage(this);
            SurgeonApp.Common.Managers.NotificationManager.Shared.DisplayMessageNotification -= localEventHandler;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            disposibleBag.Clear();

            // log screen now that activity has been destroyed
            LogManager.Shared?.CloseScreen(AnalyticsKey);
        }

        protected void ClearWaitMessage()
        {
            if (progressDialog != null)
                progressDialog.Dismiss();
        }

        void localEventHandler(object sender, MessageEventArgs e)
        {
            // A DisplayTime of 0 gives a short toast; any other value, including negative ones,
            // gives a long toast.
            Toast.MakeText(Android.App.Application.Context, e.Message, e.DisplayTime == 0 ? ToastLength.Short : ToastLength.Long).Show();
        }

        protected void DisplayWaitMessage(Action cancelCallback = null)
        {
            if (progressDialog == null)
            {
                progressDialog = new ProgressDialog(this);
            }

            progressDialog.SetTitle(string.Empty);
            progressDialog.SetMessage(Resources.GetString(Resource.String.message_wait));
            progressDialog.SetCanceledOnTouchOutside(false);
            // Cancelling the dialog first cancels the pending work's token and then runs the
            // caller's callback, if one was given.
            progressDialog.CancelEvent += (sender, e) => {
                if (tokenSource != null)
                    tokenSource.Cancel();

                cancelCallback?.Invoke();
            };

            progressDialog.Show();
        }

        protected void ResetToken()
        {
            if (tokenSource != null)
                tokenSource.Cancel();

            // The old source is cancelled before it is replaced, so work that still holds the old
            // token stops and new work gets a fresh token that is not cancelled.
            tokenSource = new CancellationTokenSource();
        }

        protected virtual void ReplaceFragment(Android.Support.V4.App.Fragment fragement, string tag)
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            // No back-stack entry is added, so Back does not return to the replaced fragment.
            transaction.Replace(Resource.Id.content_frame, fragement, tag);
            transaction.Commit();
        }

        protected void ReplaceFragmentAddToBackStack(Android.Support.V4.App.Fragment fragement, string tag, int fragmentTransaction = Android.Support.V4.App.FragmentTransaction.TransitNone)
        {
            var transaction = SupportFragmentManager.BeginTransaction();
            transaction.Replace(Resource.Id.content_frame, fragement, tag);

            // With the default TransitNone no transition is set; any other value is applied as
            // given.
            if (fragmentTransaction != Android.Support.V4.App.FragmentTransaction.TransitNone)
                transaction.SetTransition(fragmentTransaction);

            // The entry is added without a name, so it can be popped only by position, not by
            // name.
            transaction.AddToBackStack(null);
            transaction.Commit();
        }
    }
}
