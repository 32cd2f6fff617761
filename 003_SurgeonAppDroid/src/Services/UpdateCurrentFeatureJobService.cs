/*
 * Recurring background job that syncs the current feature from the server and reports each stage.
 * Schedule registers it with a window of about 50 to 60 minutes, and Cancel removes it by the same
 * tag. When the dispatcher calls Start, a static flag rejects overlapping runs, and the sync then
 * runs on a thread-pool task. That task broadcasts started, then error or completed, through the
 * base class, and logs analytics events. It also sends Slack messages when developer mode is on.
 * The flag is cleared and JobFinished is called in a finally block, so every path through the task
 * ends the job.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Firebase.JobDispatcher;
using Java.Util.Concurrent;
using Android.OS;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Plugin.Connectivity;
using SQLite;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Activities;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using AlertDialog = Android.App.AlertDialog;
using Application = Android.App.Application;

namespace SurgeonApp.Droid.Services
{
    [Service(Name = "com.Lorlatro.SurgeonApp.UpdateCurrentFeatureJobService", Permission = "BIND_JOB_SERVICE", Exported = false)]
    [IntentFilter(new[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class UpdateCurrentFeatureJobService : BaseJobService, IAnalyticsScreen
    {
        public static readonly string TAG = "UpdateCurrentFeatureJobService";

        // Static, so it is shared by every instance of this service in the process; it is set
        // before the task starts and cleared only in the finally block.
        private static bool isRunning = false;

        // Used for displaying notifications
        public static string DisplayTag { get { return "Features Update"; } }

        // Used as the analytics category for every sync event this job logs.
        public string AnalyticsKey
        {
            get { return Strings.AnalyticsCategorySyncFeature; }
        }

        protected string Tag
        {
            get { return TAG; }
        }

        #region Job Services

        public static void Schedule(Context context)
        {
            // TimeUnit turns minutes into seconds: 50 minutes gives 3000 and 60 minutes gives
            // 3600, the units ScheduleJobService expects.
            var windowStart = (int)TimeUnit.Minutes.ToSeconds(50);
            var windowEnd = (int)TimeUnit.Minutes.ToSeconds(60);

            JobServiceManager.ScheduleJobService<UpdateCurrentFeatureJobService>(context, TAG, windowStart, windowEnd, JobParameter.Default());
            var message = $"{TAG}: Scheduling for between start: {windowStart} and end: {windowEnd} for {Lorlatro.Common.Helpers.Settings.UserId} on device: {Device.DeviceName()} ";

            if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
            {
                SendMessage(message);
            }

            LogManager.Shared.Info(message);
        }

        public static void Cancel(Context context)
        {
            JobServiceManager.CancelJobService(context, TAG);
        }

        protected override bool Start(Firebase.JobDispatcher.IJobParameters jobParameters)
        {
            if (isRunning)
            {
                var message = $"{Tag}: Start called for {Lorlatro.Common.Helpers.Settings.UserId} on device: {Device.DeviceName()} but it was already running";
                if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
                {
                    SendMessage(message);
                }

                LogManager.Shared.Info(message);
                // Returning false tells the dispatcher that no work is pending for this call, so
                // the overlapping run ends at once.
                return false;
            }

            isRunning = true;
            // The sync runs off the dispatcher's callback thread, and Start returns true straight
            // away to say the work goes on until JobFinished.
            Task.Run(async () =>
            {
                try
                {
                    if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
                    {
                        SendMessage($"{TAG}: Sync Features started for {Lorlatro.Common.Helpers.Settings.UserId} on device: {Device.DeviceName()}");
                    }

                    //Start
                    LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionFeatureSyncBegin, "Start");
                    var args = new FeatureBuildEventArgs { Message = "Sync Feature", Status = "com.Lorlatro.SurgeonApp.BROADCAST_STARTED" };
                    BroadcastStatus(args);

                    //Run
                    var response = await ManagerBase<SyncManager>.Shared.SyncCurrentFeatureAsync().ConfigureAwait(false);

                    // An error inside the response is handled without an exception, yet it still
                    // produces the same failure analytics and the error broadcast as the catch
                    // path.
                    if (response.HasError)
                    {
                        var message = $"{TAG}: Syncing Feature Errored: {response.Error.Message} or {Lorlatro.Common.Helpers.Settings.UserId} on device: {Device.DeviceName()} ";
                        if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
                        {
                            SendMessage(message);
                        }
                        LogManager.Shared.Error(message, new Exception());
                        LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionFeatureSyncFailure, response.Error.Message);
                        var exceptionArgs = new FeatureBuildEventArgs { Message = $"Sync Error: {response.Error.Message}", Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" };
                        BroadcastStatus(exceptionArgs);
                        // Returning from the lambda still runs the finally block, so the flag is
                        // cleared and the job is finished.
                        return;
                    }

                    //Complete
                    LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionBuildComplete, "");

                    // The what's-new cache is cleared only after a sync without error, before the
                    // completed broadcast goes out.
                    await AssetManager.Shared.ClearWhatsNewFeatureCache().ConfigureAwait(false);
                    var buildArgs = new FeatureBuildEventArgs { Message = "Sync complete", Status = "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED" };
                    BroadcastStatus(buildArgs);

                    if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
                    {
                        SendMessage($"{TAG}: Sync Features finished for {Lorlatro.Common.Helpers.Settings.UserId} on device: {Device.DeviceName()}");
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception types listed in HandleException are reported. Every
                    // exception still leads to the failure event and the error broadcast below.
                    HandleException(ex);

                    LogManager.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionFeatureSyncFailure, ex.Message);
                    var exceptionArgs = new FeatureBuildEventArgs { Message = $"Sync Error: {ex.Message}", Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" };
                    BroadcastStatus(exceptionArgs);
                    if (Lorlatro.Common.Helpers.Settings.DeveloperMode)
                    {
                        SendMessage($"{TAG}: Sync Features Errored {ex.Message} for {Lorlatro.Common.Helpers.Settings.UserId} on device: {new AndroidDevice().DeviceName()}");
                    }
                }
                finally
                {
                    isRunning = false;
                    // False tells the dispatcher that this run needs no retry. The recurring
                    // trigger still schedules the next window.
                    JobFinished(jobParameters, false);
                }

            });
            return true;
        }

        protected override bool Stop(Firebase.JobDispatcher.IJobParameters jobParameters)
        {
            // Returning false means a run that the dispatcher stops is not rescheduled. The
            // running task is not cancelled here.
            return false;
        }

        // The cases are matched in order. TaskCanceledException comes before
        // OperationCanceledException, its base type, so each is reported through its own case.
        // Types not listed are not reported.
        void HandleException(Exception ex)
        {
            switch (ex)
            {
                case SQLiteException sqlException:
                    LogManager.Shared.Report(sqlException);
                    break;
                case TaskCanceledException tce:
                    LogManager.Shared.Report(tce);
                    break;
                case OperationCanceledException oce:
                    LogManager.Shared.Report(oce);
                    break;
                case AggregateException e:
                    LogManager.Shared.Report(e);
                    break;
                case System.Net.Http.HttpRequestException e:
                    LogManager.Shared.Report(e);
                    break;
            }
        }

        #endregion

    }
}
