/*
 * Each time it starts, registers the three recurring jobs: content update, current feature update
 * and user check. When stopped, it cancels every scheduled job through
 * JobServiceManager.CancelAll.
 */
using Android.App;
using Lorlatro.Common.Helpers;
using Firebase.JobDispatcher;

namespace SurgeonApp.Droid.Services
{
    [Service(Name = "com.Lorlatro.SurgeonApp.ScheduleAlarmsJobService", Permission = "BIND_JOB_SERVICE", Exported = false)]
    [IntentFilter(new[] { "com.firebase.jobdispatcher.ACTION_EXECUTE" })]
    public class ScheduleAlarmsJobService : BaseJobService
    {
        public static readonly string TAG = "ScheduleAlarmsJobService";

        protected string Tag => TAG;

        protected override bool Start(IJobParameters jobParameters)
        {
            if (Settings.DeveloperMode)
            {
                SendMessage($"{TAG}: Start called for {Settings.UserId} on device: {Device.DeviceName()}");
            }

            ContentUpdateJobService.Schedule(this, JobParameter.Default());

            UpdateCurrentFeatureJobService.Schedule(this);

            CheckUserJobService.Schedule(this);

            // All scheduling happens synchronously above, so returning false marks the job done
            // and no JobFinished call is needed.
            return false;
        }

        protected override bool Stop(IJobParameters jobParameters)
        {
            JobServiceManager.CancelAll(this);
            return false;
        }
    }
}
