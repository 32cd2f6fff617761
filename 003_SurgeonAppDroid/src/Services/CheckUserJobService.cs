/*
 * Checks that the stored user still exists on the server and acts on the answer. If the call
 * fails, it broadcasts an error status. If the response has no user, it starts the logout job and
 * sends a local log-out broadcast with a title and text. Otherwise it saves the user and the sync
 * time in Settings and broadcasts completion. Schedule and Cancel register and remove the
 * recurring job by TAG. Start runs the work on a background task, and a static isRunning flag
 * rejects overlapping runs until that task's finally block clears it and reports the job finished.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Firebase.JobDispatcher;
using Java.Util.Concurrent;
using SQLite;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Services
{
    [Service(Name = "com.Lorlatro.SurgeonApp.CheckUserJobService", Permission = "BIND_JOB_SERVICE", Exported = false)]
    [IntentFilter(new[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class CheckUserJobService : BaseJobService, IAnalyticsScreen
    {
        // JobServiceManager identifies the job by TAG in both Schedule and Cancel, so both must
        // use this same value.
        public static readonly string TAG = "CheckUserJobService";

        // Static, so it is shared by every instance of this service. Start sets it before the
        // background task begins, and only that task's finally block clears it.
        private static bool isRunning;
        protected string Tag => TAG;

        public string DisplayTag { get; } = "Check User";

        public string AnalyticsKey { get; } = Strings.AnalyticsCategorySyncUser;

        public static void Schedule(Context context)
        {
            // The window is given in seconds: 660 minutes is 39600 seconds and 720 minutes is
            // 43200 seconds, so the job is asked to run between 11 and 12 hours out.
            var start = (int)TimeUnit.Minutes.ToSeconds(660); // 11 hours
            var end = (int)TimeUnit.Minutes.ToSeconds(720); // 12 hours

            JobServiceManager.ScheduleJobService<CheckUserJobService>(context, TAG, start, end, JobParameter.Default());
            var message = $"{TAG}: Scheduling job for between start: {start} and end: {end} for {Settings.UserId} on device: {Device.DeviceName()}";
            if (Settings.DeveloperMode)
            {
                SendMessage(message);
            }
            ManagerBase<LogManager>.Shared.Info(message);
        }

        public static void Cancel(Context context)
        {
            JobServiceManager.CancelJobService(context, TAG);
        }

        protected override bool Start(IJobParameters jobParameters)
        {
            var message = "";

            // With no stored user id there is nothing to check, so Start returns false at once and
            // no background task is started.
            if (string.IsNullOrEmpty(Settings.UserId))
            {
                return false;
            }

            // A Start that arrives while the previous task is still running is dropped rather than
            // queued; it is only logged.
            if (isRunning)
            {
                message = $"{Tag}: Start called for {Settings.UserId} on device: {Device.DeviceName()} but it was already running";
                if (Settings.DeveloperMode)
                {
                    SendMessage(message);
                }

                ManagerBase<LogManager>.Shared.Info(message);
                return false;
            }

            isRunning = true;

            // The network call runs on a thread-pool task so that Start can return immediately.
            // The true returned below means the job is still working until JobFinished is called
            // in the finally block.
            Task.Run(async () =>
            {
                // A new token source is created for each run and its token is passed to
                // GetUserAsync; only the catch block cancels it.
                var tokenSource = new CancellationTokenSource();

                try
                {
                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}: Sync User started for {Settings.UserId} on device: {Device.DeviceName()}";
                        SendMessage(message);
                    }

                    ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, DisplayTag, "Start");

                    BroadcastStatus(new CheckUserEventArgs { Status = "com.Lorlatro.SurgeonApp.BROADCAST_STARTED" });

                    var response = await ViewModelLocator.Shared.IAccountManager.GetUserAsync(Settings.UserId, tokenSource.Token).ConfigureAwait(false);
                    if (response.HasError)
                    {
                        ManagerBase<LogManager>.Shared.Error(response.Error.Message, new Exception());

                        BroadcastStatus(new CheckUserEventArgs { Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" });
                    }
                    else if (response.ResponseObject == null)
                    {
                        ManagerBase<LogManager>.Shared.Log(message: "User is not valid");

                        JobServiceManager.RunJobService<LogoutUserJobService>(this, LogoutUserJobService.TAG, new JobParameter());

                        var intent = new Intent("com.Lorlatro.SurgeonApp.BROADCAST_LOG_OUT");
                        intent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TITLE", Resources.GetString(Resource.String.InvalidUsernameTitle));
                        intent.PutExtra("com.Lorlatro.SurgeonApp.EXTRA_DISPLAY_TEXT", Resources.GetString(Resource.String.InvalidUsernameErrorText));
                        LocalBroadcastManager.GetInstance(this).SendBroadcast(intent);
                    }
                    else
                    {
                        ManagerBase<LogManager>.Shared.Log(message: "User is active.");

                        // Only the success branch updates LastUserSync and the cached user, so an
                        // error or invalid result leaves the previous values in place.
                        Settings.LastUserSync = DateTime.Now;
                        Settings.User = response.ResponseObject;

                        BroadcastStatus(new CheckUserEventArgs { Status = "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED" });

                        ManagerBase<LogManager>.Shared?.SendEvent(AnalyticsKey, Strings.AnalyticsActionBuildComplete, "");
                    }

                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}: Sync User finished for {Settings.UserId} on device: {Device.DeviceName()}";
                        SendMessage(message);
                    }
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    tokenSource?.Cancel();

                    BroadcastStatus(new CheckUserEventArgs { Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" });

                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}: Sync User errored for {Settings.UserId} on device: {Device.DeviceName()}";
                        SendMessage(message);
                    }
                }
                finally
                {
                    // Passing false means a failed run is not rescheduled and waits for the next
                    // window. isRunning is cleared after JobFinished, which lets the next Start
                    // proceed.
                    JobFinished(jobParameters, false);
                    isRunning = false;
                }
            });

            return true;
        }

        // Returning false asks for no retry. This method does not touch the background task, which
        // runs on and clears isRunning itself.
        protected override bool Stop(IJobParameters jobParameters)
        {
            return false;
        }

        // Only the listed exception types are reported; any other exception is not reported here,
        // though the caller still broadcasts an error. The TaskCanceledException case must come
        // before OperationCanceledException because it derives from it.
        void HandleException(Exception ex)
        {
            switch (ex)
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
