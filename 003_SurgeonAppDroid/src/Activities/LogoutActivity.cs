/*
 * Shows a progress screen while LogoutUserJobService signs the user out, then ends with a result
 * for the caller. It reuses the content update layout and keeps its caption from the intent or
 * from saved state. Each OnResume starts the job, and outcomes arrive as LogOutReceiverEventArgs
 * on the shared notification observable. ProcessResult maps completion to Result.Ok and error to
 * Result.Canceled.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Services;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Activities
{
    [Activity(Name = "com.Lorlatro.SurgeonApp.LogoutActivity", Theme = "@style/SplashTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class LogoutActivity : BaseActivity
    {
        const string CaptionDisplayExtra = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT";
        const string BroadcastCompleted = "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED";
        const string BroadcastError = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR";

        private string caption = string.Empty;
        private ProgressBar progressBar;

        #region Base Overrides
        public override string AnalyticsKey => "Logout";
        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_content_update; }
        }

        public AuthorizedViewModel ViewModel => ViewModelLocator.Shared.Authorized;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            if (savedInstanceState != null)
            {
                caption = savedInstanceState.GetString(CaptionDisplayExtra);
            }
            else
            {
                caption = Intent.GetStringExtra(CaptionDisplayExtra);
            }

            // Runs on the UI thread captured in OnCreate. Events of other types, and events with a
            // null Status, never reach ProcessResult.
            disposibleBag.Add(SurgeonApp.Common.Managers.NotificationManager.Shared.Observable().ObserveOn(System.Threading.SynchronizationContext.Current).Where(type => type is LogOutReceiverEventArgs && ((LogOutReceiverEventArgs)type).Status != null).Subscribe((type) =>{
                ProcessResult(((LogOutReceiverEventArgs)type).Status);
            }));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A null or empty caption falls back to the video provider progress message; the job
            // is started again on every resume.
            ContentUpdateTextView.Text = !string.IsNullOrEmpty(caption) ? caption : Resources.GetText(Resource.String.content_video_provider_progress_message);

            JobServiceManager.RunJobService<LogoutUserJobService>(this, LogoutUserJobService.TAG, new JobParameter());
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            outState.PutString(CaptionDisplayExtra, caption);
            base.OnSaveInstanceState(outState);
        }
        #endregion

        /// <summary>
        /// Any status other than completed or error is ignored and the screen stays open.
        /// </summary>
        public void ProcessResult(string action)
        {
            if (action == BroadcastCompleted){
                SetResult(Result.Ok);
                Finish();
            }else if (action == BroadcastError){
                SetResult(Result.Canceled);
                Finish();
            }
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // The layout is reinflated because the activity handles orientation changes itself.
            // Here the fallback caption is the content update progress message.
            SetContentView(LayoutResource);
            ContentUpdateTextView.Text = !string.IsNullOrEmpty(caption) ? caption : Resources.GetText(Resource.String.content_update_progress_message);
        }

        public TextView ContentUpdateTextView => FindViewById<TextView>(Resource.Id.contentUpdate_textview);
        public ProgressBar ProgressBar => progressBar ?? (progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar));
    }
}
