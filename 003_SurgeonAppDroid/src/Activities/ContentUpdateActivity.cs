/*
 * Runs a content update as a background job while showing a progress caption, then closes itself
 * according to how the update ended. The create-database flag, the manual flag and the caption
 * come from the launching intent, or from saved state after recreation. OnResume starts
 * ContentUpdateJobService, and results come back as ContentBuildEventArgs on the shared
 * notification observable, which ProcessResult handles. If a result arrives while the app is in
 * the background, a notification is shown and leaving the screen is deferred to the next OnResume.
 * For a non-manual update that deferred exit also starts MainActivity.
 */
using System;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Services;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Activities
{
    [Activity(Name = "com.Lorlatro.SurgeonApp.ContentUpdateActivity", Theme = "@style/SplashTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class ContentUpdateActivity : BaseActivity
    {
        const string CreateDatabaseExtra = "com.Lorlatro.SurgeonApp.EXTRA_CREATE_DATABASE";
        const string ManualContentUpdateExtra = "com.Lorlatro.SurgeonApp.EXTRA_IS_MANUAL_CONTENT_UPDATE";
        const string CaptionDisplayExtra = "com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT";
        const string BroadcastStarted = "com.Lorlatro.SurgeonApp.BROADCAST_STARTED";
        const string BroadcastCompleted = "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED";
        const string BroadcastError = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR";

        private string caption = string.Empty;
        /// <summary>
        /// Set by ProcessResult only when a result arrived while the app was in the background.
        /// OnResume reads it to leave the screen instead of restarting the job.
        /// </summary>
        private bool contentUpdateFinishedInBackground = false;
        private ProgressBar progressBar;
        private bool createDatabase;
        private bool isManualContentUpdate;

        #region Base Overrides
        public override string AnalyticsKey => Strings.AnalyticsScreenContentUpdate;
        protected override int LayoutResource
        {
            get { return Resource.Layout.activity_content_update; }
        }

        public ContentUpdateViewModel ViewModel => ViewModelLocator.Shared.ContentUpdate;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Saved state wins over the intent, so values written in OnSaveInstanceState survive
            // recreation even if the intent is reused.
            if (savedInstanceState != null)
            {
                createDatabase = savedInstanceState.GetBoolean(CreateDatabaseExtra, false);
                isManualContentUpdate = savedInstanceState.GetBoolean(ManualContentUpdateExtra, false);
                caption = savedInstanceState.GetString(CaptionDisplayExtra);
            }
            else
            {
                createDatabase = Intent.GetBooleanExtra(CreateDatabaseExtra, false);
                isManualContentUpdate = Intent.GetBooleanExtra(ManualContentUpdateExtra, false);
                caption = Intent.GetStringExtra(CaptionDisplayExtra);
            }

            // ObserveOn captures the synchronization context of OnCreate, which runs on the UI
            // thread, so ProcessResult can show toasts and call Finish. Events of other types, and
            // content events with a null Status, are filtered out before the cast.
            disposibleBag.Add(SurgeonApp.Common.Managers.NotificationManager.Shared.Observable().ObserveOn(System.Threading.SynchronizationContext.Current).Where(type => type is ContentBuildEventArgs && ((ContentBuildEventArgs)type).Status != null).Subscribe((type) =>{
                ProcessResult(((ContentBuildEventArgs)type).Status);
            }));
        }

        protected override void OnResume()
        {
            base.OnResume();

            // A manual update only returns Result.Ok to its caller. A non-manual update opens
            // MainActivity first, passing the manual flag along, and then finishes.
            if (contentUpdateFinishedInBackground)
            {
                if (isManualContentUpdate)
                {
                    SetResult(Result.Ok);
                    Finish();
                }
                else
                {
                    Intent intent = new Intent(this, typeof(MainActivity));
                    intent.PutExtra(ManualContentUpdateExtra, isManualContentUpdate);
                    this.StartActivity(intent);
                    SetResult(Result.Ok);
                    Finish();
                }
            }
            else
            {
                // A null or empty caption falls back to the default progress message resource.
                ContentUpdateTextView.Text = !string.IsNullOrEmpty(caption) ? caption : Resources.GetText(Resource.String.content_update_progress_message);

                // This runs on every resume until a background completion has been recorded, each
                // time with the current create-database flag.
                JobServiceManager.RunJobService<ContentUpdateJobService>(this, ContentUpdateJobService.TAG, new JobParameter
                {
                    CreateDatabase = createDatabase
                });
            }
        }
        protected override void OnSaveInstanceState(Bundle outState)
        {
            // All three launch values are written so OnCreate can restore them from the bundle.
            outState.PutBoolean(CreateDatabaseExtra, createDatabase);
            outState.PutBoolean(ManualContentUpdateExtra, isManualContentUpdate);
            outState.PutString(CaptionDisplayExtra, caption);
            base.OnSaveInstanceState(outState);
        }
        #endregion

        #region Content Update Receiver
        public void ProcessResult(string action)
        {
            // The started status needs no action; only completed and error statuses change the
            // screen.
            if (action == BroadcastStarted)
                return;

            // Foreground state decides between immediate feedback (toast and finish) and a system
            // notification with a deferred exit.
            bool isInForeground = Constant.IsAppInForeground(this);

            if (isManualContentUpdate)
            {
                if (action == BroadcastError)
                {
                    if (isInForeground)
                    {
                        Toast.MakeText(this, Resources.GetText(Resource.String.content_update_error_message), ToastLength.Long).Show();
                        SetResult(Result.Ok);
                        Finish();
                    } else {
                        Constant.DisplayNotification(this, Resources.GetText(Resource.String.APP_NAME), Resources.GetText(Resource.String.content_update_error_message), null);
                        contentUpdateFinishedInBackground = true;
                    }
                }
                else if (action == BroadcastCompleted)
                {
                    if (isInForeground)
                    {
                        Toast.MakeText(this, Resources.GetText(Resource.String.content_update_complete_message), ToastLength.Long).Show();
                        SetResult(Result.Ok);
                        Finish();
                    }
                    else
                    {
                        // The notification's intent targets StartPage as a main/launcher entry, so
                        // tapping it opens the app as a fresh launch would.
                        Intent intent = new Intent(this, typeof(StartPage)); 
                        intent.SetAction(Intent.ActionMain);
                        intent.AddCategory(Intent.CategoryLauncher);
                        Constant.DisplayNotification(this, Resources.GetText(Resource.String.APP_NAME), Resources.GetText(Resource.String.content_update_complete_message), intent);
                        contentUpdateFinishedInBackground = true;
                    }
                }
            }
            else
            {
                // For a non-manual update an error in the foreground shows a toast, runs the
                // logout job and opens UnAuthorizedActivity. The error branch acts only when the
                // app is in the foreground.
                if (action == BroadcastError)
                {
                    if(isInForeground) {
                        Toast.MakeText(this, Resources.GetText(Resource.String.content_update_error_message), ToastLength.Long).Show();
                        JobServiceManager.RunJobService<LogoutUserJobService>(this, LogoutUserJobService.TAG, new JobParameter());
                        Intent intent = new Intent(this, typeof(UnAuthorizedActivity));
                        this.StartActivity(intent);
                        SetResult(Result.Ok);
                        Finish();
                    }
                }
                else if (action == BroadcastCompleted)
                {
                    if (isInForeground) {
                        Toast.MakeText(this, Resources.GetText(Resource.String.content_update_complete_message), ToastLength.Long).Show();
                        SetResult(Result.Ok);
                        Finish();
                    } else {
                        // No intent is attached here, unlike the manual completion case; the
                        // deferred OnResume opens MainActivity instead.
                        Constant.DisplayNotification(this, Resources.GetText(Resource.String.APP_NAME), Resources.GetText(Resource.String.content_update_complete_message), null);
                        contentUpdateFinishedInBackground = true;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// With orientation changes handled by the activity itself, the layout is reinflated here
        /// so that the resources for the new orientation apply. The caption is then set again on
        /// the new view.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            SetContentView(LayoutResource);
            ContentUpdateTextView.Text = !string.IsNullOrEmpty(caption) ? caption : Resources.GetText(Resource.String.content_update_progress_message);
        }

        /// <summary>
        /// The text view is looked up on every access, so after SetContentView it refers to the
        /// newly inflated view.
        /// </summary>
        public TextView ContentUpdateTextView => FindViewById<TextView>(Resource.Id.contentUpdate_textview);
        public ProgressBar ProgressBar => progressBar ?? (progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar));
    }
}
