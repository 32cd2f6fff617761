/*
 * Signs the user out as a Firebase JobDispatcher job. Start runs the work on a thread-pool task
 * and returns at once. The task broadcasts a started status, then an error or completed status,
 * through the shared NotificationManager. After a successful sign-out it cancels all scheduled
 * jobs. Whatever happens, it ends by calling JobFinished without asking for a reschedule.
 */
using System;
using Android.App;
using Android.Runtime;
using Firebase.JobDispatcher;
using CommonServiceLocator;
using SQLite;
using System.Net.Http;
using System.Threading.Tasks;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Helpers;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using NotificationManager = SurgeonApp.Common.Managers.NotificationManager;

namespace SurgeonApp.Droid.Services
{
    [Service(Name = "com.Lorlatro.SurgeonApp.LogoutUserJobService", Exported = false), IntentFilter(new[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class LogoutUserJobService : BaseJobService
    {
        public static readonly string TAG = "LogoutUserJobService";

        protected string Tag => TAG;

        public string AnalyticsKey => Strings.AnalyticsCategorySync;

        protected override bool Start(IJobParameters jobParameters)
        {
            string message = "";
            Task.Run(async () =>
            {
                try
                {
                    if (Settings.DeveloperMode)
                    {
                        message = $"{TAG}: started for {Settings.UserId} on device: {Device.DeviceName()}";
                        // Developer-mode diagnostics only, tagged with the user id and device
                        // name.
                        SendMessage(message);
                    }

                    NotificationManager.Shared.Broadcast(new LogOutReceiverEventArgs() { Message = "Logging out user", Status = "com.Lorlatro.SurgeonApp.BROADCAST_STARTED" });

                    // When SignOut reports false, the job broadcasts the error status and returns
                    // before CancelAll, so other scheduled jobs stay in place.
                    bool success = await ServiceLocator.Current.GetInstance<IAccountManager>().SignOut().ConfigureAwait(false);

                    if (!success) {
                        NotificationManager.Shared.Broadcast(new LogOutReceiverEventArgs() { Message = "Logging out user", Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" });
                        return;
                    }

                    JobServiceManager.CancelAll(this);

                    NotificationManager.Shared.Broadcast(new LogOutReceiverEventArgs() { Message = "Logging out user", Status = "com.Lorlatro.SurgeonApp.BROADCAST_COMPLETED" });
                }
                catch (Exception ex)
                {
                    HandleException(ex);
                    NotificationManager.Shared.Broadcast(new LogOutReceiverEventArgs() { Message = "Logging out user", Status = "com.Lorlatro.SurgeonApp.BROADCAST_ERROR" });
                }
                finally
                {
                    // In finally so the job is finished on success, on the early return and on
                    // exceptions; false tells the dispatcher not to reschedule it.
                    JobFinished(jobParameters, false);
                }
            });

            // Returning true tells the dispatcher that work is still running on another thread
            // until JobFinished is called.
            return true;
        }

        protected override bool Stop(IJobParameters jobParameters)
        {
            // False means an interrupted logout job is not retried.
            return false;
        }

        // Only the listed exception types reach LogManager; any other type is not reported, though
        // Start still broadcasts the error status.
        private void HandleException(Exception ex)
        {
            switch (ex)
            {
                case SQLiteException sqlite:
                    LogManager.Shared.Report(sqlite);
                    break;
                // TaskCanceledException derives from OperationCanceledException, so it must come
                // first to match its own case.
                case TaskCanceledException tce:
                    LogManager.Shared.Report(tce);
                    break;
                case OperationCanceledException oce:
                    LogManager.Shared.Report(oce);
                    break;
                case AggregateException ae:
                    LogManager.Shared.Report(ae);
                    break;
                case HttpRequestException hre:
                    LogManager.Shared.Report(hre);
                    break;
            }
        }
    }
}
