/*
 * Rebuilds app content as a scheduled background job: it syncs the databases through SyncManager,
 * promotes the result, clears the what's-new cache in AssetManager, and broadcasts progress
 * messages to listeners along the way. Schedule passes the caller's JobParameter to the
 * dispatcher, and Start reads a create-database flag from it to choose between a first-time sync
 * and a regular one. Start refuses overlapping runs with a static isRunning flag and does the work
 * on a background task. That task's finally block always reports the job finished and clears the
 * flag, whether the run succeeds, returns early or throws.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Firebase.JobDispatcher;
using Java.Util.Concurrent;
using SQLite;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Services
{
    [Service(Name = "com.Lorlatro.SurgeonApp.ContentUpdateJobService", Permission = "BIND_JOB_SERVICE", Exported = false)]
    [IntentFilter(new[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class ContentUpdateJobService : BaseJobService, IAnalyticsScreen
    {
        public static readonly string TAG = "ContentUpdateJobService";

        // This flag is separate from CheckUserJobService's, so a content sync and a user check can
        // run at the same time.
        private static bool isRunning;

        protected string Tag => TAG;

        public string DisplayTag { get; } = "Content Update JobService";

        public string AnalyticsKey { get; } = Strings.AnalyticsCategorySync;

        // jobParameter is handed through unchanged, and Start later reads its
        // EXTRA_CREATE_DATABASE boolean from it. ScheduleAlarmsJobService passes
        // JobParameter.Default() here.
        public static void Schedule(Context context, JobParameter jobParameter)
        {
            // 960 minutes is 57600 seconds and 1440 minutes is 86400 seconds, so the run falls
            // between 16 and 24 hours out.
            var start = (int)TimeUnit.Minutes.ToSeconds(960); // 16 hours
            var end = (int)TimeUnit.Minutes.ToSeconds(1440); // 24 hours

            JobServiceManager.ScheduleJobService<ContentUpdateJobService>(context, TAG, start, end, jobParameter);

            // Unlike CheckUserJobService, the scheduling message here is logged only in developer
            // mode.
            if (Settings.DeveloperMode)
            {
                var message = $"{TAG}: Scheduling job for between start: {start} and end: {end} for {Settings.UserId}";
                ManagerBase<LogManager>.Shared.Info(message);                
            }
        }

        public static void Cancel(Context context)
        {
            JobServiceManager.CancelJobService(context, TAG);
        }

        protected override bool Start(IJobParameters jobParameters)
        {
            var message = "";
            // A Start that arrives while a sync is still running is dropped and only logged;
            // returning false starts no new task.
            if (isRunning)
            {
                message = $"{Tag}: Sync Content Start called for {Settings.UserId} on device: {Device.DeviceName()} but it was already running";
                if(Settings.DeveloperMode)
                {
                    SendMessage(message);                
                }

                ManagerBase<LogManager>.Shared.Info(message);
                return false;
            }

            isRunning = true;

            // The sync runs on a thread-pool task so Start can return true at once, leaving the
            // job open until JobFinished in the finally block.
            Task.Run(async () =>
            {
                try
                {
                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}: Sync Content started for {Settings.UserId} on device: {Device.DeviceName()}";
                        SendMessage(message);
                    }

                    ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionBuildBegin, "Start");

                    BroadcastStatus(new ContentBuildEventArgs { Message = "Sync Content", Status = "com.Lorlatro.SurgeonApp.BROADCAST_STARTED" });

                    // If the extra is missing it defaults to false, so a regular sync runs unless
                    // the caller set the flag when scheduling.
                    var createDatabase = jobParameters.Extras.GetBoolean("com.Lorlatro.SurgeonApp.EXTRA_CREATE_DATABASE", false);

                    var databaseResponse = await ManagerBase<SyncManager>.Shared.SyncDatabasesAsync(firstTime: createDatabase).ConfigureAwait(false);
                    // A failed sync broadcasts an error, records a failure analytics event and
                    // logs, then returns before promotion. The finally block still runs, so the
                    // job is finished and isRunning is cleared.
                    if (databaseResponse.HasError)
                    {
                        BroadcastStatus(new ContentBuildEventArgs { Message = $"Sync Error: {databaseResponse.Error.Message}", Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" });

                        ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionBuildFailure, databaseResponse.Error.Message);

                        message = $"{TAG}: Sync Content Errored: {databaseResponse.Error.Message} for {Settings.UserId} on device: {Device.DeviceName()}";
                        if (Settings.DeveloperMode)
                        {
                            SendMessage(message);
                        }

                        ManagerBase<LogManager>.Shared.Error(message, new Exception());
                        return;
                    }

                    // These intermediate broadcasts set only Message and no Status, so they report
                    // progress without starting, completing or failing the run.
                    BroadcastStatus(new ContentBuildEventArgs { Message = "Promoting Database" });
                    var promoteResponse = await ManagerBase<SyncManager>.Shared.PromoteDatabase().ConfigureAwait(false);
                    // A failed promotion is only logged; the run still clears the cache,
                    // broadcasts completion and records a completed build event.
                    if(promoteResponse.HasError)
                    {
                        ManagerBase<LogManager>.Shared.Error(promoteResponse.Error.Message, new Exception());
                    }

                    BroadcastStatus(new ContentBuildEventArgs { Message = "ClearWhatsNewCache" });
                    await ManagerBase<AssetManager>.Shared.ClearWhatsNewCache().ConfigureAwait(false);

                    BroadcastStatus(new ContentBuildEventArgs { Message = "Sync complete", Status = "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED" });

                    ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionBuildComplete, "");


                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}: Sync Content finished for {Settings.UserId} on device: {Device.DeviceName()}";
                        SendMessage(message);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the sync, promotion or cache clearing ends up here. It is
                    // reported if its type is listed, and it is always broadcast as an error and
                    // recorded as a failure analytics event.
                    HandleException(ex);

                    BroadcastStatus(new ContentBuildEventArgs { Message = $"Sync Error: {ex.Message}", Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" });

                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}:  Sync Content Errored {ex.Message} for {Settings.UserId} on device: {new AndroidDevice().DeviceName()}";
                        SendMessage(message);
                    }

                    ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionBuildFailure, ex.Message);
                }
                finally
                {
                    // Passing false means a failed sync is not rescheduled early and waits for the
                    // next scheduled window.
                    JobFinished(jobParameters, false);
                    isRunning = false;
                }
            });

            return true;
        }

        // Returning false asks for no retry; the running sync is not cancelled here.
        protected override bool Stop(IJobParameters jobParameters)
        {
            return false;
        }

        // Reports only the listed exception types. TaskCanceledException is tested before
        // OperationCanceledException because it derives from it.
        void HandleException(Exception ex)
        {
            switch(ex)
            {
                case SQLiteException sqlEx:
                    ManagerBase<LogManager>.Shared.Report(sqlEx);
                    break;
                case TaskCanceledException taskEx:
                    ManagerBase<LogManager>.Shared.Report(taskEx);
                    break;
                case OperationCanceledException cancelEx:
                    ManagerBase<LogManager>.Shared.Report(cancelEx);
                    break;
                case AggregateException aggregateEx:
                    ManagerBase<LogManager>.Shared.Report(aggregateEx);
                    break;
                case HttpRequestException httpEx:
                    ManagerBase<LogManager>.Shared.Report(httpEx);
                    break;
            }
        }
    }
}
